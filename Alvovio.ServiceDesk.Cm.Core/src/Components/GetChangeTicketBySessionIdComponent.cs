/*
 * Finds a change ticket by the workflow tracking id, also called the session id, and stores it in
 * the process data under ChangeRequestVariable, which defaults to "ChangeRequestObject".
 * GetAddedData declares that name as a ChangeTicket. The stream methods persist the input and the
 * output name.
 */
using System.Collections.Generic;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using System.ComponentModel;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("Get Change Ticket By Session ID")]
    public class GetChangeTicketBySessionIdComponent : SimpleChangeProcessComponent, ISinglePathDataAdded
    {
        [DisplayName("Workflow Tracking Id (Session Id)")]
        [Category("Input")]
        [VariableType(typeof(string))]
        public VariableOrValueDataType WorkflowTrackingId
        {
            get { return _workflowTrackingId; }
            set { _workflowTrackingId = value; }
        }
        VariableOrValueDataType _workflowTrackingId = new VariableOrValueDataType(typeof(string));

        [Category("Output")]
        [VariableType(typeof(ChangeTicket), false, true)]
        public string ChangeRequestVariable
        {
            get { return _changeRequestVariable; }
            set { _changeRequestVariable = value; }
        }
        string _changeRequestVariable = "ChangeRequestObject";

        /// <summary>
        /// Executes the component
        /// </summary>
        /// <param name="cmDataService"></param>
        /// <param name="data"></param>
        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            // The tracking id is resolved from a literal or a variable in the process data.
            string workflowTrackingId = WorkflowTrackingId.GetString(data);

            // This uses the service's session-id lookup, not the primary-id lookup. The returned
            // ticket is stored as-is under the configured variable name.
            data[ChangeRequestVariable] = cmDataService.GetChangeRequestBySessionId(workflowTrackingId);
        }

        public override DataDefinition[] GetAddedData()
        {
            // The base class's added data is kept, and the ticket output is appended under the
            // same name DoRun writes to.
            return new List<DataDefinition>(base.GetAddedData()) { new DataDefinition(ChangeRequestVariable, typeof(ChangeTicket)) }.ToArray();
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("WorkflowTrackingId", WorkflowTrackingId);
            // The keys are "WorkflowTrackingId" and "ChangeRequestVariable". ReadFromStream reads
            // them back with the same strings.
            info.AddValue("ChangeRequestVariable", ChangeRequestVariable);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            WorkflowTrackingId = info.GetValue<VariableOrValueDataType>("WorkflowTrackingId");
            ChangeRequestVariable = info.GetString("ChangeRequestVariable");
        }
    }
}
