/*
 * Fetches the incident ticket tied to a workflow session and stores it in a workflow variable.
 * DoRun resolves WorkflowTrackingId against the current data to get the session id. It passes that
 * id to the IncidentManagementDataService it receives and writes the returned ticket under
 * IncidentRequestVariable. GetAddedData keeps the base's declared outputs and appends that
 * variable, typed as IncidentTicket. The stream methods save and restore both settings after the
 * base state.
 */
using System.Collections.Generic;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Data.Routing.XPath;
using System.ComponentModel;
using LogicBase.Core.Licensing.New.Attributes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using Alvovio.ServiceDesk.Im.Core.Properties;
using System;
using Alvovio.Workflow.Core;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Get Incident Ticket By SessionId")]
    public class GetIncidentTicketBySessionId : IncidentProcessComponent
    {
        /// <summary>
        /// Typed as string, so GetString in DoRun yields the session id whether it is set as a
        /// literal or bound to a variable.
        /// </summary>
        private VariableOrValueDataType _workflowTrackingId = new VariableOrValueDataType(typeof(string));
        /// <summary>
        /// Gets or sets the workflow tracking id.
        /// </summary>
        /// <value>The workflow tracking id.</value>
        [VariableType(typeof(string))]
        [Category("Input")]
        [DisplayName("Workflow Tracking Id (Session Id)")]
        public VariableOrValueDataType WorkflowTrackingId
        {
            get { return _workflowTrackingId; }
            set { _workflowTrackingId = value; }
        }
        /// <summary>
        /// Same default name as the lookup by ticket id, so two such components in one flow write
        /// to the same variable unless one of them is renamed.
        /// </summary>
        private string _incidentRequestVariable = "IncidentRequestObject";
        /// <summary>
        /// Gets or sets the set variable.
        /// </summary>
        /// <value>The set variable.</value>
        [VariableType(typeof(IncidentTicket), false, true)]
        [Category("Output")]
        public String IncidentRequestVariable
        {
            get { return _incidentRequestVariable; }
            set { _incidentRequestVariable = value; }
        }

        /// <summary>
        /// Does the run.
        /// </summary>
        /// <param name="imDataService">The im data service.</param>
        /// <param name="data">The data.</param>
        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            string sessionId = WorkflowTrackingId.GetString(data);
            // The ticket is stored as returned, with no null check on the result.
            data[IncidentRequestVariable] = imDataService.GetIncidentTicketBySessionId(sessionId);
        }

        public override DataDefinition[] GetAddedData()
        {
            // Base declarations come first and the ticket variable is appended, so this
            // component's output sits alongside the base's outputs instead of replacing them.
            return new List<DataDefinition>(base.GetAddedData())
            {
                new DataDefinition(IncidentRequestVariable, typeof(IncidentTicket))
            }.ToArray();
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);

            info.AddValue("WorkflowTrackingId", WorkflowTrackingId);
            info.AddValue("IncidentRequestVariable", IncidentRequestVariable);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);

            // Reads back the keys that WriteToStream wrote, after the base has read its own state,
            // matching the write order.
            WorkflowTrackingId = info.GetValue<VariableOrValueDataType>("WorkflowTrackingId");
            IncidentRequestVariable = info.GetString("IncidentRequestVariable");
        }
    }
}
