/*
 * These xUnit tests run change-management steps through Host.Run against the shared local.orm
 * exchange and then check either what the step stored, read back through Orm.Exchange, or what it
 * put in the returned data under keys such as "ChangeRequestObject". The Saved* helpers save an
 * object by binding it to a workflow variable that the step's input names. They then hand back the
 * same instance, and the tests read its PrimaryKeyID afterwards, so they rely on the save giving
 * that instance its key. Rows from other tests stay in the shared exchange, so names, sessions and
 * search text are made unique with Orm.Unique.
 */
using System;
using System.Linq;
using Alvovio.ServiceDesk.Cm.Core.Components;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using IncidentTicket = Alvovio.ServiceDesk.Im.Core.DataTypes.IncidentTicket;
using Brareza.ServiceDesk.Data;
using LogicBase.Core.Messaging;
using Xunit;

namespace LogicBaseComponents.Tests
{
	public class ChangeManagementDataTests
	{
		/// <summary>
		/// The step's ChangeRequest input names the variable "t", and Orm.Data binds the ticket
		/// under that same name; the two strings must match or the step gets no ticket.
		/// </summary>
		private static ChangeTicket SavedTicket(ChangeTicket ticket)
		{
			Host.Run(new SaveChangeTicketComponent { ChangeRequest = Orm.Var<ChangeTicket>("t") }, Orm.Data("t", ticket));
			return ticket;
		}

		[Fact]
		public void InitializeTablesAndSetupProcessCheckTheSchema()
		{
			// Record.Exception returns null when the call does not throw, so this only checks that
			// both steps run without error, not what schema they create.
			Assert.Null(Record.Exception(() => Host.Run(new InitializeSimpleChangeSchemaComponent())));
			Assert.Null(Record.Exception(() => Host.Run(new SetupSimpleChangeManagementProcess())));
		}

		[Fact]
		public void SaveChangeTicketStoresItWithItsPlanStatusesReDerived()
		{
			var ticket = SavedTicket(new ChangeTicket { RequestTitle = "Patch", ImplementationPlanDetails = "steps", TestingPlanAssignedTo = "bob" });

			// Reading by key gets the stored row, not the caller's object. The statuses follow the
			// plan fields that were set: details give Provided, only an assignee gives Assigned,
			// and nothing gives NotProvided.
			var stored = (ChangeTicket)Orm.Exchange.GetObject(typeof(ChangeTicket), ticket.PrimaryKeyID);
			Assert.Equal("Patch", stored.RequestTitle);
			Assert.Equal(PlanElementStatus.Provided, stored.ImplementationPlanStatus);
			Assert.Equal(PlanElementStatus.Assigned, stored.TestingPlanStatus);
			Assert.Equal(PlanElementStatus.NotProvided, stored.BackoutPlanStatus);
		}

		[Fact]
		public void GetChangeTicketByIdHandsOutACopyOrNull()
		{
			var ticket = SavedTicket(new ChangeTicket { RequestTitle = "By id" });

			// Orm.Text passes the key as a literal value rather than as a variable name, so no
			// workflow data is needed.
			var data = Host.Run(new GetChangeTicketByIdComponent { ChangeRequestId = Orm.Text(ticket.PrimaryKeyID) });
			var found = (ChangeTicket)data["ChangeRequestObject"];
			Assert.Equal("By id", found.RequestTitle);
			Assert.NotSame(ticket, found);
			// An unknown key gives null under the output key rather than an exception.
			Assert.Null(Host.Run(new GetChangeTicketByIdComponent { ChangeRequestId = Orm.Text("missing") })["ChangeRequestObject"]);
			// The designer asks through the base class for the variables the step declares.
			Assert.Single(((LogicBase.Components.Ensemble.AbstractSinglePathEnsembleComponent)new GetChangeTicketByIdComponent()).GetAddedData());
		}

