/*
 * Four plan element states numbered 0 to 3, with NotProvided as the default.
 */
namespace Alvovio.ServiceDesk.Cm.Core.DataTypes {
	public enum PlanElementStatus {
		NotProvided,
		Provided,
		Assigned,
		Completed
	}
}
