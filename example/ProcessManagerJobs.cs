// The Change and Incident Management jobs that call the Process Manager's services: change
// tasks, CAB voting, related processes, time translation, incident subtasks and the priority rule.
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Alvovio.ServiceDesk.Cm.Core.Components;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using Alvovio.ServiceDesk.Im.Core.Components;
using LogicBase.Components.Ensemble;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble;
using LogicBase.Core.Ensemble.ReportingStorageGateway;
using LogicBase.Core.Ensemble.WorkflowTasks;
using IncidentTicket = Alvovio.ServiceDesk.Im.Core.DataTypes.IncidentTicket;
using SubTaskAssignment = Alvovio.ServiceDesk.Im.Core.DataTypes.SubTaskAssignment;

namespace Example
{
	/// <summary>
	/// Every component step is wrapped in Connected so it carries a login, and its inputs are
	/// either variable names looked up in data or literal values, built by the helpers at the
	/// bottom of the class.
	/// </summary>
	public static class ProcessManagerJobs
	{
		public static void Run(IData data)
		{
			// A running incident reports itself and the change it asked for, as its process would.
			Report(new ReportProcess { ReportProcessID = "IM-7", ProcessTitle = "Switch drops packets", ServiceID = "im", ExecutionContextID = "pm-incident-1" });
			// The ParentProcessID matches the ExecutionContextID reported just above, and the
			// ChildProcessID is the SessionId given to the change ticket below, which links the
			// incident to the change.
			Report(new ReportProcessRelationship { ReportProcessRelationshipID = "pm-rel-1", ParentProcessID = "pm-incident-1", ChildProcessID = "pm-change-1", Name = "RFC was created from this incident:" });

			data["pmChange"] = new ChangeTicket { SessionId = "pm-change-1", ProcessId = "CM-100", RequestTitle = "Replace the core switch", AssignedCab = new ChangeApprovalBoard { GroupId = "cab-standard", CabName = "Standard CAB" } };
			// Both assignments carry the change ticket's ProcessId "CM-100" and SessionId
			// "pm-change-1", which ties them to the ticket stored just above.
			data["pmAssignment"] = new CmAssignment("CM-100", "pm-change-1", "Write the implementation plan", TaskPriority.Normal, "anna") { AssignmentType = AssignmentType.ImplementationPlan, TaskTitle = "Implementation plan" };
			data["pmBackout"] = new CmAssignment("CM-100", "pm-change-1", "Write the backout plan", TaskPriority.Normal, "ben") { AssignmentType = AssignmentType.BackoutPlan, TaskTitle = "Backout plan" };
			// The created task's ID goes to pmTaskId, and the next step completes that same
			// assignment object.
			Program.Run(Connected(new CreateCmAssignmentComponent { ChangePlan = Var<ChangeTicket>("pmChange"), Assignment = Var<CmAssignment>("pmAssignment"), TaskIdVariable = "pmTaskId" }), data);
			Program.Run(Connected(new CompleteCmAssignmentComponent { ChangePlan = Var<ChangeTicket>("pmChange"), Assignment = Var<CmAssignment>("pmAssignment") }), data);
			// The backout assignment gets its own task-ID variable and is then removed rather than
			// completed, so the two assignments end in different states.
			Program.Run(Connected(new CreateCmAssignmentComponent { ChangePlan = Var<ChangeTicket>("pmChange"), Assignment = Var<CmAssignment>("pmBackout"), TaskIdVariable = "pmBackoutTaskId" }), data);
			Program.Run(Connected(new RemoveCmAssignmentComponent { ChangePlan = Var<ChangeTicket>("pmChange"), Assignment = Var<CmAssignment>("pmBackout") }), data);

			Program.Run(Connected(new InitiateCabVotingComponent { ChangePlan = Var<ChangeTicket>("pmChange") }), data);
			// Reads the first vote from the ticket object held in data; this depends on the voting
			// step having filled Votes on that same object, and the index throws if the list is
			// empty.
			CabVote vote = ((ChangeTicket)data["pmChange"]).Votes[0];
			vote.VoteStatus = CabVoteStatus.Approve;
			vote.VoteComments = "Approved";
			// The edited vote is stored under its own variable so the save step can resolve it by
			// name.
			data["pmVote"] = vote;
			Program.Run(Connected(new SaveCabVoteComponent { CabVoteToSave = Var<CabVote>("pmVote") }), data);
			// Voting is cancelled only after the vote has been saved.
			Program.Run(Connected(new CancelCabVotingComponent { ChangePlan = Var<ChangeTicket>("pmChange") }), data);

			Program.Run(Connected(new RelateProcessToChangeTicketComponent { ChangeTicket = Var<ChangeTicket>("pmChange"), RelatedProcessTrackingId = Value("pm-incident-1") }), data);
			// Captures the related processes as "number title" strings right after relating,
			// before the remove step below changes the list.
			data["pmRelatedAfterRelate"] = ((ChangeTicket)data["pmChange"]).RelatedProcesses.Select(p => p.TicketNumber + " " + p.TicketTitle).ToArray();
			Program.Run(Connected(new ListDependentIncidentsForChangeComponent { ChangeTicketTrackingId = Value("pm-change-1"), RelatedProcessListVariable = "pmDependentIncidents" }), data);
			Program.Run(Connected(new ListDependentProblemsForChangeComponent { ChangeTicketTrackingId = Value("pm-change-1"), RelatedProcessListVariable = "pmDependentProblems" }), data);
			// Takes the first related process from the same ticket object so the remove step can
			// receive it by variable.
			data["pmRelated"] = ((ChangeTicket)data["pmChange"]).RelatedProcesses[0];
			Program.Run(Connected(new RemoveRelatedProcessComponent { ChangeTicket = Var<ChangeTicket>("pmChange"), RelationshipToRemove = Var<CmRelatedProcess>("pmRelated") }), data);
			// Queries the reporting gateway directly, without a component, to record which
			// relationship names remain for "pm-change-1" after the removal.
			data["pmRelationshipsLeft"] = new ReportingStorageGatewayService().GetProcessRelationships(null, "pm-change-1").Select(r => r.Name).ToArray();

			// TranslateServerTimeToUserTimeComponent turns user time into server time, and the other way round.
			Program.Run(Connected(new TranslateServerTimeToUserTimeComponent { UserId = Value("anna"), UserTime = Value(new DateTime(2024, 7, 1, 9, 0, 0)), ServerTimeVariable = "pmServerTimeOfAnnas9am" }), data);
			// Takes a ServerTime input and writes to a UserTimeVariable, the reverse direction of
			// the step above.
			Program.Run(Connected(new TranslateUserTimetoServerTimeComponent { UserId = Value("ben"), ServerTime = Value(new DateTime(2024, 7, 1, 12, 0, 0)), UserTimeVariable = "pmBensTimeAtServerNoon" }), data);

			// The SessionId and ProcessId match the ExecutionContextID and ReportProcessID
			// reported at the top of Run.
			data["pmIncident"] = new IncidentTicket { SessionId = "pm-incident-1", ProcessId = "IM-7", IncidentName = "Switch drops packets" };
			data["pmSubtask"] = new SubTaskAssignment { TaskTitle = "Check the cabling", Assignee = "chen", AssigneeType = PermissionType.Person, Priority = TaskPriority.Normal };
			// This subtask is assigned to "admin", the same account that Connected logs every step
			// in with.
			data["pmSubtask2"] = new SubTaskAssignment { TaskTitle = "Call the vendor", Assignee = "admin", AssigneeType = PermissionType.Person, Priority = TaskPriority.Normal };
			Program.Run(Connected(new CreateSubTaskAssignmentComponent { IncidentTicket = Var<IncidentTicket>("pmIncident"), Assignment = Var<SubTaskAssignment>("pmSubtask") }), data);
			Program.Run(Connected(new CompleteSubTaskAssignmentComponent { IncidentTicket = Var<IncidentTicket>("pmIncident"), Assignment = Var<SubTaskAssignment>("pmSubtask") }), data);
			Program.Run(Connected(new CreateSubTaskAssignmentComponent { IncidentTicket = Var<IncidentTicket>("pmIncident"), Assignment = Var<SubTaskAssignment>("pmSubtask2"), TaskSequencePrefix = 2 }), data);
			Program.Run(Connected(new RemoveSubTaskAssignmentComponent { IncidentTicket = Var<IncidentTicket>("pmIncident"), Assignment = Var<SubTaskAssignment>("pmSubtask2") }), data);
			// Queries the same mapping twice with different impact and urgency, keeping each
			// result in its own variable.
			Program.Run(Connected(new GetPriorityByImpactAndUrgencyComponent { MappingId = Value("ImpactUrgencyToPriority"), Impact = Value("High"), Urgency = Value("Medium"), PriorityVariable = "pmPriority" }), data);
			Program.Run(Connected(new GetPriorityByImpactAndUrgencyComponent { MappingId = Value("ImpactUrgencyToPriority"), Impact = Value("Low"), Urgency = Value("Low"), PriorityVariable = "pmPriorityLowLow" }), data);

			// Builds one line per server task, sorted by WFTaskNumber: number and name, then the
			// assignees' reference names joined by "+", then "completed by" and the user, or
			// "open", with ", removed" appended when the task is flagged as removed.
			data["pmTasks"] = ProcessManagerServer.Tasks.Values.OrderBy(t => t.Task.WFTaskNumber)
				.Select(t => string.Format("{0} {1} -> {2}: {3}", t.Task.WFTaskNumber, t.Task.Name, string.Join("+", t.Assignments.Select(a => a.ReferenceName)),
					(t.Completed ? "completed by " + t.CompletedBy : "open") + (t.Removed ? ", removed" : ""))).ToArray();
		}

