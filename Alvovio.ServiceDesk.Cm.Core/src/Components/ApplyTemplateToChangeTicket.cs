/*
 * Loads a change ticket and a change plan template from the workflow data, where each input may be
 * a variable or a literal value. The ticket applies the template to itself, and the modified
 * ticket is then passed to the data service's CreateOrUpdateChangeRequest. Both inputs are
 * persisted by name after the base component's settings, so reading must use the same keys the
 * writer uses.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.PropertySheets;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("Apply Template to Change Ticket")]
    public class ApplyTemplateToChangeTicket : SimpleChangeProcessComponent
    {
        private VariableOrValueDataType _changeTicket = new VariableOrValueDataType(typeof(ChangeTicket));
        private VariableOrValueDataType _template = new VariableOrValueDataType(typeof(ChangePlanTemplate));

        [VariableType(typeof(ChangeTicket))]
        [DisplayName("Change Ticket to Modify")]
        [Category("Input")]
        [PropertyIndex(0)]
        public VariableOrValueDataType ChangeTicket
        {
            get { return _changeTicket; }
            set { _changeTicket = value; }
        }

        [VariableType(typeof(ChangePlanTemplate))]
        [DisplayName("Template to Apply")]
        [Category("Input")]
        [PropertyIndex(1)]
        public VariableOrValueDataType Template
        {
            get { return _template; }
            set { _template = value; }
        }

        /// <summary>
        /// The ticket is changed in memory first and saved afterwards, so if ApplyTemplate throws,
        /// CreateOrUpdateChangeRequest is never called.
        /// </summary>
        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            var changeTicket = ChangeTicket.GetValue<ChangeTicket>(data);
            var template = Template.GetValue<ChangePlanTemplate>(data);
            changeTicket.ApplyTemplate(template);
            cmDataService.CreateOrUpdateChangeRequest(changeTicket);
        }

        #region Input/Output Serialization
        /// <summary>
        /// Base settings are written first, and ReadFromStream reads them back in the same order
        /// before its own two keys.
        /// </summary>
        public override void WriteToStream(LogicBase.Framework.ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("ChangeTicket",ChangeTicket);
            info.AddValue("Template",Template);
        }

        public override void ReadFromStream(LogicBase.Framework.ObjectReadStream info)
        {
            base.ReadFromStream(info);
            ChangeTicket= info.GetValue<VariableOrValueDataType>("ChangeTicket");
            Template= info.GetValue<VariableOrValueDataType>("Template");
        }
        #endregion
    }
}