		[Fact]
		public void GetChangeTicketBySessionIdFindsIt()
		{
			var ticket = SavedTicket(new ChangeTicket { SessionId = Orm.Unique("s") });

			// The session id is given through the WorkflowTrackingId input, so that input is
			// matched against the ticket's SessionId.
			var data = Host.Run(new GetChangeTicketBySessionIdComponent { WorkflowTrackingId = Orm.Text(ticket.SessionId) });
			Assert.Equal(ticket.PrimaryKeyID, ((ChangeTicket)data["ChangeRequestObject"]).PrimaryKeyID);
		}

		[Fact]
		public void SearchChangeTicketsLeavesOutClosedOnesUnlessShowClosedChanges()
		{
			var token = Orm.Unique("search");
			var open = SavedTicket(new ChangeTicket { RequestTitle = "Upgrade " + token });
			// The closed ticket carries the token only in its description and in upper case, so
			// finding it shows that the search covers descriptions and ignores case.
			var closed = SavedTicket(new ChangeTicket { RequestDescription = "old " + token.ToUpperInvariant(), TicketStatus = "Closed" });

			var openOnly = (ChangeTicket[])Host.Run(new SearchChange { SearchText = Orm.Text(token) })["ChangeTicketsFound"];
			var all = (ChangeTicket[])Host.Run(new SearchChange { SearchText = Orm.Text(token), ShowClosedChanges = true })["ChangeTicketsFound"];

			Assert.Equal(new[] { open.PrimaryKeyID }, openOnly.Select(t => t.PrimaryKeyID));
			// Both asserts compare sequences, so they also fix the order: the open ticket comes
			// before the closed one.
			Assert.Equal(new[] { open.PrimaryKeyID, closed.PrimaryKeyID }, all.Select(t => t.PrimaryKeyID));
		}

		[Fact]
		public void SearchForServiceDeskTicketsFindsIncidentsThenProblems()
		{
			var token = Orm.Unique("sd");
			// The incident is saved as an object, while the problem is put as a raw message whose
			// exchange attributes (title, description, process_id) are all the search can match
			// on.
			Orm.Exchange.SaveObject(new IncidentTicket { IncidentName = "Printer " + token, ProcessId = "IM-1", SessionId = "im-session" });
			var problem = new ProblemTicket { ProcessID = "PRB-" + token, Title = "Printers " + token, TrackingID = "prb-session" };
			Orm.Exchange.Put(new Message(Orm.Unique("m"), problem,
				new ExchangeAttribute("title", problem.Title), new ExchangeAttribute("description", "all " + token), new ExchangeAttribute("process_id", problem.ProcessID)));

			var found = (ServiceDeskProcessData[])Host.Run(new SearchServiceDeskProcessesComponent { SearchText = Orm.Text(token) })["TicketsFound"];

			// Incidents come before problems. TicketNumber takes the incident's ProcessId and the
			// problem's ProcessID, and WorkflowTrackingId takes the problem's TrackingID.
			Assert.Equal(new[] { "IM-1", "PRB-" + token }, found.Select(f => f.TicketNumber));
			Assert.Equal(ServiceDeskProcessType.Incident, found[0].ProcessType);
			Assert.Equal(ServiceDeskProcessType.Problem, found[1].ProcessType);
			Assert.Equal("prb-session", found[1].WorkflowTrackingId);
		}

		[Fact]
		public void ApplyTemplateToChangeTicketSavesTheTicketWithTheTemplatesPlans()
		{
			var ticket = SavedTicket(new ChangeTicket());
			var template = new ChangePlanTemplate { TemplateName = Orm.Unique("tpl"), ImplementationPlanDetails = "do it", BackoutPlanDetails = "undo it" };
			var data = Orm.Data("ticket", ticket);
			// One WorkflowData can hold both inputs; each Orm.Var below names one of these two
			// keys.
			data["template"] = template;

			Host.Run(new ApplyTemplateToChangeTicket { ChangeTicket = Orm.Var<ChangeTicket>("ticket"), Template = Orm.Var<ChangePlanTemplate>("template") }, data);

			var stored = (ChangeTicket)Orm.Exchange.GetObject(typeof(ChangeTicket), ticket.PrimaryKeyID);
			Assert.Equal(template.TemplateName, stored.TemplateName);
			Assert.Equal("do it", stored.ImplementationPlanDetails);
			// The template brought backout details, so the stored ticket's BackoutPlanStatus is
			// re-derived as Provided, as in the plain save test.
			Assert.Equal(PlanElementStatus.Provided, stored.BackoutPlanStatus);
		}

