/*
 * Has no settings of its own. When run, it only calls CheckSchema on the supplied
 * ChangeManagementDataService and never reads the process data.
 */
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("Initialize Simple Change Mgmt Tables")]
    public class InitializeSimpleChangeSchemaComponent : SimpleChangeProcessComponent
    {
        public override void DoRun(ChangeManagementDataService cmDataService, LogicBase.Core.Data.IData data)
        {
            cmDataService.CheckSchema();
        }
    }
}
