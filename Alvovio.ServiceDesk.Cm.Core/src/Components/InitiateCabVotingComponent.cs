/*
 * Starts CAB voting on a change ticket. It marks the ticket as in voting, reads the user ids of
 * the ticket's assigned CAB group through the Userman proxy, and creates one workflow task with
 * one user assignment per user. It records a CabVote holding the user id, process id, session id
 * and task id for each user, then saves the ticket with those votes. Task numbers come from a
 * static per-process-id counter, shared by every instance of this component in the running process
 * and guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble.WorkflowTasks;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using System.ComponentModel;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("Initiate CAB Voting")]
    public class InitiateCabVotingComponent : SimpleChangeProcessComponent
    {
        /// <summary>
        /// PropertyIndex sets the display order of the four inputs, from 0 to 3.
        /// </summary>
        [Category("Input")]
        [VariableType(typeof(ChangeTicket))]
        [PropertyIndex(0)]
        public VariableOrValueDataType ChangePlan
        {
            get { return _changePlan; }
            set { _changePlan = value; }
        }
        VariableOrValueDataType _changePlan = new VariableOrValueDataType(typeof(ChangeTicket));

        [Category("Input")]
        [VariableType(typeof(string))]
        [PropertyIndex(1)]
        public VariableOrValueDataType VotingTaskName
        {
            get { return _votingTaskName; }
            set { _votingTaskName = value; }
        }
        /// <summary>
        /// These defaults apply when no other value is configured. The name and the description
        /// below become the Name and Description of every voting task.
        /// </summary>
        VariableOrValueDataType _votingTaskName = new VariableOrValueDataType(typeof(string), "Vote on Change Plan");

        [Category("Input")]
        [VariableType(typeof(string))]
        [PropertyIndex(2)]
        public VariableOrValueDataType VotingTaskDescription
        {
            get { return _votingTaskDescription; }
            set { _votingTaskDescription = value; }
        }
        VariableOrValueDataType _votingTaskDescription = new VariableOrValueDataType(typeof(string), "Your vote is needed on a pending change plan");

        [Category("Input")]
        [VariableType(typeof(TaskPriority))]
        [PropertyIndex(3)]
        public VariableOrValueDataType VotingTaskPriority
        {
            get { return _votingTaskPriority; }
            set { _votingTaskPriority = value; }
        }
        /// <summary>
        /// Defaults to TaskPriority.SHIGH. The same priority is given to every task this run
        /// creates.
        /// </summary>
        VariableOrValueDataType _votingTaskPriority = new VariableOrValueDataType(typeof(TaskPriority), TaskPriority.SHIGH);

        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            // The ticket must resolve to a non-null value with an AssignedCab, because both are
            // dereferenced below.
            ChangeTicket changePlan = ChangePlan.GetValue<Alvovio.ServiceDesk.Cm.Core.DataTypes.ChangeTicket>(data);
            string taskName = VotingTaskName.GetString(data);
            string taskDescription = VotingTaskDescription.GetString(data);
            TaskPriority taskPriority = VotingTaskPriority.GetValue<LogicBase.Core.Ensemble.WorkflowTasks.TaskPriority>(data);

            // Update the change plan to indicate that we are in voting
            changePlan.CabApprovalStatus = CabApprovalSubStatus.InVoting;

            // Get the users in the CAB
            LogicBase.Core.Ensemble.UserMan.Userman userManProxy = GetProxy<LogicBase.Core.Ensemble.UserMan.Userman>(data);     // Get UserManager proxy
            // Group members come from the user manager, using this run's session id. If the group
            // has no users, no tasks are created.
            string[] userIds = userManProxy.GetUsersInGroup(GetSessionID(data), changePlan.AssignedCab.GroupId); 

            // Create a workflow task for each of the users
            var votes = userIds.Select(userId => new { userId = userId, taskId = CreateWorkflowTask(changePlan, userId, taskName, taskDescription, taskPriority, data) }) // Create a workflow task for each user
                               .Select(vote => new Alvovio.ServiceDesk.Cm.Core.DataTypes.CabVote(vote.userId, changePlan.ProcessId, changePlan.SessionId, vote.taskId)) // Turn results from the pair (userId, taskId) into new vote
                               .ToList();

            // Add change plan to database
            changePlan.Votes = votes.ToArray();
            // The Select chain is lazy until ToList, so every task has already been created by
            // this point. The InVoting status and the votes reach the database only through this
            // save. If task creation throws, the ticket is not saved, but tasks created before the
            // failure remain. With an empty group, the ticket is saved InVoting with an empty
            // Votes array.
            cmDataService.CreateOrUpdateChangeRequest(changePlan);
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            // The four keys match the ones ReadFromStream reads.
            info.AddValue("ChangePlan", ChangePlan);
            info.AddValue("VotingTaskName", VotingTaskName);
            info.AddValue("VotingTaskDescription", VotingTaskDescription);
            info.AddValue("VotingTaskPriority", VotingTaskPriority);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            ChangePlan = info.GetValue<VariableOrValueDataType>("ChangePlan");
            VotingTaskName = info.GetValue<VariableOrValueDataType>("VotingTaskName");
            VotingTaskDescription = info.GetValue<VariableOrValueDataType>("VotingTaskDescription");
            VotingTaskPriority = info.GetValue<VariableOrValueDataType>("VotingTaskPriority");
        }

        /// <summary>
        /// Creates a workflow task for the given user with the given task name and description. 
        /// </summary>
        /// <returns>The resulting task's taskId, for tracking.</returns>
        private string CreateWorkflowTask(ChangeTicket changePlan, string userId, string taskName, string taskDescription, TaskPriority taskPriority, LogicBase.Core.Data.IData data)
        {
            // AssignedDate and DueDate are both set to the local time of creation.
            LogicBase.Core.Ensemble.WorkflowTasks.Task workflowTask = new LogicBase.Core.Ensemble.WorkflowTasks.Task();
            workflowTask.AssignedDate = DateTime.Now;
            // A new sequential GUID becomes the task id. It is returned to the caller and stored
            // in that user's CabVote.
            workflowTask.TaskID = LogicBase.Framework.Utilities.GuidUtil.SequentialGuid().ToString();
            workflowTask.Name = taskName;
            workflowTask.Description = taskDescription;
            workflowTask.DueDate = DateTime.Now;
            workflowTask.Priority = taskPriority;
            workflowTask.UrlOfProcess = "/SD.ChangeManagementSimple";
            workflowTask.UrlOfResponseService = "/SD.ChangeManagementSimple/composer_stub_svc.asmx";
            // The ticket's SessionId is used as both the TrackingID and the SessionID, which ties
            // the task back to the ticket.
            workflowTask.TrackingID = changePlan.SessionId;
            workflowTask.Originator = "SD.ChangeManagementSimple";
            workflowTask.TaskTypeId = "Form";
            workflowTask.RespondDisplayFormat = "Default";
            workflowTask.FormHeight = 650;
            workflowTask.FormWidth = 850;
            workflowTask.CreatedBy = "SD.ChangeManagementSimple";
            workflowTask.SessionID = changePlan.SessionId;
            workflowTask.WFTaskNumberPrefix = changePlan.ProcessId;
            // The ticket's ProcessId, a literal ".2." and a counter are concatenated. For example,
            // with process id "CM-7", the first call gives "CM-7.2.1" and the next gives
            // "CM-7.2.2".
            workflowTask.WFTaskNumber = workflowTask.WFTaskNumberPrefix + ".2." + GetNextSubtaskNumber(changePlan.ProcessId);
            workflowTask.CanBeCompleted = true;

            // The task is registered with a response URL that carries the ticket's session id as
            // ReportID and the new task id as TaskId, labelled "Complete Task". The remaining
            // arguments are null.
            GetProxy<LogicBase.Core.Ensemble.WorkflowTasks.WorkflowTasks>(data).AddTask(GetSessionID(data), workflowTask, string.Format("/SD.ChangeManagementSimple.Voting?ReportID={0}&TaskId={1}", changePlan.SessionId, workflowTask.TaskID), "Complete Task", null, null, null, null, null);

            LogicBase.Core.Ensemble.WorkflowTasks.TaskAssignment taskAssignment = new LogicBase.Core.Ensemble.WorkflowTasks.TaskAssignment();
            // The assignment targets a single user, named by userId with PermissionType.USER. It
            // refers to the task added above by its TaskID.
            taskAssignment.ReferenceName = userId;
            taskAssignment.ReferenceType = LogicBase.Core.Ensemble.WorkflowTasks.PermissionType.USER;
            taskAssignment.TaskID = workflowTask.TaskID;
            taskAssignment.TaskAssignmentID = LogicBase.Framework.Utilities.GuidUtil.SequentialGuid().ToString();
            taskAssignment.AssignedDate = DateTime.Now;

            // A fresh proxy is fetched for this call, just as for AddTask.
            GetProxy<LogicBase.Core.Ensemble.WorkflowTasks.WorkflowTasks>(data).AddTaskAssigment(GetSessionID(data), taskAssignment);

            return workflowTask.TaskID;
        }

        /// <summary>
        /// This dictionary is static, so its counters are shared across all instances and runs in
        /// the same process. It lives in memory only, so it starts empty again when the process
        /// restarts. Nothing here removes entries.
        /// </summary>
        private static readonly Dictionary<string, int> _subtaskIndex = new Dictionary<string, int>();

        /// <summary>
        /// Subtask numbers are cumulative across the life of the change ticket, so we store the current number per process id.
        /// Call this to get the next number to use.  Next time it is called, a different number is returned.
        /// Thread-safe.
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        private static int GetNextSubtaskNumber(string processId)
        {
            // The lock on the dictionary itself keeps the check, the read and the increment
            // together as one step across threads.
            lock (_subtaskIndex)
            {
                // An unseen process id is seeded with 1.
                if (!_subtaskIndex.ContainsKey(processId))
                    _subtaskIndex.Add(processId, 1);

                // The value is read before the increment. On the first call the method returns 1
                // and leaves 2 stored, on the next it returns 2 and leaves 3.
                int retreivedValue = _subtaskIndex[processId];
                _subtaskIndex[processId]++;

                return retreivedValue;
            }
        }
    }
}
