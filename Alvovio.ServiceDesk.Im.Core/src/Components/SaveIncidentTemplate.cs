/*
 * Workflow component that reads an incident template from its input and passes it to the incident
 * data service's CreateOrUpdateIncidentTemplate. The input setting is saved and loaded under the
 * key "Template", after the base class state.
 */
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Framework;
using System.ComponentModel;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Save Incident Template")]
    public class SaveIncidentTemplate : IncidentProcessComponent
    {
        private VariableOrValueDataType _template = new VariableOrValueDataType(typeof(IncidentTemplate));

        #region Parameters

        [LogicBase.Core.VariableType(typeof(IncidentTemplate))]
        [Category("Input")]
        public VariableOrValueDataType Template { get { return _template; } set { _template = value; } }

        #endregion

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            // The base state comes first on both write and read, so the base class and this class
            // read their values in the same order they were written.
            info.AddValue("Template", Template);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            Template = info.GetValue<VariableOrValueDataType>("Template");
        }

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // The template is resolved from the current run's data each time the component
            // executes.
            var template = Template.GetValue<IncidentTemplate>(data);
            imDataService.CreateOrUpdateIncidentTemplate(template);
        }
    }

}
