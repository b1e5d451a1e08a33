using LogicBase.Core.Data;
using LogicBase.Core;
namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    /// <summary>
    /// A one time component to perform initial setup of the simple change management process
    /// </summary>
    [ComponentName("Setup Simple Change Process (Once)")]
    public class SetupSimpleChangeManagementProcess : SimpleChangeProcessComponent
    {
        /// <summary>
        /// Perform the component task.
        /// </summary>
        /// <param name="cmDataService">The cm data service.</param>
        /// <param name="data">
        /// The data.
        /// </param>
        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            // Runs the schema check on the data service; the component is meant to be placed once
            // in a process for initial setup.
            cmDataService.CheckSchema();
        }
    }
}
