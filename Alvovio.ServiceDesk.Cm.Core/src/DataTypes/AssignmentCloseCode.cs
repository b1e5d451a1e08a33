/*
 * Closing outcomes for an assignment; NotClosed is 0, the default value.
 */
namespace Alvovio.ServiceDesk.Cm.Core.DataTypes {
	public enum AssignmentCloseCode {
		NotClosed,
		Completed,
		CouldNotComplete
	}
}
