/*
 * Lists whether an assignment is still open, or else how it closed.
 */
namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
    public enum AssignmentCloseCode
    {
        NotClosed,
        Completed,
        CouldNotComplete
    }
}
