/*
 * Holds one change request as a serializable object that the LogicBase relational mapper stores in
 * the CmChangeTicket table. Each attributed property is bound to a column, and the assignment,
 * vote and related-process arrays are linked back by CmChangeTicketId. Most properties only read
 * and write a backing field. ProcessId, ChangeType and RiskScore also call the inherited
 * MarkDirty, and the AssignedCab setter copies the board's name into AssignedCabName.
 * ApplyTemplate fills the risk, cost and three plan sections from a ChangePlanTemplate and marks
 * each plan Provided, while RunValidation reports nothing invalid for any state.
 */
using System;
using LogicBase.Core.Messaging.Implementations;
using LogicBase.Core.Resources.Implementations;
using LogicBase.Core.StateMachines;
using LogicBase.Core.StateMachines.Implementations;
using LogicBase.Core.SystemEvents;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Im.Core;
using LogicBase.Core.Ensemble.WorkflowTasks;
using LogicBase.Core.Ensemble;
using LogicBase.Core.Ensemble.Context;
using Alvovio.SymQ;

namespace Alvovio.ServiceDesk.Cm.Core.DataTypes
{
	/// <summary>
	/// Marked serializable so an instance can be carried whole by .NET serialization, which writes
	/// the private fields below, including their initial defaults; the table attribute names where
	/// the mapper stores the ticket.
	/// </summary>
	[Serializable()]
	[RelationalMappingTable("CmChangeTicket")]
	public class ChangeTicket : AbstractRelationalMappingObject
	{

		/// <summary>
		/// Fields with no initializer start as null for strings, false for bools and
		/// default(DateTime) for dates. DateTime is a value type, so a date that was never set
		/// reads back as DateTime.MinValue, 0001-01-01 00:00:00, rather than null.
		/// </summary>
		private string _requestedBy;
		private string _requestTitle;
		private string _requestDescription;
		private System.DateTime _requiredCompletionDate;
		private string _businessJustification;
		private string _impact;
		private string _urgency;
		private string _priority;
		/// <summary>
		/// No initializer, so a new ticket holds whichever ChangeRequestChannel member has the
		/// value 0 until a channel is assigned.
		/// </summary>
		private ChangeRequestChannel _requestChannel;
		private string _processId;
		private string _sessionId;
		private string _reportProcessId;
		private string _documentCategoryId;
		private string _scheduleEntryId;
		/// <summary>
		/// A new ticket is Normal from this initializer; the MarkDirty call happens only when the
		/// ChangeType setter is used, not here.
		/// </summary>
		private SimpleChangeType _changeType = SimpleChangeType.Normal;
		private string _templateName;
		private string _riskScore;
		private string _riskAssessment;
		private string _costOfImplementing;
		private string _costOfNotImplementing;
		private string _initialRoutingGroupName;
		private string _implementer;
		private string _manager;
		/// <summary>
		/// The board and its name are stored separately: _assignedCab goes through the
		/// AssignedCabId relationship, _assignedCabName through its own column. The AssignedCab
		/// setter is the one member that writes both.
		/// </summary>
		private ChangeApprovalBoard _assignedCab;
		private string _assignedCabName;
		private System.DateTime _plannedStartDateTime;
		private System.DateTime _plannedCompletionDateTime;
		private System.DateTime _actualStartDateTime;
		private System.DateTime _actualCompletionDateTime;
		private string _ticketStatus;
		/// <summary>
		/// A new ticket starts with CAB approval Pending and close code NotClosed, and keeps those
		/// values until they are set through their properties.
		/// </summary>
		private CabApprovalSubStatus _cabApprovalStatus = CabApprovalSubStatus.Pending;
		private ChangeCloseCode _closeCode = ChangeCloseCode.NotClosed;
		private string _denialReason;
		private string _implementationPlanDevelopedBy;
		/// <summary>
		/// Plan detail texts start as empty strings rather than null, unlike the other string
		/// fields. ApplyTemplate overwrites them with the template's text, which brings back null
		/// if the template holds null.
		/// </summary>
		private string _implementationPlanDetails = string.Empty;
		private string _implementationPlanAssignedTo;
		private System.DateTime _implementationPlanAssignedOn;
		private System.DateTime _implementationPlanCompletedOn;
		/// <summary>
		/// Each plan status starts as NotProvided; MapDataFromTemplate is the code in this class
		/// that moves all three to Provided.
		/// </summary>
		private PlanElementStatus _implementationPlanStatus = PlanElementStatus.NotProvided;
		/// <summary>
		/// Every assignee-type field starts as User and reads back User unless a setter changes it.
		/// </summary>
		private PermissionType _implementationPlanAssigneeType = PermissionType.User;
		private string _testingPlanDevelopedBy;
		private string _testingPlanDetails = string.Empty;
		private string _testingPlanAssignedTo;
		private System.DateTime _testingPlanAssignedOn;
		private System.DateTime _testingPlanCompletedOn;
		private PlanElementStatus _testingPlanStatus = PlanElementStatus.NotProvided;
		private PermissionType _testingPlanAssigneeType = PermissionType.User;
		private string _backoutPlanDevelopedBy;
		private string _backoutPlanDetails = string.Empty;
		private string _backoutPlanAssignedTo;
		private System.DateTime _backoutPlanAssignedOn;
		private System.DateTime _backoutPlanCompletedOn;
		private PlanElementStatus _backoutPlanStatus = PlanElementStatus.NotProvided;
		private PermissionType _backoutPlanAssigneeType = PermissionType.User;
		private string _locationName;
		private string _locationId;
		/// <summary>
		/// Child arrays start as zero-length arrays so a fresh ticket can be looped over without a
		/// null check. The setters accept null, after which that guarantee no longer holds.
		/// </summary>
		private CmAssignment[] _CmAssignments = new CmAssignment[0];
		private CabVote[] _votes = new CabVote[0];
		private CmRelatedProcess[] _relatedProcesses = new CmRelatedProcess[0];
		private CmRelatedAsset[] _relatedAssets = new CmRelatedAsset[0];
		/// <summary>
		/// Task ids are plain strings, null until set through their properties.
		/// </summary>
		private string _planningTaskId;
		private string _votingTaskId;
		private string _waitingTaskId;
		private string _implementationTaskId;
		private string _implementerComments;
		private string _testTaskId;
		private PermissionType _implementationAssigneeType = PermissionType.User;
		private PermissionType _testAssigneeType = PermissionType.User;
		private PermissionType _backoutAssigneeType = PermissionType.User;
		/// <summary>
		/// These three flags and ReturnToImplementation start false and are written only through
		/// their public setters; nothing in this class reads them.
		/// </summary>
		private bool _changeWasTested = false;
		private string _testAssignedTo;
		private bool _assignBackout = false;
		private string _backoutTaskId;
		private bool _changeWasBackedOut = false;
		private string _backoutAssignee;
		private bool _returnToImplementation = false;
		private string _reviewTaskId;
		private string _currentTaskId;
		#region Request