		private static ChangePlanTemplate SavedTemplate(string name)
		{
			var template = new ChangePlanTemplate { TemplateName = name };
			Host.Run(new SaveChangePlanTemplateComponent { TemplateToSave = Orm.Var<ChangePlanTemplate>("t") }, Orm.Data("t", template));
			return template;
		}

		[Fact]
		public void SaveChangePlanTemplateStoresANewOneAndRefusesANewOneWithATakenName()
		{
			var name = Orm.Unique("tpl");
			var template = SavedTemplate(name);

			Assert.NotNull(Orm.Exchange.GetObject(typeof(ChangePlanTemplate), template.PrimaryKeyID));
			// Assert.Throws matches the exact type, so the refusal must be a plain Exception and
			// not a subclass, and its message must name the taken name.
			var refused = Assert.Throws<Exception>(() => SavedTemplate(name));
			Assert.Contains(name, refused.Message);
		}

		[Fact]
		public void GetChangePlanTemplateByNameFindsIt()
		{
			var template = SavedTemplate(Orm.Unique("tpl"));

			var data = Host.Run(new GetChangePlanTemplateByNameComponent { TemplateName = Orm.Text(template.TemplateName) });
			Assert.Equal(template.PrimaryKeyID, ((ChangePlanTemplate)data["TemplateObject"]).PrimaryKeyID);
		}

		[Fact]
		public void ListChangePlanTemplatesListsThemByName()
		{
			// b is saved before a, so finding a earlier in the list shows that the order comes
			// from the names rather than from the save order. The "zz-list-" prefix and the GUID
			// keep the names distinct across runs.
			var b = SavedTemplate("zz-list-b-" + Guid.NewGuid());
			var a = SavedTemplate("zz-list-a-" + Guid.NewGuid());

			var names = ((ChangePlanTemplate[])Host.Run(new ListChangePlanTemplatesComponent())["TemplateList"]).Select(t => t.TemplateName).ToList();
			Assert.True(names.IndexOf(a.TemplateName) < names.IndexOf(b.TemplateName));
			Assert.Contains(b.TemplateName, names);
		}

		[Fact]
		public void DeleteChangePlanTemplateRemovesIt()
		{
			var template = SavedTemplate(Orm.Unique("tpl"));

			Host.Run(new DeleteChangePlanTemplateComponent { TemplateId = Orm.Text(template.PrimaryKeyID) });
			Assert.Null(Orm.Exchange.GetObject(typeof(ChangePlanTemplate), template.PrimaryKeyID));
		}

		private static ChangeApprovalBoard SavedCab(bool emergency)
		{
			var cab = new ChangeApprovalBoard { CabName = Orm.Unique("cab"), IsEmergencyCab = emergency };
			Host.Run(new SaveCabComponent { CabToSave = Orm.Var<ChangeApprovalBoard>("cab") }, Orm.Data("cab", cab));
			return cab;
		}

		[Fact]
		public void SaveCabStoresIt()
		{
			var cab = SavedCab(true);
			Assert.True(((ChangeApprovalBoard)Orm.Exchange.GetObject(typeof(ChangeApprovalBoard), cab.PrimaryKeyID)).IsEmergencyCab);
		}

