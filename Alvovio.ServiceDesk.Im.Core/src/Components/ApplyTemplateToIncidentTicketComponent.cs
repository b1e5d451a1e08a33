/*
 * Applies an incident template to an existing incident ticket and saves the result. Both the
 * ticket and the template are configured as variable-or-value inputs and are resolved against the
 * run's data. DoRun merges the template into the ticket in memory and then writes the ticket back
 * through the incident data service that the base class supplies.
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
    [ComponentName("Apply Template To Incident Ticket")]
    public class ApplyTemplateToIncidentTicketComponent : IncidentProcessComponent
    {
        #region Input Properties

        /// <summary>
        /// Each input holds either a bound process variable or a fixed value, restricted to the
        /// given type, and is only resolved when DoRun reads it from the data.
        /// </summary>
        private VariableOrValueDataType _incidentTicket = new VariableOrValueDataType(typeof (IncidentTicket));
        private VariableOrValueDataType _template = new VariableOrValueDataType(typeof (IncidentTemplate));

        [DisplayName("Incident Ticket to Modify")]
        [VariableType(typeof (IncidentTicket))]
        [Category("Input")]
        [PropertyIndex(0)]
        public VariableOrValueDataType IncidentTicket
        {
            get { return _incidentTicket; }
            set { _incidentTicket = value; }
        }


        [PropertyIndex(1)]
        [DisplayName("Template to Apply")]
        [Category("Input")]
        [VariableType(typeof(IncidentTemplate))]
        public VariableOrValueDataType Template
        {
            get { return _template; }
            set { _template = value; }
        }

        #endregion 

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // The ticket and template are resolved at run time, so a binding changed in the
            // designer takes effect without touching this method.
            IncidentTicket ticket = IncidentTicket.GetValue<IncidentTicket>(data);
            IncidentTemplate template = Template.GetValue<IncidentTemplate>(data);
            // ApplyTemplate only changes the in-memory ticket; nothing is stored until
            // CreateOrUpdateIncidentTicket runs on the next line.
            ticket.ApplyTemplate(template);
            imDataService.CreateOrUpdateIncidentTicket(ticket);
        }

        #region ISinglePathActivity Members

        /// <summary>
        /// The base state is written first and the keys here must match those read in
        /// ReadFromStream, in the same order, or a saved component will not reload.
        /// </summary>
        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("IncidentTicket", IncidentTicket);
            info.AddValue("Template", Template);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            IncidentTicket = info.GetValue<VariableOrValueDataType>("IncidentTicket");
            Template = info.GetValue<VariableOrValueDataType>("Template");
        }

        #endregion
    }
}
