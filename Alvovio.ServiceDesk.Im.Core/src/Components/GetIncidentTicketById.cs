using Alvovio.ServiceDesk.Im.Core.DataTypes;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Data.Routing.XPath;
using LogicBase.Framework;
using System.ComponentModel;
using Alvovio.Workflow.Core;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    /// <summary>
    /// Looks up an incident ticket by its id and stores it under IncidentRequestVariable.
    /// </summary>
    [ComponentName("Get Incident Ticket By ID")]
    public class GetIncidentTicketById : IncidentProcessComponent, ISinglePathDataAdded
    {
        private VariableOrValueDataType _incidentRequestId = new VariableOrValueDataType(typeof(string));
        /// <summary>
        /// The incident ticket id.
        /// A value that can be a literal or a variable.
        /// You can bind a variable to the component by binding the property with the name
        /// and a '$' sign. For instance, $SelectVariable
        /// </summary>
        [VariableType(typeof(string))]
        [Category("Input")]
        public VariableOrValueDataType IncidentRequestId
        {
            get { return _incidentRequestId; }
            set { _incidentRequestId = value; }
        }
        private string _incidentRequestVariable = "IncidentRequestObject";
        /// <summary>
        /// The variable name where the IncidentTicket object will be held.
        /// </summary>
        [VariableType(typeof(IncidentTicket), false, true)]
        [Category("Output")]
        public string IncidentRequestVariable
        {
            get { return _incidentRequestVariable; }
            set { _incidentRequestVariable = value; }
        }

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // The ticket id is resolved per run, so a bound variable gives its current value.
            string ticketId = IncidentRequestId.GetString(data);
            // The returned ticket is stored unchecked; a missing ticket is not reported here.
            data[IncidentRequestVariable] = imDataService.GetIncidentTicketById(ticketId);
        }

        /// <summary>
        /// Like the other incident lookups, keeps the base's declared data and adds this
        /// component's output.
        /// </summary>
        public override DataDefinition[] GetAddedData()
        {
            return new System.Collections.Generic.List<DataDefinition>(base.GetAddedData())
            {
                new DataDefinition(IncidentRequestVariable, typeof (IncidentTicket))
            }.ToArray();
        }

        /// <summary>
        /// The persisted keys must stay the same as in ReadFromStream for saved workflows to load.
        /// </summary>
        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);

            info.AddValue("IncidentRequestId", IncidentRequestId);
            info.AddValue("IncidentRequestVariable", IncidentRequestVariable);
        }

        /// <summary>
        /// Reads in the same order as WriteToStream, base state first.
        /// </summary>
        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);

            IncidentRequestId = info.GetValue<VariableOrValueDataType>("IncidentRequestId");
            IncidentRequestVariable = info.GetString("IncidentRequestVariable");
        }
    }
}
