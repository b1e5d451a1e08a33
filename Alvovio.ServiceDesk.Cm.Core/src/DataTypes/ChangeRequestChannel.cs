namespace Alvovio.ServiceDesk.Cm.Core.DataTypes {
    /// <summary>
    /// The channel of how a change request entered the system
    /// </summary>
    public enum ChangeRequestChannel {
        /// <summary>
        /// Values follow declaration order, so add new channels only at the end.
        /// </summary>
        StandardRequestForm,
        CustomRequestForm,
        External,
        ProblemTicket,
        IncidentTicket
    }
}