		[RelationalMappingField("RequestedBy")]
		public string RequestedBy
		{
			get
			{
				return _requestedBy;
			}
			set
			{
				_requestedBy = value;
			}
		}
		/// <summary>
		/// RequestTitle and DenialReason map to nvarchar(1024) columns, so text longer than 1024
		/// characters does not fit the column. The long free-text fields use nTEXT instead.
		/// </summary>
		[RelationalMappingField("RequestTitle", "nvarchar(1024)")]
		public string RequestTitle
		{
			get
			{
				return _requestTitle;
			}
			set
			{
				_requestTitle = value;
			}
		}

		[RelationalMappingField("RequestDescription", "nTEXT")]
		public string RequestDescription
		{
			get
			{
				return _requestDescription;
			}
			set
			{
				_requestDescription = value;
			}
		}
		[RelationalMappingField("RequiredCompletionDate")]
		public System.DateTime RequiredCompletionDate
		{
			get
			{
				return _requiredCompletionDate;
			}
			set
			{
				_requiredCompletionDate = value;
			}
		}

		[RelationalMappingField("BusinessJustification", "nTEXT")]
		public string BusinessJustification
		{
			get
			{
				return _businessJustification;
			}
			set
			{
				_businessJustification = value;
			}
		}

		[RelationalMappingField("Impact")]
		public string Impact
		{
			get
			{
				return _impact;
			}
			set
			{
				_impact = value;
			}
		}

		[RelationalMappingField("Urgency")]
		public string Urgency
		{
			get
			{
				return _urgency;
			}
			set
			{
				_urgency = value;
			}
		}

