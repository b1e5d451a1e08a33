/*
 * Workflow component registered as "Create Service Queue Assignment". It inherits
 * IncidentProcessComponent's exchange-name storage and run path, which hands its DoRun override
 * the incident data service and the current data.
 */
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble.WorkflowTasks;
using LogicBase.Core.Ensemble;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using LogicBase.Framework.Utilities;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Create Service Queue Assignment")]
    public class CreateServiceQueueAssignment : IncidentProcessComponent 
    {
        public override void DoRun(IncidentManagementDataService imDataService, IData data) 
        {
        }
    }
}
