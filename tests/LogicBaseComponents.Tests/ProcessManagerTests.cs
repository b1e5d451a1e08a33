/*
 * Tests the Change and Incident Management steps that call the Process Manager's services. Each
 * runs through Host.Run with credentials added by LoggedIn, and its effect is checked in the task
 * records of ProcessManagerServer.Tasks and in the workflow data or stored tickets. Helper chains
 * build the starting state: Delegated creates a plan task, VotingStarted opens CAB voting, Related
 * reports an incident and relates it to a change ticket, and SubtaskCreated creates an incident
 * subtask. The complete and remove tests then run their step on that same WorkflowData, so it sees
 * the objects the earlier step changed. Report stores report objects through the reporting storage
 * gateway as XML.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using Alvovio.ServiceDesk.Cm.Core.Components;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using Alvovio.ServiceDesk.Im.Core.Components;
using IncidentTicket = Alvovio.ServiceDesk.Im.Core.DataTypes.IncidentTicket;
using SubTaskAssignment = Alvovio.ServiceDesk.Im.Core.DataTypes.SubTaskAssignment;
using LogicBase.Components.Ensemble;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble;
using LogicBase.Core.Ensemble.ReportingStorageGateway;
using LogicBase.Core.Ensemble.WorkflowTasks;
using Xunit;

namespace LogicBaseComponents.Tests
{
	/// <summary>The Change and Incident Management jobs that call the Process Manager's services, and the rules they rest on.</summary>
	public class ProcessManagerTests
	{
		/// <summary>
		/// The literal's type is taken from the runtime type of the value, so a null argument
		/// throws.
		/// </summary>
		private static VariableOrValueDataType Value(object value) { return new VariableOrValueDataType(value.GetType()) { Value = value }; }

		/// <summary>Configures the step to log in as the data file's admin.</summary>
		private static T LoggedIn<T>(T step) where T : AbstractSinglePathEnsembleComponent
		{
			// Credentials are needed unless an EnsembleSessionID is configured, as the login test
			// further down shows.
			step.LoginEmail = Value("admin@example.com");
			step.LoginPassword = Value("admin");
			return step;
		}

		/// <summary>Stores a report object as another process would, boxed as the reporting facade boxes it.</summary>
		private static void Report(BaseReport report)
		{
			var buffer = new MemoryStream();
			// Serializes under the declared base type and namespace, so one helper can store any
			// report kind. The message then asks the gateway for its CreateUpdate container
			// action.
			new XmlSerializer(typeof(BaseReport), "http://transparentlogic.com/ensemble").Serialize(buffer, report);
			new ReportingStorageGatewayService().PerformContainerAction(null, new Message
			{
				Attributes = new[] { new ExchangeAttribute { Key = "Action", Value = ContainerAction.CreateUpdate } },
				PayLoad = buffer.ToArray(),
			});
		}

		private static string NewId() { return Guid.NewGuid().ToString(); }

		/// <summary>
		/// Every ticket gets fresh session and process ids, and the CAB group whose members the
		/// voting test expects.
		/// </summary>
		private static ChangeTicket Ticket() { return new ChangeTicket { SessionId = NewId(), ProcessId = "CM-" + NewId(), AssignedCab = new ChangeApprovalBoard { GroupId = "cab-standard" } }; }

		private static WorkflowData Data(params object[] namesAndValues)
		{
			var data = new WorkflowData();
			// Takes name and value pairs, so names must be strings. An odd count throws on the
			// missing value.
			for (int i = 0; i < namesAndValues.Length; i += 2) data[(string)namesAndValues[i]] = namesAndValues[i + 1];
			return data;
		}

		/// <summary>Runs Delegate Change Management Task for a new plan assignment to anna on the ticket.</summary>
		private static WorkflowData Delegated(ChangeTicket ticket)
		{
			var assignment = new CmAssignment(ticket.ProcessId, ticket.SessionId, "Write the plan", TaskPriority.Normal, "anna") { AssignmentType = AssignmentType.ImplementationPlan, TaskTitle = "Plan" };
			// The step reads the ticket and assignment variables and adds "NewTaskId" to the
			// returned data.
			return Host.Run(LoggedIn(new CreateCmAssignmentComponent { ChangePlan = Orm.Var<ChangeTicket>("ticket"), Assignment = Orm.Var<CmAssignment>("assignment") }), Data("ticket", ticket, "assignment", assignment));
		}

		private static ProcessManagerServer.TaskRecord Task(string taskId) { return ProcessManagerServer.Tasks[taskId]; }

		[Fact]
		public void DelegateChangeManagementTaskAddsATaskAssignedToTheAssignee()
		{
			var ticket = Ticket();
			var data = Delegated(ticket);

			var task = Task((string)data["NewTaskId"]);
			// The first delegated task is numbered as the process id followed by ".1.1".
			Assert.Equal(ticket.ProcessId + ".1.1", task.Task.WFTaskNumber);
			Assert.True(task.Task.CanBeCompleted);
			Assert.Equal("anna", Assert.Single(task.Assignments).ReferenceName);
			// The stored ticket has a single assignment with the new task's id, so the step also
			// saves the ticket.
			Assert.Equal(task.Task.TaskID, Assert.Single(((ChangeTicket)Orm.Exchange.GetObject(typeof(ChangeTicket), ticket.PrimaryKeyID)).CmAssignments).TaskId);
		}

		[Fact]
		public void CompleteChangeManagementTaskCompletesTheTaskAsTheCompleter()
		{
			var data = Delegated(Ticket());
			// Runs on the data Delegated returned, so the step finds the same ticket and
			// assignment. The completer is given as a literal.
			Host.Run(LoggedIn(new CompleteCmAssignmentComponent { ChangePlan = Orm.Var<ChangeTicket>("ticket"), Assignment = Orm.Var<CmAssignment>("assignment"), CompletedBy = Value("ben") }), data);

			var task = Task((string)data["NewTaskId"]);
			Assert.True(task.Completed);
			Assert.Equal("ben", task.CompletedBy);
			// The completed assignment is removed from the ticket held in the workflow data.
			Assert.Empty(((ChangeTicket)data["ticket"]).CmAssignments);
		}

		[Fact]
		public void RemoveChangeManagementTaskRemovesTheTask()
		{
			var data = Delegated(Ticket());
			Host.Run(LoggedIn(new RemoveCmAssignmentComponent { ChangePlan = Orm.Var<ChangeTicket>("ticket"), Assignment = Orm.Var<CmAssignment>("assignment") }), data);

			Assert.True(Task((string)data["NewTaskId"]).Removed);
			Assert.Empty(((ChangeTicket)data["ticket"]).CmAssignments);
		}

		private static ChangeTicket VotingStarted()
		{
			var ticket = Ticket();
			Host.Run(LoggedIn(new InitiateCabVotingComponent { ChangePlan = Orm.Var<ChangeTicket>("ticket") }), Data("ticket", ticket));
			return ticket;
		}

		[Fact]
		public void InitiateCabVotingGivesEachCabMemberACompletableTaskAndAVote()
		{
			var ticket = VotingStarted();

			Assert.Equal(CabApprovalSubStatus.InVoting, ticket.CabApprovalStatus);
			// There is one vote per CAB member, in this order.
			Assert.Equal(new[] { "anna", "ben" }, ticket.Votes.Select(v => v.CabMemberUserId));
			foreach (CabVote vote in ticket.Votes)
			{
				// Each vote's task can be completed and is assigned only to that vote's member.
				Assert.True(Task(vote.TaskId).Task.CanBeCompleted);
				Assert.Equal(vote.CabMemberUserId, Assert.Single(Task(vote.TaskId).Assignments).ReferenceName);
			}
			// The stored ticket has both votes, so the step saved the ticket as well.
			Assert.Equal(2, ((ChangeTicket)Orm.Exchange.GetObject(typeof(ChangeTicket), ticket.PrimaryKeyID)).Votes.Length);
		}

		[Fact]
		public void SaveCabVoteCompletesTheTaskOfACastVote()
		{
			CabVote vote = VotingStarted().Votes[0];
			// The vote is cast on the object taken from the ticket, then saved by itself through
			// the vote variable.
			vote.VoteStatus = CabVoteStatus.Approve;
			vote.VoteComments = "Fine by me";
			Host.Run(LoggedIn(new SaveCabVoteComponent { CabVoteToSave = Orm.Var<CabVote>("vote") }), Data("vote", vote));

			var task = Task(vote.TaskId);
			Assert.True(task.Completed);
			// The task is completed as the vote's member, with the vote's comments.
			Assert.Equal("anna", task.CompletedBy);
			Assert.Equal("Fine by me", task.Comments);
		}

		[Fact]
		public void CancelCabVotingRemovesTheVotingTasks()
		{
			var ticket = VotingStarted();
			// The task ids are collected first, because cancelling empties Votes.
			string[] taskIds = ticket.Votes.Select(v => v.TaskId).ToArray();
			Host.Run(LoggedIn(new CancelCabVotingComponent { ChangePlan = Orm.Var<ChangeTicket>("ticket") }), Data("ticket", ticket));

			Assert.All(taskIds, id => Assert.True(Task(id).Removed));
			Assert.Equal(CabApprovalSubStatus.Pending, ticket.CabApprovalStatus);
			Assert.Empty(ticket.Votes);
		}

		/// <summary>A running incident reports itself, then Relate Process to Change Ticket links it to a new ticket.</summary>
		private static WorkflowData Related(out string incident)
		{
			incident = NewId();
			// Reports a running incident whose ExecutionContextID is the id the relate step is
			// given as the tracking id.
			Report(new ReportProcess { ReportProcessID = "IM-7", ProcessTitle = "Mail down", ServiceID = "im", ExecutionContextID = incident });
			var data = Data("ticket", Ticket());
			Host.Run(LoggedIn(new RelateProcessToChangeTicketComponent { ChangeTicket = Orm.Var<ChangeTicket>("ticket"), RelatedProcessTrackingId = Value(incident) }), data);
			return data;
		}

		[Fact]
		public void RelateProcessToChangeTicketStoresTheRelationshipAndTheProcessOnTheTicket()
		{
			string incident;
			var ticket = (ChangeTicket)Related(out incident)["ticket"];

			// The relationship is found by the incident id, and its parent is the change ticket's
			// session id.
			var relationship = Assert.Single(new ReportingStorageGatewayService().GetProcessRelationships(null, incident));
			Assert.Equal(ticket.SessionId, relationship.ParentProcessID);
			var related = Assert.Single(ticket.RelatedProcesses);
			Assert.Equal("IM-7", related.TicketNumber);
			Assert.Equal("Mail down", related.TicketTitle);
			// The ticket's related entry keeps the relationship id, the entry the remove test
			// passes back to RemoveRelatedProcess.
			Assert.Equal(relationship.ReportProcessRelationshipID, related.ProcessRelationshipId);
		}

		[Fact]
		public void RemoveRelatedProcessDeletesTheRelationshipOfTheTicket()
		{
			string incident;
			var data = Related(out incident);
			// Passes the ticket's own related entry, the one Related stored.
			data["related"] = ((ChangeTicket)data["ticket"]).RelatedProcesses[0];
			Host.Run(LoggedIn(new RemoveRelatedProcessComponent { ChangeTicket = Orm.Var<ChangeTicket>("ticket"), RelationshipToRemove = Orm.Var<CmRelatedProcess>("related") }), data);

			Assert.Empty(new ReportingStorageGatewayService().GetProcessRelationships(null, incident));
			Assert.Empty(((ChangeTicket)data["ticket"]).RelatedProcesses);
		}

		/// <summary>Runs Create Subtask Assignment for a subtask assigned to chen on a new incident.</summary>
		private static WorkflowData SubtaskCreated()
		{
			var incident = new IncidentTicket { SessionId = NewId(), ProcessId = "IM-" + NewId() };
			var subtask = new SubTaskAssignment { TaskTitle = "Check the cabling", Assignee = "chen", AssigneeType = PermissionType.Person, Priority = TaskPriority.Normal };
			var data = Data("incident", incident, "subtask", subtask);
			Host.Run(LoggedIn(new CreateSubTaskAssignmentComponent { IncidentTicket = Orm.Var<IncidentTicket>("incident"), Assignment = Orm.Var<SubTaskAssignment>("subtask") }), data);
			return data;
		}

		[Fact]
		public void CreateSubtaskAssignmentAddsATaskAssignedToTheAssignee()
		{
			var data = SubtaskCreated();
			var subtask = (SubTaskAssignment)data["subtask"];

			var task = Task(subtask.TaskId);
			Assert.Equal("Check the cabling", task.Task.Name);
			Assert.Equal("chen", Assert.Single(task.Assignments).ReferenceName);
			// Assert.Same shows the step adds this very instance to the ticket and sets its
			// TaskId, which the line above reads.
			Assert.Same(subtask, Assert.Single(((IncidentTicket)data["incident"]).SubtaskAssignments));
		}

		[Fact]
		public void CompleteSubtaskAssignmentCompletesTheTaskAsTheAssigneeWhenNoCompleterIsGiven()
		{
			var data = SubtaskCreated();
			// No CompletedBy is configured, so the completer falls back to the assignee.
			Host.Run(LoggedIn(new CompleteSubTaskAssignmentComponent { IncidentTicket = Orm.Var<IncidentTicket>("incident"), Assignment = Orm.Var<SubTaskAssignment>("subtask") }), data);

			var task = Task(((SubTaskAssignment)data["subtask"]).TaskId);
			Assert.True(task.Completed);
			Assert.Equal("chen", task.CompletedBy);
		}

		[Fact]
		public void RemoveSubtaskAssignmentRemovesTheTask()
		{
			var data = SubtaskCreated();
			Host.Run(LoggedIn(new RemoveSubTaskAssignmentComponent { IncidentTicket = Orm.Var<IncidentTicket>("incident"), Assignment = Orm.Var<SubTaskAssignment>("subtask") }), data);

			Assert.True(Task(((SubTaskAssignment)data["subtask"]).TaskId).Removed);
			Assert.Empty(((IncidentTicket)data["incident"]).SubtaskAssignments);
		}

		[Fact]
		public void TranslateUserTimeToServerTimeUsesTheUsersZone()
		{
			// TranslateServerTimeToUserTimeComponent calls GetServerDateTime (user time to server time).
			var data = Host.Run(LoggedIn(new TranslateServerTimeToUserTimeComponent { UserId = Value("anna"), UserTime = Value(new DateTime(2024, 1, 15, 10, 0, 0)), ServerTimeVariable = "server" }));
			// Traced: 10:00 given as the user's time becomes 9:00 server time.
			Assert.Equal(new DateTime(2024, 1, 15, 9, 0, 0), data["server"]);
			Assert.Single(((AbstractSinglePathEnsembleComponent)new TranslateServerTimeToUserTimeComponent()).GetAddedData());
		}

		[Fact]
		public void TranslateServerTimeToUserTimeUsesTheUsersZone()
		{
			var data = Host.Run(LoggedIn(new TranslateUserTimetoServerTimeComponent { UserId = Value("ben"), ServerTime = Value(new DateTime(2024, 7, 15, 12, 0, 0)), UserTimeVariable = "user" }));
			// Traced: 12:00 server time becomes 8:00 for the user.
			Assert.Equal(new DateTime(2024, 7, 15, 8, 0, 0), data["user"]);
			Assert.Single(((AbstractSinglePathEnsembleComponent)new TranslateUserTimetoServerTimeComponent()).GetAddedData());
		}

		[Fact]
		public void GetPriorityByImpactAndUrgencyReadsTheMapping()
		{
			// The impact has a leading space and lower case, and it still matches the mapping row.
			var data = Host.Run(LoggedIn(new GetPriorityByImpactAndUrgencyComponent { MappingId = Value("ImpactUrgencyToPriority"), Impact = Value(" high"), Urgency = Value("Medium"), PriorityVariable = "priority" }));
			Assert.Equal("High", data["priority"]);
		}

		[Fact]
		public void GetPriorityByImpactAndUrgencyGivesNullWithoutAMatchingRow()
		{
			var data = new WorkflowData();
			// A stale value is set first, so the null below shows the step overwrote the variable
			// rather than leaving it alone.
			data["priority"] = "stale";
			Host.Run(LoggedIn(new GetPriorityByImpactAndUrgencyComponent { MappingId = Value("ImpactUrgencyToPriority"), Impact = Value("Low"), Urgency = Value("Low"), PriorityVariable = "priority" }), data);
			Assert.Null(data["priority"]);
		}

		[Fact]
		public void ListDependentIncidentsFindsTheChangeAsTheChildOfARelationship()
		{
			string change = NewId(), incident = NewId();
			// The change is the child of the first relationship and the parent of the second. Only
			// the first must be listed.
			Report(new ReportProcessRelationship { ReportProcessRelationshipID = NewId(), ParentProcessID = incident, ChildProcessID = change, Name = "RFC was created from this incident:" });
			Report(new ReportProcessRelationship { ReportProcessRelationshipID = NewId(), ParentProcessID = change, ChildProcessID = NewId(), Name = "Related Ticket" });

			var data = Host.Run(LoggedIn(new ListDependentIncidentsForChangeComponent { ChangeTicketTrackingId = Value(change) }));
			Assert.Equal(incident, Assert.Single((ReportProcessRelationship[])data["DependentIncidentList"]).ParentProcessID);
		}

		[Fact]
		public void ListDependentProblemsFindsTheChangeAsTheParentOfARelationship()
		{
			string change = NewId(), problem = NewId();
			// The first relationship has the change as parent, with differently spaced and cased
			// text. The second has the same child but another parent, so it must not be listed.
			Report(new ReportProcessRelationship { ReportProcessRelationshipID = NewId(), ParentProcessID = change, ChildProcessID = problem, Name = " will resolve problem: " });
			Report(new ReportProcessRelationship { ReportProcessRelationshipID = NewId(), ParentProcessID = NewId(), ChildProcessID = problem, Name = "Will Resolve Problem:" });

			var data = Host.Run(LoggedIn(new ListDependentProblemsForChangeComponent { ChangeTicketTrackingId = Value(change) }));
			Assert.Equal(problem, Assert.Single((ReportProcessRelationship[])data["DependentProblemList"]).ChildProcessID);
		}

		[Fact]
		public void AWrongPasswordFailsTheLoginAndAConfiguredSessionNeedsNone()
		{
			var step = new TranslateServerTimeToUserTimeComponent { UserId = Value("anna"), UserTime = Value(DateTime.Now), LoginEmail = Value("admin@example.com"), LoginPassword = Value("wrong") };
			// A wrong password makes the login fail with a SoapException.
			Assert.Throws<SoapException>(() => Host.Run(step));

			// With a session id configured, the same step runs despite the wrong password, so no
			// login is attempted.
			step.EnsembleSessionID = Value(NewId());
			Host.Run(step);
		}

		[Fact]
		public void AnUnknownTaskIsAnError()
		{
			// The vote refers to ids made up here, so the server has no task for it.
			var vote = new CabVote("anna", "CM-1", NewId(), NewId()) { VoteStatus = CabVoteStatus.Approve };
			var data = new WorkflowData();
			data["vote"] = vote;
			// The variable reference is built directly; the save is expected to fail with a
			// SoapException.
			Assert.Throws<SoapException>(() => Host.Run(LoggedIn(new SaveCabVoteComponent { CabVoteToSave = new VariableOrValueDataType(typeof(CabVote)) { VariableName = "vote" } }), data));
		}
	}
}