		[RelationalMappingField("Priority")]
		public string Priority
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
		[RelationalMappingField("RequestChannel")]
		public ChangeRequestChannel RequestChannel
		{
			get
			{
				return _requestChannel;
			}
			set
			{
				_requestChannel = value;
			}
		}

		#endregion

		#region Process data
		/// <summary>
		/// Unlike most setters here, this one also calls the inherited MarkDirty after storing the
		/// id, as do the ChangeType and RiskScore setters.
		/// </summary>
		[RelationalMappingField("ProcessId")]
		public string ProcessId
		{
			get
			{
				return _processId;
			}
			set
			{
				_processId = value;
				MarkDirty();
			}
		}


		/// <summary>
		/// Besides its column, SessionId declares an index named SessionIDIndex on the
		/// CmChangeTicket table.
		/// </summary>
		[RelationalMappingFieldIndex("SessionIDIndex", false)]
		[RelationalMappingField("SessionId")]
		public string SessionId
		{
			get
			{
				return _sessionId;
			}
			set
			{
				_sessionId = value;
			}
		}


		[RelationalMappingField("ReportProcessId")]
		public string ReportProcessId
		{
			get
			{
				return _reportProcessId;
			}
			set
			{
				_reportProcessId = value;
			}
		}
		[RelationalMappingField("DocumentCategoryId")]
		public string DocumentCategoryId
		{
			get
			{
				return _documentCategoryId;
			}
			set
			{
				_documentCategoryId = value;
			}
		}
		[RelationalMappingField("ScheduleEntryId")]
		public string ScheduleEntryId
		{
			get
			{
				return _scheduleEntryId;
			}
			set
			{
				_scheduleEntryId = value;
			}
		}

		/// <summary>
		/// Also calls MarkDirty; a ticket that is never given a type keeps Normal from the field
		/// initializer.
		/// </summary>
		[RelationalMappingField("ChangeType")]
		public SimpleChangeType ChangeType
		{
			get
			{
				return _changeType;
			}
			set
			{
				_changeType = value;
				MarkDirty();
			}
		}
		#endregion

		#region Planning

		[RelationalMappingField("TemplateName")]
		public string TemplateName
		{
			get
			{
				return _templateName;
			}
			set
			{
				_templateName = value;
			}
		}

		/// <summary>
		/// Kept as a string column, not a number, so any ordering on it is textual: "10" sorts
		/// before "9". Its setter calls MarkDirty, which MapDataFromTemplate also reaches.
		/// </summary>
		[RelationalMappingField("RiskScore")]
		public string RiskScore
		{
			get
			{
				return _riskScore;
			}
			set
			{
				_riskScore = value;
				MarkDirty();
			}
		}

		[RelationalMappingField("RiskAssessment", "nTEXT")]
		public string RiskAssessment
		{
			get
			{
				return _riskAssessment;
			}
			set
			{
				_riskAssessment = value;
			}
		}

		[RelationalMappingField("CostOfImplementing")]
		public string CostOfImplementing
		{
			get
			{
				return _costOfImplementing;
			}
			set
			{
				_costOfImplementing = value;
			}
		}

		[RelationalMappingField("CostOfNotImplementing")]
		public string CostOfNotImplementing
		{
			get
			{
				return _costOfNotImplementing;
			}
			set
			{
				_costOfNotImplementing = value;
			}
		}

		[RelationalMappingField("InitialRoutingGroupName")]
		public string InitialRoutingGroupName
		{
			get
			{
				return _initialRoutingGroupName;
			}
			set
			{
				_initialRoutingGroupName = value;
			}
		}

		[RelationalMappingField("Implementer")]
		public string Implementer
		{
			get
			{
				return _implementer;
			}
			set
			{
				_implementer = value;
			}
		}

