/*
 * Workflow component that reads an incident ticket and a subtask assignment from its two inputs
 * and passes both to the incident data service's RemoveSubtaskAssignment. It then asks the
 * workflow task service to remove the task whose id the assignment carries. Both inputs are kept
 * as variable-or-value settings, saved under fixed stream keys, and resolved against the run's
 * data only inside DoRun.
 */
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble.WorkflowTasks;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using System;
using System.ComponentModel;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Remove Subtask Assignment")]
    public class RemoveSubTaskAssignmentComponent : IncidentProcessComponent
    {
        private VariableOrValueDataType _incidentTicket = new VariableOrValueDataType(typeof(IncidentTicket));
        private VariableOrValueDataType _assignment = new VariableOrValueDataType(typeof(SubTaskAssignment));

        [Category("Input")]
        [DisplayName("Incident Ticket to Modify")]
        [LogicBase.Core.VariableType(typeof(IncidentTicket))]
        [PropertyIndex(0)]
        public VariableOrValueDataType IncidentTicket
        {
            get
            {
                return _incidentTicket;
            }
            set
            {
                _incidentTicket = value;
            }
        }

        [Category("Input")]
        [DisplayName("Task Assignment to Remove")]
        [LogicBase.Core.VariableType(typeof(SubTaskAssignment))]
        [PropertyIndex(1)]
        public VariableOrValueDataType Assignment
        {
            get
            {
                return _assignment;
            }
            set
            {
                _assignment = value;
            }
        }

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // Both inputs are resolved before anything is changed, so a failure while reading an
            // input leaves the incident data untouched.
            IncidentTicket ticket = IncidentTicket.GetValue<IncidentTicket>(data);
            SubTaskAssignment assignment = Assignment.GetValue<SubTaskAssignment>(data);
            imDataService.RemoveSubtaskAssignment(ticket, assignment);
            // This runs only after the data-service call returns. If that call throws, no workflow
            // task is removed.
            RemoveWorkflowTask(assignment, data);
        }


        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            // These keys must match the ones ReadFromStream reads. The base class state is written
            // first and read first.
            info.AddValue("IncidentTicket", IncidentTicket);
            info.AddValue("Assignment", Assignment);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            IncidentTicket = info.GetValue<VariableOrValueDataType>("IncidentTicket");
            Assignment = info.GetValue<VariableOrValueDataType>("Assignment");
        }

        private void RemoveWorkflowTask(SubTaskAssignment assignment, IData data)
        {
            try
            {
                // Any exception from getting the proxy or removing the task is caught and dropped.
                // DoRun still completes, and the subtask removal done earlier stays in place.
                WorkflowTasks proxy = GetProxy<WorkflowTasks>(data);
                proxy.RemoveTask(GetSessionID(data), assignment.TaskId, "");
            }
            catch (System.Exception)
            {
            }
        }
    }

}
