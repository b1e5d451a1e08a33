namespace Alvovio.ServiceDesk.Cm.Core.Components {
    /// <summary>
    /// The type of CAB (Emergency,Normal)
    /// </summary>
    public enum CabListType {
        /// <summary>
        /// All is zero, so an unset value means no CAB type filter.
        /// </summary>
        All = 0,
        Normal = 1,
        Emergency = 2
    }
}
