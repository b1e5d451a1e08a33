using Alvovio.ServiceDesk.Im.Core.DataTypes;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Data.Routing.XPath;
using LogicBase.Framework;
using System.ComponentModel;
using System.Collections.Generic;
using Alvovio.Workflow.Core;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    /// <summary>
    /// Fetches a migrated HD6 incident using the HD6 ticket id given in TicketId.
    /// </summary>
    [ComponentName("Get HD6 Migrated Incident By HD6 Ticket ID")]
    public class GetHd6MigratedIncidentByTicketIdComponent : Hd6MigrationProcessComponent, ISinglePathDataAdded
    {
        private VariableOrValueDataType _ticketId = new VariableOrValueDataType(typeof(string));
        private string _hd6IncidentVariable = "Hd6MigratedIncident"; 

        /// <summary>
        /// The HD6 ticket id of the migrated incident to get.
        /// A value that can be a literal or a variable.
        /// You can bind a variable to the component by binding the property with the name
        /// and a '$' sign. For instance, $SelectVariable
        /// </summary>
        [VariableType(typeof(string))]
        [Category("Input")]
        [DisplayName("HD6 Ticket Id")]
        public VariableOrValueDataType TicketId
        {
            get { return _ticketId; }
            set { _ticketId = value; }
        }
        /// <summary>
        /// The variable name where the Hd6MigratedIncident object will be held.
        /// </summary>
        [VariableType(typeof(Hd6MigratedIncident), false, true)]
        [Category("Output")]
        public string Hd6IncidentVariable
        {
            get { return _hd6IncidentVariable; }
            set { _hd6IncidentVariable = value; }
        }

        public override void DoRun(Hd6MigratedIncidentDataService migrationDataService, IData data)
        {
            // The ticket id is resolved from the current data, then looked up by HD6 ticket id.
            string ticketId = TicketId.GetString(data);
            data[Hd6IncidentVariable] = migrationDataService.GetHelpdesk6IncidentTicketByTicketId(ticketId);
        }

        /// <summary>
        /// Exposes the output variable to the designer; its name and type must match what DoRun
        /// stores.
        /// </summary>
        public DataDefinition[] GetAddedData()
        {
            return new List<DataDefinition>
            {
                new DataDefinition(Hd6IncidentVariable, typeof (Hd6MigratedIncident))
            }.ToArray();
        }

        /// <summary>
        /// "TicketId" is the persisted key; renaming it means saved components no longer restore
        /// their input.
        /// </summary>
        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);

            info.AddValue("TicketId", TicketId);
            
            info.AddValue("Hd6IncidentVariable", Hd6IncidentVariable);
        }

        /// <summary>
        /// Reads under the same keys that WriteToStream wrote, after the base state.
        /// </summary>
        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);

            TicketId = info.GetValue<VariableOrValueDataType>("TicketId");
            Hd6IncidentVariable = info.GetString("Hd6IncidentVariable");
        }
    }
}
