namespace Alvovio.ServiceDesk.Cm.Core.DataTypes {
    /// <summary>
    /// The type of a simple change request
    /// </summary>
    public enum SimpleChangeType {
        /// <summary>
        /// Normal is first and so is the default value.
        /// </summary>
        Normal,
        Standard,
        Emergency
    }
}
