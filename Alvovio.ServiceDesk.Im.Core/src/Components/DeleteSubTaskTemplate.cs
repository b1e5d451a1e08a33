/*
 * Deletes a subtask template by ID. The ID is a string variable-or-value input that is stored
 * under "TemplateId". It is resolved from the run's data and passed to the incident data service's
 * DeleteSubTaskTemplate.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    public class DeleteSubTaskTemplate : IncidentProcessComponent
    {
        private VariableOrValueDataType _TemplateId = new VariableOrValueDataType(typeof (string));

        [VariableType(typeof (string))]
        [Category("Input")]
        public VariableOrValueDataType TemplateId
        {
            get { return _TemplateId; }
            set { _TemplateId = value; }
        }

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // The template ID is resolved against the current data at run time.
            imDataService.DeleteSubTaskTemplate(TemplateId.GetString(data));
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("TemplateId", TemplateId);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            TemplateId = info.GetValue<VariableOrValueDataType>("TemplateId");
        }
    }
}