		[RelationalMappingField("Manager")]
		public string Manager
		{
			get
			{
				return _manager;
			}
			set
			{
				_manager = value;
			}
		}
		/// <summary>
		/// Planned and actual start and completion times are independent DateTime columns. Nothing
		/// in this class checks that a completion falls after its start, and an unset one reads
		/// back as DateTime.MinValue.
		/// </summary>
		[RelationalMappingField("PlannedStartDateTime")]
		public System.DateTime PlannedStartDateTime
		{
			get
			{
				return _plannedStartDateTime;
			}
			set
			{
				_plannedStartDateTime = value;
			}
		}
		[RelationalMappingField("PlannedCompletionDateTime")]
		public System.DateTime PlannedCompletionDateTime
		{
			get
			{
				return _plannedCompletionDateTime;
			}
			set
			{
				_plannedCompletionDateTime = value;
			}
		}
		[RelationalMappingField("ActualStartDateTime")]
		public System.DateTime ActualStartDateTime
		{
			get
			{
				return _actualStartDateTime;
			}
			set
			{
				_actualStartDateTime = value;
			}
		}
		[RelationalMappingField("ActualCompletionDateTime")]
		public System.DateTime ActualCompletionDateTime
		{
			get
			{
				return _actualCompletionDateTime;
			}
			set
			{
				_actualCompletionDateTime = value;
			}
		}

		/// <summary>
		/// Persisted through the AssignedCabId key column with the Explicit update policy rather
		/// than as a plain field. The setter also refreshes AssignedCabName and writes an empty
		/// string when the board is null, so assigning null clears the name too.
		/// </summary>
		[RelationalMappingOwnedKeyRelationship("AssignedCabId", false, RelationshipUpdatePolicy.Explicit)]
		public ChangeApprovalBoard AssignedCab
		{
			get
			{
				return _assignedCab;
			}
			set
			{
				_assignedCab = value;
				_assignedCabName = (value == null) ? string.Empty : value.CabName;
			}
		}

		/// <summary>
		/// This setter does not touch AssignedCab. Writing a name here directly can leave it
		/// differing from AssignedCab.CabName until AssignedCab is assigned again.
		/// </summary>
		[RelationalMappingField("AssignedCabName")]
		public string AssignedCabName
		{
			get
			{
				return _assignedCabName;
			}
			set
			{
				_assignedCabName = value;
			}
		}

		/// <summary>
		/// Ticket status is a free string, while CAB approval and close code below are enums, so
		/// this class enforces no set of allowed status values.
		/// </summary>
		[RelationalMappingField("TicketStatus")]
		public string TicketStatus
		{
			get
			{
				return _ticketStatus;
			}
			set
			{
				_ticketStatus = value;
			}
		}

		[RelationalMappingField("CabApprovalStatus")]
		public CabApprovalSubStatus CabApprovalStatus
		{
			get
			{
				return _cabApprovalStatus;
			}
			set
			{
				_cabApprovalStatus = value;
			}
		}


		[RelationalMappingField("CloseCode")]
		public ChangeCloseCode CloseCode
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

		#endregion

		#region Implementation Plan

		[RelationalMappingField("DenialReason", "nvarchar(1024)")]
		public string DenialReason
		{
			get
			{
				return _denialReason;
			}
			set
			{
				_denialReason = value;
			}
		}
		[RelationalMappingField("ImplementationPlanDevelopedBy")]
		public string ImplementationPlanDevelopedBy
		{
			get
			{
				return _implementationPlanDevelopedBy;
			}
			set
			{
				_implementationPlanDevelopedBy = value;
			}
		}
		[RelationalMappingField("ImplementationPlanDetails", "nTEXT")]
		public string ImplementationPlanDetails
		{
			get
			{
				return _implementationPlanDetails;
			}
			set
			{
				_implementationPlanDetails = value;
			}
		}
		[RelationalMappingField("ImplementationPlanAssignedTo")]
		public string ImplementationPlanAssignedTo
		{
			get
			{
				return _implementationPlanAssignedTo;
			}
			set
			{
				_implementationPlanAssignedTo = value;
			}
		}
		[RelationalMappingField("ImplementationPlanAssignedOn")]
		public System.DateTime ImplementationPlanAssignedOn
		{
			get
			{
				return _implementationPlanAssignedOn;
			}
			set
			{
				_implementationPlanAssignedOn = value;
			}
		}
		[RelationalMappingField("ImplementationPlanCompletedOn")]
		public System.DateTime ImplementationPlanCompletedOn
		{
			get
			{
				return _implementationPlanCompletedOn;
			}
			set
			{
				_implementationPlanCompletedOn = value;
			}
		}
		/// <summary>
		/// MapDataFromTemplate sets this to Provided along with the testing and backout plan
		/// statuses.
		/// </summary>
		[RelationalMappingField("ImplementationPlanStatus")]
		public PlanElementStatus ImplementationPlanStatus
		{
			get
			{
				return _implementationPlanStatus;
			}
			set
			{
				_implementationPlanStatus = value;
			}
		}
		[RelationalMappingField("ImplementationPlanAssigneeType")]
		public PermissionType ImplementationPlanAssigneeType
		{
			get
			{
				return _implementationPlanAssigneeType;
			}
			set
			{
				_implementationPlanAssigneeType = value;
			}
		}
		#endregion

