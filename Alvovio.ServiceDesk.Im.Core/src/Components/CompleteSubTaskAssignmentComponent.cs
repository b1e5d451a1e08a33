/*
 * Completes a subtask assignment on an incident ticket and closes the matching workflow task.
 * DoRun resolves the ticket, the assignment and an optional "completed by" name from the data. If
 * no name is given it falls back to the assignee. It then records completion through the incident
 * data service, and only after that closes the workflow task through the WorkflowTasks web service
 * proxy, keyed by the assignment's TaskId.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble.WorkflowTasks;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Complete Incident Management Subtask")]
    public class CompleteSubTaskAssignmentComponent : IncidentProcessComponent
    {
        #region Input Variables

        private VariableOrValueDataType _incidentTicket = new VariableOrValueDataType(typeof (IncidentTicket));
        private VariableOrValueDataType _assignment = new VariableOrValueDataType(typeof(SubTaskAssignment));
        /// <summary>
        /// Optional input: when it is left empty or resolves to an empty string, the assignment's
        /// assignee is used instead.
        /// </summary>
        private VariableOrValueDataType _completedBy = new VariableOrValueDataType(typeof(string));

        [VariableType(typeof (IncidentTicket))]
        [DisplayName("Incident Ticket to Modify")]
        [PropertyIndex(0)]
        [Category("Input")]
        public VariableOrValueDataType IncidentTicket
        {
            get { return _incidentTicket; }
            set { _incidentTicket = value; }
        }


        [PropertyIndex(1)]
        [Category("Input")]
        [VariableType(typeof (SubTaskAssignment))]
        [DisplayName("Task Assignment to Complete")]
        public VariableOrValueDataType Assignment
        {
            get { return _assignment; }
            set { _assignment = value; }
        }


        [VariableType(typeof(string))] 
        [DisplayName("Completed By")] 
        [Category("Input")]
        [PropertyIndex(2)]
        public VariableOrValueDataType CompletedBy 
        { 
            get { return _completedBy; }
            set { _completedBy = value; }
        }
        #endregion 

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            IncidentTicket ticket = IncidentTicket.GetValue<IncidentTicket>(data);
            SubTaskAssignment assignment = Assignment.GetValue<SubTaskAssignment>(data);
            string completedBy = null;

            // The value is read only when the designer filled the input in. For example, an unset
            // input or one bound to "" both leave completedBy empty, so the next check falls back
            // to assignment.Assignee.
            if (CompletedBy.IsFilledIn())
            {
                completedBy = CompletedBy.GetString(data);
            }

            if(string.IsNullOrEmpty(completedBy))
            {
                completedBy = assignment.Assignee;
            }

            // The data service is called before the workflow task is closed. If this call throws,
            // the workflow task is left open.
            imDataService.CompleteSubtaskAssignment(ticket, assignment, completedBy);

            #region CloseWorkflowTask

            CloseWorkflowTask(assignment, completedBy, data);


            #endregion
        }

        #region ISinglePathActivity Members

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("IncidentTicket", IncidentTicket);
            info.AddValue("Assignment", Assignment);
            info.AddValue("CompletedBy", CompletedBy);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            IncidentTicket = info.GetValue<VariableOrValueDataType>("IncidentTicket");
            Assignment = info.GetValue<VariableOrValueDataType>("Assignment");
            // Streams saved without a CompletedBy entry still load. The property keeps its default
            // empty string input, which makes DoRun use the assignee.
            if(info.ContainsValue("CompletedBy"))
            {
                CompletedBy = info.GetValue<VariableOrValueDataType>("CompletedBy");
            }
           
        }

        #endregion

        /// <summary>
        /// Looks up the workflow task by the assignment's TaskId, the same ID
        /// CreateSubTaskAssignmentComponent gives to both records. The task is closed with the
        /// assignment's last comments and the resolved user name.
        /// </summary>
        private void CloseWorkflowTask(SubTaskAssignment assignment, string completedBy, IData data)
        {
            WorkflowTasks workflowTaskWebInterface = GetProxy<WorkflowTasks>(data);
            workflowTaskWebInterface.CompleteTaskByUser(GetSessionID(data)
                                                        , assignment.TaskId
                                                        , assignment.LastComments
                                                        , completedBy);
        }
    }
}
