/*
 * Deletes a change plan template by ID. The TemplateId input is resolved to a string from the
 * workflow data and passed to the data service's DeleteChangePlanTemplate. The input is stored
 * under "TemplateId" after the base settings, and ReadFromStream expects that key to be present.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("Delete Change Plan Template")]
    public class DeleteChangePlanTemplateComponent : SimpleChangeProcessComponent
    {
        private VariableOrValueDataType _templateId = new VariableOrValueDataType(typeof(string));

        [VariableType(typeof(string))]
        [Category("Input")]
        public VariableOrValueDataType TemplateId
        {
            get { return _templateId; }
            set { _templateId = value; }
        }

        /// <summary>
        /// No lookup or check happens here; the resolved string goes straight to the data service.
        /// </summary>
        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            cmDataService.DeleteChangePlanTemplate(TemplateId.GetString(data));
        }

        #region Input/Output Serialization
        public override void WriteToStream(LogicBase.Framework.ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("TemplateId", TemplateId);
        }

        public override void ReadFromStream(LogicBase.Framework.ObjectReadStream info)
        {
            base.ReadFromStream(info);
            TemplateId = info.GetValue<VariableOrValueDataType>("TemplateId");
        }
        #endregion
    }
}
