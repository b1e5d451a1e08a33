namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
    /// <summary>
    /// The Tasks that can possibly exist in Incident Handling process
    /// </summary>
    public enum IncidentTask
    {
        /// <summary>
        /// Values are fixed explicitly, so members can be added without renumbering existing tasks.
        /// </summary>
        None = 0, 
        Waiting = 1, 
        WorkResolve=2, 
        RemoveFromHold=3,
        VerifyResolution=4
    }
}
