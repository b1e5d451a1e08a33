/*
 * Holds one subtask assignment tied to a ticket number and a workflow tracking id, with its title,
 * description, priority, assignee and assignee kind, task id and closing details. The two filled
 * constructors set the creation values, and the parameterless one leaves every field at its
 * initializer, so a new record has Normal priority, a Person assignee and is not closed. Closing
 * is kept in three separate members, TaskIsClosed, CloseCode and CompletedBy, plus LastComments,
 * and nothing here ties them to each other.
 */
using System;
using LogicBase.Core.Ensemble.WorkflowTasks;
using LogicBase.Core.Messaging.Implementations;
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
    [RelationalMappingTable("ImSubTaskAssignment")]
    [Serializable]
    public class SubTaskAssignment : AbstractRelationalMappingObject
    {
        /// <summary>
        /// Leaves AssigneeType at its Person default, and TaskTitle, TaskId and all closing members
        /// at their defaults.
        /// </summary>
        public SubTaskAssignment(string ticketNumber, string workflowTrackingId, string taskDescription,
                                 TaskPriority priority, string assignee)
        {
            _ticketNumber = ticketNumber;
            _workflowTrackingId = workflowTrackingId;
            _taskDescription = taskDescription;
            _priority = priority;
            _assignee = assignee;
        }

        /// <summary>
        /// Works like the five-argument form but also sets the assignee kind; neither constructor
        /// sets TaskTitle.
        /// </summary>
        public SubTaskAssignment(string ticketNumber, string workflowTrackingId,
                                 string taskDescription, TaskPriority priority,
                                 string assignee, PermissionType assigneeType)
        {
            _ticketNumber = ticketNumber;
            _workflowTrackingId = workflowTrackingId;
            _taskDescription = taskDescription;
            _priority = priority;
            _assignee = assignee;
            _assigneeType = assigneeType;
        }

        public SubTaskAssignment()
        {
        }

        [RelationalMappingField("TaskTitle")]
        public string TaskTitle
        {
            get { return _taskTitle; }
            set { _taskTitle = value; }
        }

        [RelationalMappingField("TicketNumber")]
        public string TicketNumber
        {
            get { return _ticketNumber; }
            set { _ticketNumber = value; }
        }

        [RelationalMappingField("WorkflowTrackingId")]
        public string WorkflowTrackingId
        {
            get { return _workflowTrackingId; }
            set { _workflowTrackingId = value; }
        }

        /// <summary>
        /// The second attribute argument gives the column type, here ntext for long Unicode text as
        /// for LastComments, while CompletedBy is limited to nvarchar(128).
        /// </summary>
        [RelationalMappingField("TaskDescription", "ntext")]
        public string TaskDescription
        {
            get { return _taskDescription; }
            set { _taskDescription = value; }
        }

        [RelationalMappingField("Priority")]
        public TaskPriority Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        [RelationalMappingField("Assignee")]
        public string Assignee
        {
            get { return _assignee; }
            set { _assignee = value; }
        }

        [RelationalMappingField("AssigneeType")]
        public PermissionType AssigneeType
        {
            get { return _assigneeType; }
            set { _assigneeType = value; }
        }

        [RelationalMappingField("TaskId")]
        public string TaskId
        {
            get { return _taskId; }
            set { _taskId = value; }
        }

        /// <summary>
        /// Defaults to false independently of CloseCode, so a record can show TaskIsClosed true
        /// with CloseCode still NotClosed unless both are set.
        /// </summary>
        [RelationalMappingField("TaskIsClosed")]
        public bool TaskIsClosed
        {
            get { return _taskIsClosed; }
            set { _taskIsClosed = value; }
        }

        [RelationalMappingField("CloseCode")]
        public AssignmentCloseCode CloseCode
        {
            get { return _closeCode; }
            set { _closeCode = value; }
        }

        [RelationalMappingField("CompletedBy", "nvarchar(128)")]
        public string CompletedBy
        {
            get { return _completedBy; }
            set { _completedBy = value; }
        }

        [RelationalMappingField("LastComments", "ntext")]
        public string LastComments
        {
            get { return _lastComments; }
            set { _lastComments = value; }
        }

        /// <summary>
        /// Returns an empty array, so validation here rejects no combination of values.
        /// </summary>
        protected override InvalidReason[] RunValidation()
        {
            return new InvalidReason[0];
        }

        /// <summary>
        /// Field initializers run before any constructor body, so the six-argument constructor
        /// replaces the Person default while the others keep it.
        /// </summary>
        private TaskPriority _priority = TaskPriority.Normal;
        private PermissionType _assigneeType = PermissionType.Person;
        private AssignmentCloseCode _closeCode = AssignmentCloseCode.NotClosed;
        private string _ticketNumber;
        private string _workflowTrackingId;
        private string _taskTitle;
        private string _taskDescription;
        private string _assignee;
        private string _taskId;
        private bool _taskIsClosed;
        private string _completedBy;
        private string _lastComments;
    }
}
