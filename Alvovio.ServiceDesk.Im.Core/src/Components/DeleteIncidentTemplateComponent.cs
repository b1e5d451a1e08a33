/*
 * Deletes an incident template by ID. The ID is a string input, either a variable or a fixed
 * value, that is resolved from the run's data and passed to the incident data service. It is saved
 * and loaded under the "TemplateId" key.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Delete Incident Template")]
    public class DeleteIncidentTemplateComponent : IncidentProcessComponent
    {
        #region Input Properties

        /// <summary>
        /// String input holding the ID of the template to remove; resolved only when DoRun runs.
        /// </summary>
        private VariableOrValueDataType _templateId = new VariableOrValueDataType(typeof(string));

        [VariableType(typeof(string))]
        [Category("Input")]
        public VariableOrValueDataType TemplateId
        {
            get { return _templateId; }
            set { _templateId = value; }
        }

        #endregion 

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // The ID is resolved from the data at run time and handed straight to the data
            // service.
            imDataService.DeleteIncidentTemplate(TemplateId.GetString(data));
        }

        #region ISinglePathActivity Members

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

        #endregion
    }
}
