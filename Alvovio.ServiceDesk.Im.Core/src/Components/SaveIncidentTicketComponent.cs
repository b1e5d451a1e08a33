/*
 * Workflow component that reads an incident ticket from its input and passes it to the incident
 * data service's CreateOrUpdateIncidentTicket. Its only setting is saved in the component stream
 * under the key "IncidentTicket", after the base class state.
 */
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Framework;
using System.ComponentModel;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Save Incident Ticket")]
    public class SaveIncidentTicketComponent : IncidentProcessComponent
    {
        private VariableOrValueDataType _incidentTicket = new VariableOrValueDataType(typeof(IncidentTicket));

        #region Parameters

        [Category("Input")]
        [LogicBase.Core.VariableType(typeof(IncidentTicket))]
        public VariableOrValueDataType IncidentTicket { get { return _incidentTicket; } set { _incidentTicket = value; } }

        #endregion

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // The input can be a bound variable or a fixed value. Either way, it is resolved from
            // this run's data here.
            var ticket = IncidentTicket.GetValue<IncidentTicket>(data);
            imDataService.CreateOrUpdateIncidentTicket(ticket);
        }


        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            // ReadFromStream expects this exact key. Changing one side without the other makes
            // saved components fail to load the setting.
            info.AddValue("IncidentTicket", IncidentTicket);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            IncidentTicket = info.GetValue<VariableOrValueDataType>("IncidentTicket");
        }
    }

}
