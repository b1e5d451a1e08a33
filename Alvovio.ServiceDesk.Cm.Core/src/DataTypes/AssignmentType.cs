/*
 * Kinds of assignment, each with a human-readable label in a Description attribute.
 */
using System.ComponentModel;

namespace Alvovio.ServiceDesk.Cm.Core.DataTypes {
    public enum AssignmentType {
        /// <summary>
        /// Values are explicit and out of declaration order: TestPlan is 1, BackoutPlan 2,
        /// Implementation 3.
        /// </summary>
        [Description("Complete Implementation Plan")] ImplementationPlan = 0,
        [Description("Perform an Implementation Task")] Implementation = 3,
        [Description("Complete Backout Plan")] BackoutPlan = 2,
        [Description("Complete Test Plan")] TestPlan = 1,
        [Description("Execute Test Plan")] Test = 4,
        [Description("Complete Custom Task for Change Plan")] Custom = 5
    }
}