		#region Testing Plan
		[RelationalMappingField("TestingPlanDevelopedBy")]
		public string TestingPlanDevelopedBy
		{
			get
			{
				return _testingPlanDevelopedBy;
			}
			set
			{
				_testingPlanDevelopedBy = value;
			}
		}
		[RelationalMappingField("TestingPlanDetails", "nTEXT")]
		public string TestingPlanDetails
		{
			get
			{
				return _testingPlanDetails;
			}
			set
			{
				_testingPlanDetails = value;
			}
		}
		[RelationalMappingField("TestingPlanAssignedTo")]
		public string TestingPlanAssignedTo
		{
			get
			{
				return _testingPlanAssignedTo;
			}
			set
			{
				_testingPlanAssignedTo = value;
			}
		}
		[RelationalMappingField("TestingPlanAssignedOn")]
		public System.DateTime TestingPlanAssignedOn
		{
			get
			{
				return _testingPlanAssignedOn;
			}
			set
			{
				_testingPlanAssignedOn = value;
			}
		}
		[RelationalMappingField("TestingPlanCompletedOn")]
		public System.DateTime TestingPlanCompletedOn
		{
			get
			{
				return _testingPlanCompletedOn;
			}
			set
			{
				_testingPlanCompletedOn = value;
			}
		}
		[RelationalMappingField("TestingPlanStatus")]
		public PlanElementStatus TestingPlanStatus
		{
			get
			{
				return _testingPlanStatus;
			}
			set
			{
				_testingPlanStatus = value;
			}
		}
		[RelationalMappingField("TestingPlanAssigneeType")]
		public PermissionType TestingPlanAssigneeType
		{
			get
			{
				return _testingPlanAssigneeType;
			}
			set
			{
				_testingPlanAssigneeType = value;
			}
		}
		#endregion

		#region Backout Plan

		[RelationalMappingField("BackoutPlanDevelopedBy")]
		public string BackoutPlanDevelopedBy
		{
			get
			{
				return _backoutPlanDevelopedBy;
			}
			set
			{
				_backoutPlanDevelopedBy = value;
			}
		}
		[RelationalMappingField("BackoutPlanDetails", "nTEXT")]
		public string BackoutPlanDetails
		{
			get
			{
				return _backoutPlanDetails;
			}
			set
			{
				_backoutPlanDetails = value;
			}
		}
		[RelationalMappingField("BackoutPlanAssignedTo")]
		public string BackoutPlanAssignedTo
		{
			get
			{
				return _backoutPlanAssignedTo;
			}
			set
			{
				_backoutPlanAssignedTo = value;
			}
		}
		[RelationalMappingField("BackoutPlanAssignedOn")]
		public System.DateTime BackoutPlanAssignedOn
		{
			get
			{
				return _backoutPlanAssignedOn;
			}
			set
			{
				_backoutPlanAssignedOn = value;
			}
		}
		[RelationalMappingField("BackoutPlanCompletedOn")]
		public System.DateTime BackoutPlanCompletedOn
		{
			get
			{
				return _backoutPlanCompletedOn;
			}
			set
			{
				_backoutPlanCompletedOn = value;
			}
		}
		[RelationalMappingField("BackoutPlanStatus")]
		public PlanElementStatus BackoutPlanStatus
		{
			get
			{
				return _backoutPlanStatus;
			}
			set
			{
				_backoutPlanStatus = value;
			}
		}
		[RelationalMappingField("BackoutPlanAssigneeType")]
		public PermissionType BackoutPlanAssigneeType
		{
			get
			{
				return _backoutPlanAssigneeType;
			}
			set
			{
				_backoutPlanAssigneeType = value;
			}
		}

		#endregion