		/// <summary>Configures the step to log in to the Process Manager as its admin.</summary>
		private static T Connected<T>(T step) where T : AbstractSinglePathEnsembleComponent
		{
			// Every step gets the same admin login; the step is returned so the call can wrap an
			// object initializer inline.
			step.LoginEmail = Value("admin@example.com");
			step.LoginPassword = Value("admin");
			return step;
		}

		/// <summary>
		/// The input's type comes from the runtime value, so a DateTime becomes a DateTime-typed
		/// input; a null argument throws at GetType.
		/// </summary>
		private static VariableOrValueDataType Value(object value) { return new VariableOrValueDataType(value.GetType()) { Value = value }; }
		/// <summary>
		/// Only names a variable with the declared type T; the value is looked up when the step
		/// runs.
		/// </summary>
		private static VariableOrValueDataType Var<T>(string name) { return new VariableOrValueDataType(typeof(T)) { VariableName = name }; }

		/// <summary>
		/// Serializes the report as BaseReport under the given XML namespace and sends the bytes to
		/// the reporting gateway as a create-or-update container action.
		/// </summary>
		private static void Report(BaseReport report)
		{
			// ToArray returns all bytes written whatever the stream position, so the buffer needs
			// no rewind before it is read.
			var buffer = new MemoryStream();
			new XmlSerializer(typeof(BaseReport), "http://transparentlogic.com/ensemble").Serialize(buffer, report);
			new ReportingStorageGatewayService().PerformContainerAction(null, new Message
			{
				Attributes = new[] { new ExchangeAttribute { Key = "Action", Value = ContainerAction.CreateUpdate } },
				PayLoad = buffer.ToArray(),
			});
		}
	}
}
