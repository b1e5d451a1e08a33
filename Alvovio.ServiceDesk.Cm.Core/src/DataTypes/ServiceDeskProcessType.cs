/*
 * Three process kinds, numbered 0 to 2 in declaration order.
 */
namespace Alvovio.ServiceDesk.Cm.Core.DataTypes {
	public enum ServiceDeskProcessType {
		Incident, Problem, Change
	}
}