		/// <summary>
		/// The child collections are keyed back to the ticket by CmChangeTicketId: saving the ticket
		/// writes each child it carries with CmChangeTicketId set to the ticket's id.
		/// </summary>
		[RelationalMappingNonOwnedKeyRelationship("CmChangeTicketId", true, RelationshipUpdatePolicy.None)]
		public CmAssignment[] CmAssignments
		{
			get
			{
				return _CmAssignments;
			}
			set
			{
				_CmAssignments = value;
			}
		}

		/// <summary>
		/// Votes and RelatedProcesses use the same CmChangeTicketId key and
		/// RelationshipUpdatePolicy.None as CmAssignments above.
		/// </summary>
		[RelationalMappingNonOwnedKeyRelationship("CmChangeTicketId", true, RelationshipUpdatePolicy.None)]
		public CabVote[] Votes
		{
			get
			{
				return _votes;
			}
			set
			{
				_votes = value;
			}
		}

		[RelationalMappingNonOwnedKeyRelationship("CmChangeTicketId", true, RelationshipUpdatePolicy.None)]
		public CmRelatedProcess[] RelatedProcesses
		{
			get
			{
				return _relatedProcesses;
			}
			set
			{
				_relatedProcesses = value;
			}
		}

		/// <summary>
		/// Unlike the three arrays above, RelatedAssets carries no relational mapping attribute, so
		/// no key column or update policy is declared for it here.
		/// </summary>
		public CmRelatedAsset[] RelatedAssets
		{
			get
			{
				return _relatedAssets;
			}
			set
			{
				_relatedAssets = value;
			}
		}

		[RelationalMappingField("LocationName")]
		public string LocationName
		{
			get
			{
				return _locationName;
			}
			set
			{
				_locationName = value;
			}
		}

		[RelationalMappingField("LocationId")]
		public string LocationId
		{
			get
			{
				return _locationId;
			}
			set
			{
				_locationId = value;
			}
		}
		/// <summary>
		/// Implementation-stage fields: the task id, the implementer's comments and the assignee
		/// type, which defaults to User.
		/// </summary>
		[RelationalMappingField("ImplementationTaskId")]
		public string ImplementationTaskId
		{
			get
			{
				return _implementationTaskId;
			}
			set
			{
				_implementationTaskId = value;
			}
		}

		[RelationalMappingField("ImplementerComments")]
		public string ImplementerComments
		{
			get
			{
				return _implementerComments;
			}
			set
			{
				_implementerComments = value;
			}
		}

		[RelationalMappingField("ImplementationAssigneeType")]
		public PermissionType ImplementationAssigneeType
		{
			get
			{
				return _implementationAssigneeType;
			}
			set
			{
				_implementationAssigneeType = value;
			}
		}

		[RelationalMappingField("TestTaskId")]
		public string TestTaskId
		{
			get
			{
				return _testTaskId;
			}
			set
			{
				_testTaskId = value;
			}
		}
		[RelationalMappingField("TestAssignedTo")]
		public string TestAssignedTo
		{
			get
			{
				return _testAssignedTo;
			}
			set
			{
				_testAssignedTo = value;
			}
		}

		[RelationalMappingField("TestAssigneeType")]
		public PermissionType TestAssigneeType
		{
			get
			{
				return _testAssigneeType;
			}
			set
			{
				_testAssigneeType = value;
			}
		}
		/// <summary>
		/// Stored as a bool column that starts false; like the other workflow flags, it changes
		/// only when a caller sets it.
		/// </summary>
		[RelationalMappingField("ChangeWasTested")]
		public bool ChangeWasTested
		{
			get
			{
				return _changeWasTested;
			}
			set
			{
				_changeWasTested = value;
			}
		}

		[RelationalMappingField("AssignBackout")]
		public bool AssignBackout
		{
			get
			{
				return _assignBackout;
			}
			set
			{
				_assignBackout = value;
			}
		}
		[RelationalMappingField("BackoutTaskId")]
		public string BackoutTaskId
		{
			get
			{
				return _backoutTaskId;
			}
			set
			{
				_backoutTaskId = value;
			}
		}
		[RelationalMappingField("ChangeWasBackedOut")]
		public bool ChangeWasBackedOut
		{
			get
			{
				return _changeWasBackedOut;
			}
			set
			{
				_changeWasBackedOut = value;
			}
		}
		[RelationalMappingField("BackoutAssignee")]
		public string BackoutAssignee
		{
			get
			{
				return _backoutAssignee;
			}
			set
			{
				_backoutAssignee = value;
			}
		}

