/*
 * Closing outcomes for a change, numbered from NotClosed at 0 to Cancelled at 6.
 */
namespace Alvovio.ServiceDesk.Cm.Core.DataTypes {
	public enum ChangeCloseCode {
		NotClosed,
		Succeeded,
		Failed,
		DeniedByCM,
		DeniedByCAB,
		TimedOut,
		Cancelled
	}
}
