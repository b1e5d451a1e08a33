using LogicBase.Core.Ensemble.WorkflowTasks;
using LogicBase.Core.Messaging.Implementations;

namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
    /// <summary>
    /// Represents subtask templates associated with a service queue.
    /// </summary>
    [System.SerializableAttribute]
    [RelationalMappingTable("ImSubtaskTemplateAssignment")]
    public class SubtaskTemplateAssignment : AbstractRelationalMappingObject
    {
        /// <summary>
        /// Because the class is marked Serializable, these field names are part of its serialized
        /// form, so renaming one breaks data serialized before the change.
        /// </summary>
        private string taskTitle;
        private string taskDescription;
        private string taskAssignee;
        private TaskPriority taskPriority;

        /// <summary>
        /// Gets or sets the task title.
        /// </summary>
        [RelationalMappingField("TaskTitle")]
        public string TaskTitle
        {
            get
            {
                return this.taskTitle;
            }
            set
            {
                this.taskTitle = value;
            }
        }

        /// <summary>
        /// Gets or sets the task description.
        /// </summary>
        [RelationalMappingField("TaskDescription", "nTEXT")]
        public string TaskDescription
        {
            // Only this field gets an explicit nTEXT column type, so descriptions can hold longer
            // text than the other string columns.
            get
            {
                return this.taskDescription;
            }
            set
            {
                this.taskDescription = value;
            }
        }

        /// <summary>
        /// Gets or sets the task assignee.
        /// </summary>
        /// <remarks>
        /// Can be a comma delimited list of a few different types of targets.
        /// </remarks>
        [RelationalMappingField("TaskAssignee")]
        public string TaskAssignee
        {
            get
            {
                return this.taskAssignee;
            }
            // The value is stored as given: the comma delimited list is neither split nor checked
            // here, and null is accepted.
            set
            {
                this.taskAssignee = value;
            }
        }

        /// <summary>
        /// Gets or sets the priority of the task.
        /// </summary>
        [RelationalMappingField("TaskPriority")]
        public TaskPriority TaskPriority
        {
            get
            {
                return this.taskPriority;
            }
            set
            {
                this.taskPriority = value;
            }
        }
    }
}
