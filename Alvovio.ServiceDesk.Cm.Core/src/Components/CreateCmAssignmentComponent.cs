/*
 * Delegates a change management task and exposes the new task's ID as an output variable. The
 * assignment first gets a new sequential GUID as its task ID and is registered with the data
 * service. A matching workflow task is then created and assigned to the assignee through the
 * WorkflowTasks web service, and the task ID is written to the output variable. GetAddedData
 * declares that output variable so that later steps can see it. Task numbers have the form process
 * ID, configured sequence prefix, then a per-process counter kept in a static dictionary that
 * every instance shares.
 */
using System.Collections.Generic;
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble.WorkflowTasks;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using LogicBase.Framework.PropertyEditing;
using LogicBase.Framework.Utilities;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("Delegate Change Management Task")]
    public class CreateCmAssignmentComponent : SimpleChangeProcessComponent, ISinglePathDataAdded
    {
        /// <summary>
        /// Maps a process ID to the next subtask number to hand out. The map is static, so
        /// numbering continues across instances and runs, but it is held only in memory. It is
        /// guarded by a lock because it is shared.
        /// </summary>
        private static readonly Dictionary<string, int> _subtaskIndex = new Dictionary<string, int>();
        
        private VariableOrValueDataType _changePlan = new VariableOrValueDataType(typeof(ChangeTicket));
        
        private VariableOrValueDataType _assignment = new VariableOrValueDataType(typeof(CmAssignment));
        
        /// <summary>
        /// Forms the middle part of the generated task number; see CreateWorkflowTask.
        /// </summary>
        private int _taskSequencePrefix = 1;
        
        /// <summary>
        /// Names the data variable that receives the new task's ID; the rule attribute requires
        /// this name to be non-empty.
        /// </summary>
        private string _taskIdVariable = "NewTaskId";

        [VariableType(typeof(ChangeTicket))]
        [DisplayName("Change Plan to Modify")]
        [Category("Input")]
        [PropertyIndex(0)]
        public VariableOrValueDataType ChangePlan
        {
            get { return _changePlan; }
            set { _changePlan = value; }
        }

        [PropertyIndex(1)]
        [VariableType(typeof(CmAssignment))]
        [DisplayName("Task Assignment to Complete")] 
        [Category("Input")]
        public VariableOrValueDataType Assignment
        {
            get { return _assignment; }
            set { _assignment = value; }
        }

        [Category("Input")]
        [PropertyIndex(0)]
        public int TaskSequencePrefix
        {
            get { return _taskSequencePrefix; }
            set { _taskSequencePrefix = value; }
        }

        [Category("Output")]
        [VariableType(typeof(string), false, true)]
        [DisplayName("Task ID")]
        [StringNotEmptyRule]
        public string TaskIdVariable
        {
            get { return _taskIdVariable; }
            set { _taskIdVariable = value; }
        }

        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            var changeTicket = ChangePlan.GetValue<ChangeTicket>(data);
            var assignment = Assignment.GetValue<CmAssignment>(data);
            // The ID is set before anything is saved, so the stored assignment, the workflow task
            // and the output variable all carry the same value.
            assignment.TaskId = GuidUtil.SequentialGuid().ToString();
            cmDataService.CreateCmAssignment(changeTicket, assignment);
            var taskId = CreateWorkflowTask(assignment, changeTicket, TaskSequencePrefix, data);
            data[TaskIdVariable] = taskId;
        }

        /// <summary>
        /// Appends the task ID variable, typed as string, to the definitions the base class
        /// declares.
        /// </summary>
        public override DataDefinition[] GetAddedData()
        {
            return new List<DataDefinition>(base.GetAddedData())
                       {
                           new DataDefinition(TaskIdVariable, typeof(string), false)
                       }.ToArray();
        }

        #region Input/Output Serialization
        public override void WriteToStream(LogicBase.Framework.ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("ChangePlan", ChangePlan);
            info.AddValue("Assignment", Assignment);
            info.AddValue("TaskSequencePrefix", TaskSequencePrefix);
            info.AddValue("TaskIdVariable",TaskIdVariable);
        }

        public override void ReadFromStream(LogicBase.Framework.ObjectReadStream info)
        {
            base.ReadFromStream(info);
            ChangePlan = info.GetValue<VariableOrValueDataType>("ChangePlan");
            Assignment = info.GetValue<VariableOrValueDataType>("Assignment");
            TaskSequencePrefix = info.GetInt32("TaskSequencePrefix");
            // TaskIdVariable is optional in the stream, and when it is absent the default name
            // "NewTaskId" stays. TaskSequencePrefix, by contrast, is read unconditionally.
            if (info.ContainsValue("TaskIdVariable"))
            { 
                TaskIdVariable = info.GetString("TaskIdVariable");
            }
        }
        #endregion

        /// <summary>
        /// Builds the workflow task from the assignment and from the change plan's session and
        /// process IDs. It adds the task with a response page chosen by assignment type, then
        /// assigns the task to the assignee. It returns the assignment's TaskId, which also serves
        /// as the workflow task's ID.
        /// </summary>
        private string CreateWorkflowTask(CmAssignment assignment, ChangeTicket changePlan, int taskSequencePrefix, IData data)
        {
            // For example, with ProcessId "P7", prefix 2 and the counter at 3, WFTaskNumber
            // becomes "P7.2.3", and the next call for "P7" gets 4. Each call consumes a number
            // even if AddTask later fails.
            var workflowTask = new Task
                                 {
                                     AssignedDate = System.DateTime.Now, 
                                     TaskID = assignment.TaskId,
                                     Name = assignment.TaskTitle,
                                     Description = assignment.TaskDescription,
                                     Priority = assignment.Priority,
                                     DueDate = System.DateTime.Now,
                                     UrlOfProcess = "/SD.ChangeManagementSimple",
                                     UrlOfResponseService = "/SD.ChangeManagementSimple/composer_stub_svc.asmx",
                                     TrackingID = changePlan.SessionId,
                                     Originator = "SD.ChangeManagementSimple",
                                     TaskTypeId = "Form",
                                     RespondDisplayFormat = "Default",
                                     FormHeight = 650,
                                     FormWidth = 850,
                                     CreatedBy = "SD.ChangeManagementSimple",
                                     SessionID = changePlan.SessionId,
                                     WFTaskNumberPrefix = changePlan.ProcessId,
                                     WFTaskNumber = string.Format("{0}.{1}.{2}", changePlan.ProcessId, taskSequencePrefix, GetNextSubtaskNumber(changePlan.ProcessId)),
                                     CanBeCompleted = true
                                 };
            
            // Backout, implementation, test and custom plan assignments open the Delegation page,
            // and any other type opens the Implementation page. Both URLs carry the change plan's
            // session ID as ReportID and the assignment's TaskId.
            if (assignment.AssignmentType.Equals(AssignmentType.BackoutPlan) ||
                assignment.AssignmentType.Equals(AssignmentType.ImplementationPlan) ||
                assignment.AssignmentType.Equals(AssignmentType.TestPlan) ||
                assignment.AssignmentType.Equals(AssignmentType.Custom))
            {
                GetProxy<LogicBase.Core.Ensemble.WorkflowTasks.WorkflowTasks>(data).AddTask(GetSessionID(data), workflowTask, "/SD.ChangeManagementSimple.Delegation?ReportID=" + changePlan.SessionId + "&TaskId=" + assignment.TaskId, "Complete Task", null, null, null, null, null);
            }
            else
            {
                GetProxy<LogicBase.Core.Ensemble.WorkflowTasks.WorkflowTasks>(data).AddTask(GetSessionID(data), workflowTask, "/SD.ChangeManagementSimple.Implementation?ReportID=" + changePlan.SessionId + "&TaskId=" + assignment.TaskId, "Complete Task", null, null, null, null, null);
            }
            // Links the assignee to the task just added, using the name and reference type from
            // the CmAssignment, under its own fresh sequential GUID.
            var taskAssignment = new TaskAssignment
                                 {
                                     ReferenceName = assignment.Assignee,
                                     ReferenceType = assignment.AssigneeType, 
                                     TaskID = workflowTask.TaskID,
                                     TaskAssignmentID = GuidUtil.SequentialGuid().ToString(),
                                     AssignedDate = System.DateTime.Now
                                 };

            GetProxy<LogicBase.Core.Ensemble.WorkflowTasks.WorkflowTasks>(data).AddTaskAssigment(GetSessionID(data), taskAssignment);
            return workflowTask.TaskID;
        }

        /// <summary>
        /// Returns the current counter for processId and then advances it; a process ID seen for
        /// the first time starts at 1. For example, three calls for "P7" return 1, 2 and 3. The
        /// lock makes the read and the increment atomic across threads.
        /// </summary>
        private static int GetNextSubtaskNumber(string processId)
        {
            int next;
            lock (_subtaskIndex)
            {
                if (!_subtaskIndex.ContainsKey(processId))
                    _subtaskIndex.Add(processId, 1);

                next = _subtaskIndex[processId];
                _subtaskIndex[processId]++;
            }
            return next;
        }
    }
}