		[Fact]
		public void ListCabsListsAllNormalOrEmergencyBoards()
		{
			var normal = SavedCab(false);
			var emergency = SavedCab(true);
			// The list helper runs ListCabs for one type and returns the keys. Contains and
			// DoesNotContain are used instead of equality because boards from other tests are in
			// the same exchange.
			Func<CabListType, string[]> list = type =>
				((ChangeApprovalBoard[])Host.Run(new ListCabsComponent { CabTypesToList = type })["CabList"]).Select(c => c.PrimaryKeyID).ToArray();

			Assert.Contains(normal.PrimaryKeyID, list(CabListType.All));
			Assert.Contains(emergency.PrimaryKeyID, list(CabListType.All));
			Assert.Contains(normal.PrimaryKeyID, list(CabListType.Normal));
			Assert.DoesNotContain(emergency.PrimaryKeyID, list(CabListType.Normal));
			Assert.Contains(emergency.PrimaryKeyID, list(CabListType.Emergency));
			Assert.DoesNotContain(normal.PrimaryKeyID, list(CabListType.Emergency));
		}

		[Fact]
		public void DeleteCabRemovesIt()
		{
			var cab = SavedCab(false);
			Host.Run(new DeleteCabComponent { CabId = Orm.Text(cab.PrimaryKeyID) });
			Assert.Null(Orm.Exchange.GetObject(typeof(ChangeApprovalBoard), cab.PrimaryKeyID));
		}

		private static CmAssignment SavedAssignment()
		{
			var assignment = new CmAssignment { TaskId = Orm.Unique("task"), Assignee = "ann", AssignmentType = AssignmentType.TestPlan };
			Host.Run(new SaveCmAssignmentComponent { AssignmentToSave = Orm.Var<CmAssignment>("a") }, Orm.Data("a", assignment));
			return assignment;
		}

		[Fact]
		public void SaveCmAssignmentStoresIt()
		{
			var assignment = SavedAssignment();
			Assert.Equal("ann", ((CmAssignment)Orm.Exchange.GetObject(typeof(CmAssignment), assignment.PrimaryKeyID)).Assignee);
		}

		[Fact]
		public void GetCmAssignmentByTaskIdFindsIt()
		{
			var assignment = SavedAssignment();
			var data = Host.Run(new GetCmAssignmentByTaskIdComponent { TaskId = Orm.Text(assignment.TaskId) });
			Assert.Equal(assignment.PrimaryKeyID, ((CmAssignment)data["CmAssignmentObject"]).PrimaryKeyID);
		}

		[Fact]
		public void GetCabVoteByTaskIdFindsAVoteSavedWithItsTicket()
		{
			var taskId = Orm.Unique("vote");
			// The vote is saved only as a child of the ticket, yet the lookup by task id finds it,
			// so a saved ticket's votes can be found on their own.
			SavedTicket(new ChangeTicket { Votes = new[] { new CabVote { TaskId = taskId, CabMemberUserId = "carl" } } });

			var data = Host.Run(new GetCabVoteByTaskIdComponent { TaskId = Orm.Text(taskId) });
			Assert.Equal("carl", ((CabVote)data["CabVoteObject"]).CabMemberUserId);
		}

		[Fact]
		public void ListCmRelatedProcessesListsThoseOfTheTicketWithThatSessionId()
		{
			var ticket = SavedTicket(new ChangeTicket
			{
				SessionId = Orm.Unique("s"),
				RelatedProcesses = new[] { new CmRelatedProcess { TicketNumber = "IM-7" }, new CmRelatedProcess { TicketNumber = "PRB-2" } },
			});

			// The ticket's session id is passed as ChangeTicketTrackingId. The related processes
			// come back in the order they were saved on the ticket.
			var data = Host.Run(new ListCmRelatedProcessesComponent { ChangeTicketTrackingId = Orm.Text(ticket.SessionId) });
			Assert.Equal(new[] { "IM-7", "PRB-2" }, ((CmRelatedProcess[])data["RelatedProcessesList"]).Select(p => p.TicketNumber));
		}
	}
}
