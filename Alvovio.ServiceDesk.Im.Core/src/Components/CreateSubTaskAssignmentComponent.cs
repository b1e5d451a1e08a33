/*
 * Creates a subtask assignment on an incident ticket together with a matching workflow task. DoRun
 * stamps the assignment with a new sequential GUID, stores it through the incident data service,
 * then builds a workflow Task and a TaskAssignment for the assignee. Both are sent through the
 * WorkflowTasks proxy. The task number combines the ticket's ProcessId, the configured
 * TaskSequencePrefix and a per-process counter. That counter is kept in a static dictionary shared
 * by every instance in the process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble;
using LogicBase.Core.Ensemble.WorkflowTasks;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using LogicBase.Framework.Utilities;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [PropertyPageJoin("Configuration", "Storage", "Input", "Output")]
    [ComponentCategory("Alvovio.ServiceDesk.Incident Management")]
    [ComponentName("Create Subtask Assignment")]
    public class CreateSubTaskAssignmentComponent : IncidentProcessComponent
    {
        #region Input Properties

        private VariableOrValueDataType _incidentTicket = new VariableOrValueDataType(typeof (IncidentTicket));
        private VariableOrValueDataType _assignment = new VariableOrValueDataType(typeof (SubTaskAssignment));

        [VariableType(typeof (IncidentTicket))]
        [DisplayName("Incident Ticket to Modify")]
        [Category("Input")]
        [PropertyIndex(0)]
        public VariableOrValueDataType IncidentTicket
        {
            get { return _incidentTicket; }
            set { _incidentTicket = value; }
        }


        [PropertyIndex(1)]
        [Category("Input")]
        [VariableType(typeof(SubTaskAssignment))]
        [DisplayName("Task Assignment to Complete")]
        public VariableOrValueDataType Assignment
        {
            get { return _assignment; }
            set { _assignment = value; }
        }

        /// <summary>
        /// Middle segment of the generated workflow task number; defaults to 1.
        /// </summary>
        private int _taskSequencePrefix = 1;
        [PropertyIndex(0)]
        [Category("Input")]
        public int TaskSequencePrefix
        {
            get { return _taskSequencePrefix; }
            set { _taskSequencePrefix = value; }
        }
        #endregion

        #region Component Overrides

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            IncidentTicket ticket = IncidentTicket.GetValue<IncidentTicket>(data);
            SubTaskAssignment assignment = Assignment.GetValue<SubTaskAssignment>(data);
            // The ID is set before the data service call, so the stored assignment and the
            // workflow task built afterwards share the same TaskId.
            assignment.TaskId = GuidUtil.SequentialGuid().ToString();

            // Storage comes first; if it throws, no workflow task or task assignment is created.
            imDataService.CreateSubtaskAssignment(ticket, assignment);

            #region CreateWorkflowTask

            CreateWorkflowTask(assignment, ticket, TaskSequencePrefix, data);


            #endregion
        }
        #endregion

        #region ISinglePathActivity Members

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("IncidentTicket", IncidentTicket);
            info.AddValue("Assignment", Assignment);
            info.AddValue("TaskSequencePrefix", TaskSequencePrefix);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            IncidentTicket = info.GetValue<VariableOrValueDataType>("IncidentTicket");
            Assignment = info.GetValue<VariableOrValueDataType>("Assignment");
            TaskSequencePrefix = info.GetInt32("TaskSequencePrefix");
        }

        #endregion

        private void CreateWorkflowTask(SubTaskAssignment assignment, IncidentTicket incidentTicket,int taskSequencePrefix, IData data)
        {
            // The task's dates are both set from the local clock at creation time.
            Task workflowTask = new Task();
            workflowTask.AssignedDate = DateTime.Now;

            workflowTask.TaskID = assignment.TaskId;
            workflowTask.Name = assignment.TaskTitle;
            workflowTask.Description = assignment.TaskDescription;
            workflowTask.Priority = assignment.Priority;
            workflowTask.DueDate = DateTime.Now;
            // The process URL, response service URL, originator and creator are fixed strings, not
            // values taken from the ticket or the assignment.
            workflowTask.UrlOfProcess = "/SD.IncidentManagementSimple";
            workflowTask.UrlOfResponseService = "/SD.IncidentManagementSimple/composer_stub_svc.asmx";
            // The ticket's SessionId is used both as the tracking ID and as the session ID, tying
            // the task to the incident.
            workflowTask.TrackingID = incidentTicket.SessionId;
            workflowTask.Originator = "SD.IncidentManagementSimple";
            workflowTask.TaskTypeId = "Form";
            workflowTask.RespondDisplayFormat = "Default";
            workflowTask.FormHeight = 650;
            workflowTask.FormWidth = 850;
            workflowTask.CreatedBy = "SD.IncidentManagementSimple";

            workflowTask.SessionID = incidentTicket.SessionId;
            workflowTask.WFTaskNumberPrefix = incidentTicket.ProcessId;
            // For example, a ProcessId of "P1", a prefix of 1 and a counter value of 3 give the
            // task number "P1.1.3".
            workflowTask.WFTaskNumber = string.Format("{0}.{1}.{2}", workflowTask.WFTaskNumberPrefix, taskSequencePrefix, GetNextSubtaskNumber(incidentTicket.ProcessId));

            // The respond URL opens the subtask page with the incident's SessionId as ReportID and
            // the assignment's TaskId.
            string taskuiurl = string.Format("/SD.IncidentManagementSimple.Subtask?ReportID={0}&TaskId={1}", incidentTicket.SessionId,assignment.TaskId);
            
           
            workflowTask.CanBeCompleted = true;

            // The task is added with "Complete Task" as the response label; the remaining optional
            // arguments are passed as null.
            GetProxy<WorkflowTasks>(data)
           .AddTask(
                GetSessionID(data), 
                workflowTask,
                taskuiurl,
                "Complete Task"
                , null
                , null
                , null
                , null
                , null);

            // The assignment links the assignee (name and reference type) to the task created
            // above through the shared TaskID, and gets its own sequential GUID.
            TaskAssignment workflowTaskAssigment = new TaskAssignment();
            workflowTaskAssigment.ReferenceName = assignment.Assignee;
            workflowTaskAssigment.ReferenceType = assignment.AssigneeType;
            workflowTaskAssigment.TaskID = workflowTask.TaskID;
            workflowTaskAssigment.TaskAssignmentID = GuidUtil.SequentialGuid().ToString();
            workflowTaskAssigment.AssignedDate = DateTime.Now;

            // GetProxy is called again for the same proxy type, so the cached instance from
            // AddTask is reused with its URL and settings refreshed.
            GetProxy<WorkflowTasks>(data)
                .AddTaskAssigment(
                  GetSessionID(data),
                  workflowTaskAssigment);

        }

        /// <summary>
        /// Returns the next number for a process and advances its counter under a lock on the
        /// shared dictionary. For example, the first call for "P1" adds it with 1 and returns 1,
        /// leaving 2 stored. The next call returns 2 and leaves 3.
        /// </summary>
        private static int GetNextSubtaskNumber(string processId)
        {
            int next;
            lock(_subtaskIndex)
            {
                if (!_subtaskIndex.ContainsKey(processId))
                    _subtaskIndex.Add(processId, 1);

                next = _subtaskIndex[processId];
                _subtaskIndex[processId]++;
            }
            return next;
        }


       /// <summary>
       /// Static, so the counters are shared by all instances and are held in memory only. They
       /// start again at 1 for every process ID when the process restarts.
       /// </summary>
       private static readonly Dictionary<string, int> _subtaskIndex = new Dictionary<string, int>();
    }
}