		[RelationalMappingField("BackoutAssigneeType")]
		public PermissionType BackoutAssigneeType
		{
			get
			{
				return _backoutAssigneeType;
			}
			set
			{
				_backoutAssigneeType = value;
			}
		}

		[RelationalMappingField("ReturnToImplementation")]
		public bool ReturnToImplementation
		{
			get
			{
				return _returnToImplementation;
			}
			set
			{
				_returnToImplementation = value;
			}
		}
		/// <summary>
		/// Per-stage task ids for planning, voting, waiting and review are separate columns, like
		/// the implementation, test and backout ids. CurrentTaskId is stored on its own and is not
		/// computed from any of them.
		/// </summary>
		[RelationalMappingField("PlanningTaskId")]
		public string PlanningTaskId
		{
			get
			{
				return _planningTaskId;
			}
			set
			{
				_planningTaskId = value;
			}
		}
		[RelationalMappingField("VotingTaskId")]
		public string VotingTaskId
		{
			get
			{
				return _votingTaskId;
			}
			set
			{
				_votingTaskId = value;
			}
		}
		[RelationalMappingField("WaitingTaskId")]
		public string WaitingTaskId
		{
			get
			{
				return _waitingTaskId;
			}
			set
			{
				_waitingTaskId = value;
			}
		}
		[RelationalMappingField("ReviewTaskId")]
		public string ReviewTaskId
		{
			get
			{
				return _reviewTaskId;
			}
			set
			{
				_reviewTaskId = value;
			}
		}

		/// <summary>
		/// The column is named CurrentTask, not CurrentTaskId, so SQL written against
		/// CmChangeTicket must use the column name.
		/// </summary>
		[RelationalMappingField("CurrentTask")]
		public string CurrentTaskId
		{
			get
			{
				return _currentTaskId;
			}
			set
			{
				_currentTaskId = value;
			}
		}

		/// <summary>
		/// Returns a zero-length array, so validation reports no invalid reasons whatever values
		/// the fields hold, including null titles or unset dates.
		/// </summary>
		protected override InvalidReason[] RunValidation()
		{
			return new InvalidReason[0];
		}


		/// <summary>
		/// Records the template's name first, then copies its contents through MapDataFromTemplate.
		/// The template must not be null, since reading template.TemplateName would throw a
		/// NullReferenceException before anything is copied.
		/// </summary>
		public void ApplyTemplate(ChangePlanTemplate template)
		{
			TemplateName = template.TemplateName;
			MapDataFromTemplate(template);
		}

		/// <summary>
		/// Copies through the public setters, so RiskScore's MarkDirty call runs here. Each plan's
		/// DevelopedBy, AssignedTo, AssignedOn and AssigneeType are left as they were. Existing
		/// risk, cost and plan text are overwritten even when the template's value is null or
		/// empty.
		/// </summary>
		private void MapDataFromTemplate(ChangePlanTemplate template)
		{
			RiskScore = template.RiskScore;
			RiskAssessment = template.RiskAssessment;
			CostOfImplementing = template.CostOfImplementing;
			CostOfNotImplementing = template.CostOfNotImplementing;

			// Each plan gets its own DateTime.Now call in local time, so the three completed-on
			// stamps are taken one after another and can differ slightly. TestingPlanCompletedOn
			// is not guaranteed to equal ImplementationPlanCompletedOn.
			ImplementationPlanCompletedOn = DateTime.Now;
			ImplementationPlanDetails = template.ImplementationPlanDetails;
			// Status is set to Provided unconditionally after copying, so a template with empty
			// plan text still leaves that plan reporting Provided.
			ImplementationPlanStatus = PlanElementStatus.Provided;

			TestingPlanCompletedOn = DateTime.Now;
			TestingPlanDetails = template.TestingPlanDetails;
			TestingPlanStatus = PlanElementStatus.Provided;

			BackoutPlanCompletedOn = DateTime.Now;
			BackoutPlanDetails = template.BackoutPlanDetails;
			BackoutPlanStatus = PlanElementStatus.Provided;

		}
	}
}
