/*
 * Represents one task assignment on a change ticket, stored as a row of the CmAssignment table
 * through the relational mapping attributes on the class and on each property. Each property backs
 * one column, and most of them read and write their field directly. Both constructors set the
 * ticket, workflow tracking id, description, priority and assignee, and only the second also sets
 * the assignee type. Fields a constructor does not set keep their initializers: Custom, Normal,
 * Member, NotClosed and false. TaskTitle is the one derived value: when no title is stored, it
 * falls back to the Description attribute of the current AssignmentType member.
 */
namespace Alvovio.ServiceDesk.Cm.Core.DataTypes
{
	using System;
	using System.ComponentModel;
	using System.Reflection;

	using LogicBase.Core.Data;
	using LogicBase.Core.Ensemble;
	using LogicBase.Core.Ensemble.WorkflowTasks;
	using LogicBase.Core.Messaging.Implementations;
	using LogicBase.Framework;

	/// <summary>
	/// Assignment for a ServiceDesk Change Management ticket.
	/// </summary>
	[Serializable]
	[RelationalMappingTable("CmAssignment")]
	public class CmAssignment : AbstractRelationalMappingObject
	{
		#region Instance members
		/// <summary>
		/// AssigneeType keeps its Member default. No title is stored, so TaskTitle derives from
		/// AssignmentType, which is Custom until it is set.
		/// </summary>
		public CmAssignment( string ticketNumber, string workflowTrackingId, string taskDescription, TaskPriority priority, string assignee )
		{
			_ticketNumber = ticketNumber;

			_workflowTrackingId = workflowTrackingId;

			_taskDescription = taskDescription;

			_priority = priority;

			_assignee = assignee;
		}

		/// <summary>
		/// Same as the five-argument constructor, but it also overwrites the Member default of
		/// AssigneeType.
		/// </summary>
		public CmAssignment( string ticketNumber, string workflowTrackingId, string taskDescription, TaskPriority priority, string assignee, PermissionType assigneeType )
		{
			_ticketNumber = ticketNumber;

			_workflowTrackingId = workflowTrackingId;

			_taskDescription = taskDescription;

			_priority = priority;

			_assignee = assignee;

			_assigneeType = assigneeType;
		}

		/// <summary>
		/// Every field keeps its declared initializer, and the reference-typed fields start null.
		/// </summary>
		public CmAssignment()
		{
		}

		#region Fields

		private string _ticketNumber;

		/// <summary>
		/// Associated ticket number.
		/// </summary>
		[RelationalMappingField("TicketNumber")]
		public string TicketNumber
		{
			get
			{
				return _ticketNumber;
			}
			set
			{
				_ticketNumber = value;
			}
		}

		private string _workflowTrackingId;

		/// <summary>
		/// Associated Workflow tracking id.
		/// </summary>
		[RelationalMappingField("WorkflowTrackingId")]
		public string WorkflowTrackingId
		{
			get
			{
				return _workflowTrackingId;
			}
			set
			{
				_workflowTrackingId = value;
			}
		}

		/// <summary>
		/// TaskTitle reads this value whenever no explicit title is stored, so changing it also
		/// changes the title that is returned.
		/// </summary>
		private AssignmentType _assignmentType = AssignmentType.Custom;

		/// <summary>
		/// Assignment type.
		/// </summary>
		[RelationalMappingField("AssignmentType")]
		public AssignmentType AssignmentType
		{
			get
			{
				return _assignmentType;
			}
			set
			{
				_assignmentType = value;
			}
		}

		private string _taskTitle;

		/// <summary>
		/// Title of the task.
		/// </summary>
		[RelationalMappingField("TaskTitle")]
		public string TaskTitle
		{
			get
			{
				// The fallback is computed on each read and never stored. For example, with no
				// title set and AssignmentType Custom, the getter returns the Description text on
				// Custom, or "Custom" if that member has no Description.
				return (string.IsNullOrEmpty(_taskTitle) ? GetTaskTitleForAssignmentType(this.AssignmentType) : _taskTitle);
			}
			set
			{
				// A null or empty value is ignored. Once a title is stored it cannot be cleared
				// back to the derived one, and assigning "" keeps the previous title.
				if (!string.IsNullOrEmpty(value))
					_taskTitle = value;
			}
		}

