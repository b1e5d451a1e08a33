namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
    /// <summary>
    /// This is the mirror of the LogicBase.Core.ProcessManager.Classes.ProcessAssignmentType
    /// Kept here to mark the difference between the Skit Provided types and what is needed to meet the new Req.
    /// </summary>
    public enum AssignmentType
    {
        /// <summary>
        /// Members have no explicit values, so reordering them changes their underlying numbers.
        /// </summary>
        User,
        Group,
        Permission,
        OrgUnit,
        Unknown
    }
}