		private string _taskDescription;

		/// <summary>
		/// Description of the task.
		/// </summary>
		[RelationalMappingField("TaskDescription", "ntext")]
		public string TaskDescription
		{
			get
			{
				return _taskDescription;
			}
			set
			{
				_taskDescription = value;
			}
		}

		private TaskPriority _priority = TaskPriority.Normal;

		/// <summary>
		/// Assignment priority.
		/// </summary>
		[RelationalMappingField("Priority")]
		public TaskPriority Priority
		{
			get
			{
				return _priority;
			}
			set
			{
				_priority = value;
			}
		}

		private string _assignee;

		/// <summary>
		/// Assignee of the task.
		/// </summary>
		[RelationalMappingField("Assignee")]
		public string Assignee
		{
			get
			{
				return _assignee;
			}
			set
			{
				_assignee = value;
			}
		}

		/// <summary>
		/// Only the six-argument constructor overrides this Member default.
		/// </summary>
		private PermissionType _assigneeType = PermissionType.Member;

		/// <summary>
		/// Workflow permission type.
		/// </summary>
		[RelationalMappingField("AssigneeType")]
		public PermissionType AssigneeType
		{
			get
			{
				return _assigneeType;
			}
			set
			{
				_assigneeType = value;
			}
		}

		private string _taskId;

		/// <summary>
		/// Process relationship id of the task.
		/// </summary>
		[RelationalMappingField("TaskId")]
		public string TaskId
		{
			get
			{
				return _taskId;
			}
			set
			{
				_taskId = value;
			}
		}

		private bool _taskIsClosed;

		/// <summary>
		/// Whether task is closed.
		/// </summary>
		[RelationalMappingField("TaskIsClosed")]
		public bool TaskIsClosed
		{
			get
			{
				return _taskIsClosed;
			}
			set
			{
				_taskIsClosed = value;
			}
		}

		/// <summary>
		/// CloseCode and TaskIsClosed are separate fields, and nothing here keeps them in step.
		/// </summary>
		private AssignmentCloseCode _closeCode = AssignmentCloseCode.NotClosed;

		/// <summary>
		/// Close code.
		/// </summary>
		[RelationalMappingField("CloseCode")]
		public AssignmentCloseCode CloseCode
		{
			get
			{
				return _closeCode;
			}
			set
			{
				_closeCode = value;
			}
		}

		private string _completedBy;

		/// <summary>
		/// The login whom completed this assignment.
		/// </summary>
		[RelationalMappingField("CompletedBy", "nvarchar(128)")]
		public string CompletedBy
		{
			get
			{
				return _completedBy;
			}
			set
			{
				_completedBy = value;
			}
		}

		private string _lastComments;
		/// <summary>
		/// The last comments that associated to this assignment.
		/// </summary>
		[RelationalMappingField("LastComments", "ntext")]
		public string LastComments
		{
			get
			{
				return _lastComments;
			}
			set
			{
				_lastComments = value;
			}
		}

		#endregion

		#endregion

		#region Class members
		private static string GetTaskTitleForAssignmentType(AssignmentType assignmentType)
		{
			return GetEnumDescription(assignmentType);
		}

		/// <summary>
		/// The item must be a declared member of its enum, because its ToString name is used to
		/// look up the matching public field.
		/// </summary>
		private static string GetEnumDescription(Enum item)
		{
			FieldInfo fi = item.GetType().GetField(item.ToString());
			DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

			// The first DescriptionAttribute found is used, and inherited attributes are not
			// searched. With none, the member name is returned.
			return (attributes.Length > 0) ? attributes[0].Description : item.ToString();
		}
		#endregion

		#region Overrides of AbstractRelationalMappingObject

		/// <summary>
		/// Always returns an empty array, so validation reports no reason against an assignment.
		/// </summary>
		protected override InvalidReason[] RunValidation()
		{
			return new InvalidReason[0];
		}

		#endregion
	}
}
