/*
 * Tests the incident-management steps that save, fetch, search and delete ORM-mapped records
 * through Host.Run, using the shared Orm helper for workflow data and storage. Each Saved helper
 * puts an object into workflow data under a short variable name, runs the save step with a
 * reference to that variable, and returns the same instance. Tests then read the record back
 * through Orm.Exchange by the instance's PrimaryKeyID, so they check what was stored, not the
 * object in memory. Values that a lookup or search keys on come from Orm.Unique, and list results
 * are checked only for the rows the test itself created.
 */
using System;
using System.Linq;
using Alvovio.ServiceDesk.Im.Core;
using Alvovio.ServiceDesk.Im.Core.Components;
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using LogicBase.Core.Messaging.Implementations;
using Xunit;

namespace LogicBaseComponents.Tests
{
	public class IncidentManagementDataTests
	{
		/// <summary>
		/// Returns the instance that was placed in the workflow data. Callers then read its
		/// PrimaryKeyID, so the save step must set the key on that same object.
		/// </summary>
		private static IncidentTicket SavedTicket(IncidentTicket ticket)
		{
			Host.Run(new SaveIncidentTicketComponent { IncidentTicket = Orm.Var<IncidentTicket>("t") }, Orm.Data("t", ticket));
			return ticket;
		}

		[Fact]
		public void SaveIncidentTicketStoresItWithTheSubtaskAssignmentsItCarries()
		{
			var ticket = SavedTicket(new IncidentTicket { IncidentName = "Printer", SubtaskAssignments = new[] { new SubTaskAssignment { TaskId = "st1" } } });

			// Reads the ticket back from storage, so the assertions cover persisted values.
			var stored = (IncidentTicket)Orm.Exchange.GetObject(typeof(IncidentTicket), ticket.PrimaryKeyID);
			Assert.Equal("Printer", stored.IncidentName);
			// Single fails if the subtask assignment was not stored with the ticket, or was stored
			// more than once.
			Assert.Equal("st1", stored.SubtaskAssignments.Single().TaskId);
		}

		[Fact]
		public void GetIncidentByIdFindsIt()
		{
			var ticket = SavedTicket(new IncidentTicket { IncidentName = "By id" });
			// No output variable is configured, so the result lands in "IncidentRequestObject".
			var data = Host.Run(new GetIncidentTicketById { IncidentRequestId = Orm.Text(ticket.PrimaryKeyID) });
			Assert.Equal("By id", ((IncidentTicket)data["IncidentRequestObject"]).IncidentName);
			// The designer asks through the base class for the variables the step declares.
			Assert.Single(((LogicBase.Components.Ensemble.AbstractSinglePathEnsembleComponent)new GetIncidentTicketById()).GetAddedData());
		}

		[Fact]
		public void GetIncidentBySessionIdFindsIt()
		{
			// The session id is unique, so the lookup can match only this ticket.
			var ticket = SavedTicket(new IncidentTicket { SessionId = Orm.Unique("s") });
			var data = Host.Run(new GetIncidentTicketBySessionId { WorkflowTrackingId = Orm.Text(ticket.SessionId) });
			Assert.Equal(ticket.PrimaryKeyID, ((IncidentTicket)data["IncidentRequestObject"]).PrimaryKeyID);
		}

		[Fact]
		public void SearchIncidentsLeavesOutClosedAndResolvedOnesAndKeepsToTheLimit()
		{
			var token = Orm.Unique("search");
			// Five tickets share the token: three open, one closed and one resolved.
			foreach (var status in new[] { "Open", "Open", "Open", "Closed", "Resolved" })
				SavedTicket(new IncidentTicket { IncidentDescription = "disk " + token, TicketStatus = status });

			// The same search runs twice, once capped at 2 results and once without a limit.
			var found = (IncidentTicket[])Host.Run(new SearchIncident { SearchText = Orm.Text(token), Limit = 2 })["IncidentSearchResult"];
			var all = (IncidentTicket[])Host.Run(new SearchIncident { SearchText = Orm.Text(token) })["IncidentSearchResult"];

			Assert.Equal(2, found.Length);
			// Only the three open tickets remain once the closed and resolved ones are left out.
			Assert.Equal(new[] { "Open", "Open", "Open" }, all.Select(t => t.TicketStatus));
		}

		/// <summary>
		/// Maps just the two columns this test sets in the ReportProcessContact table.
		/// </summary>
		[RelationalMappingTable("ReportProcessContact")]
		public class Contact : AbstractRelationalMappingObject
		{
			[RelationalMappingField("SessionID")] public string SessionID { get; set; }
			[RelationalMappingField("ReferenceID")] public string ReferenceID { get; set; }
		}

		/// <summary>
		/// Maps only the session id column of ReportProcessReference.
		/// </summary>
		[RelationalMappingTable("ReportProcessReference")]
		public class Reference : AbstractRelationalMappingObject
		{
			[RelationalMappingField("SessionID")] public string SessionID { get; set; }
		}

		[Fact]
		public void SearchIncidentsAdvancedFindsATicketWhoseContactIsAUser()
		{
			var token = Orm.Unique("advanced");
			var ticket = SavedTicket(new IncidentTicket { SessionId = Orm.Unique("s"), IncidentName = "disk " + token });
			// The contact and reference rows are tied to the ticket only through its session id.
			Orm.Exchange.SaveObject(new Contact { SessionID = ticket.SessionId, ReferenceID = "anna" });
			Orm.Exchange.SaveObject(new Reference { SessionID = ticket.SessionId });

			// Called on the service directly, built from the "local.orm" connection name, rather
			// than through a workflow step. Only the search token and the first flag are set to
			// something other than false, null or "Any".
			var found = new IncidentManagementDataService("local.orm").SearchIncidentsAdvanced(token, true, false, false, false, null, null, null, null, "Any", "Any", "Any", null);
			Assert.Equal(ticket.SessionId, found.Single().SessionId);
		}

		[Fact]
		public void GetAllIncidentGroupingsListsEachGroupingOnce()
		{
			// Two tickets share one unique grouping value.
			var grouping = Orm.Unique("group");
			SavedTicket(new IncidentTicket { IncidentGrouping = grouping });
			SavedTicket(new IncidentTicket { IncidentGrouping = grouping });

			var groupings = (string[])Host.Run(new GetAllIncidentGroupings { ResultObjectVariable = "groupings" })["groupings"];
			// This overload of Assert.Single checks that the value occurs exactly once, so the
			// duplicate grouping is collapsed.
			Assert.Single(groupings, grouping);
			// The step declares one added variable through ISinglePathDataAdded.
			Assert.Single(((LogicBase.Core.ISinglePathDataAdded)new GetAllIncidentGroupings { ResultObjectVariable = "groupings" }).GetAddedData());
		}

		[Fact]
		public void ApplyTemplateToIncidentTicketSavesTheTicketWithTheTemplatesValues()
		{
			var ticket = SavedTicket(new IncidentTicket { IncidentName = "blank" });
			var template = new IncidentTemplate { TemplateName = Orm.Unique("tpl"), IncidentName = "Printer jam", Impact = "High" };
			var data = Orm.Data("ticket", ticket);
			// The template is never saved; it reaches the step only through the workflow data.
			data["template"] = template;

			Host.Run(new ApplyTemplateToIncidentTicketComponent { IncidentTicket = Orm.Var<IncidentTicket>("ticket"), Template = Orm.Var<IncidentTemplate>("template") }, data);

			// Reading the ticket back from storage shows the step saved the ticket after copying
			// the template's name and values onto it.
			var stored = (IncidentTicket)Orm.Exchange.GetObject(typeof(IncidentTicket), ticket.PrimaryKeyID);
			Assert.Equal(template.TemplateName, stored.TemplateName);
			Assert.Equal("Printer jam", stored.IncidentName);
			Assert.Equal("High", stored.Impact);
		}

		[Fact]
		public void GetSubtaskAssignmentByTaskIdFindsOneSavedWithItsTicket()
		{
			// A unique task id, so the lookup after the save can match only this assignment.
			var taskId = Orm.Unique("task");
			SavedTicket(new IncidentTicket { SubtaskAssignments = new[] { new SubTaskAssignment { TaskId = taskId, Assignee = "ann" } } });

			// The found assignment lands in the default variable "SubtaskAssignmentObject".
			var data = Host.Run(new GetSubTaskAssignmentByTaskId { TaskId = Orm.Text(taskId) });
			Assert.Equal("ann", ((SubTaskAssignment)data["SubtaskAssignmentObject"]).Assignee);
		}

		private static SubTaskTemplate SavedSubtaskTemplate(SubTaskTemplate template)
		{
			Host.Run(new SaveSubTaskTemplate { SubTaskTemplate = Orm.Var<SubTaskTemplate>("t") }, Orm.Data("t", template));
			return template;
		}

		[Fact]
		public void SaveSubtaskTemplateReplacesItsStoredAssignmentsWithThoseItCarries()
		{
			// Saved first with two assignments, then saved again from the same instance with only
			// the second one.
			var template = SavedSubtaskTemplate(new SubTaskTemplate { TemplateName = "st", SubTaskAssignments = new[] { new SubTaskAssignment { TaskTitle = "a" }, new SubTaskAssignment { TaskTitle = "b" } } });
			template.SubTaskAssignments = template.SubTaskAssignments.Skip(1).ToArray();
			SavedSubtaskTemplate(template);

			var stored = (SubTaskTemplate)Orm.Exchange.GetObject(typeof(SubTaskTemplate), template.PrimaryKeyID);
			// Only "b" remains, so a save replaces the stored assignments rather than adding to
			// them.
			Assert.Equal(new[] { "b" }, stored.SubTaskAssignments.Select(a => a.TaskTitle));
		}

		[Fact]
		public void SavingANewSubtaskTemplateLeavesAStoredTicketsSubtasksAlone()
		{
			// One open and one closed subtask, each with its own unique id, are saved with the
			// ticket before the template is saved.
			var ticket = SavedTicket(new IncidentTicket { SubtaskAssignments = new[] { new SubTaskAssignment { TaskId = Orm.Unique("open") }, new SubTaskAssignment { TaskId = Orm.Unique("closed"), TaskIsClosed = true } } });
			SavedSubtaskTemplate(new SubTaskTemplate { TemplateName = "new", SubTaskAssignments = new[] { new SubTaskAssignment { TaskTitle = "a" } } });

			// Both assignments must still be found, whether open or closed.
			foreach (var assignment in ticket.SubtaskAssignments)
				Assert.NotNull(Host.Run(new GetSubTaskAssignmentByTaskId { TaskId = Orm.Text(assignment.TaskId) })["SubtaskAssignmentObject"]);
		}

		[Fact]
		public void DeleteSubtaskTemplateRemovesIt()
		{
			var template = SavedSubtaskTemplate(new SubTaskTemplate { TemplateName = "gone" });
			Host.Run(new DeleteSubTaskTemplate { TemplateId = Orm.Text(template.PrimaryKeyID) });
			// GetObject returns null once the record is gone.
			Assert.Null(Orm.Exchange.GetObject(typeof(SubTaskTemplate), template.PrimaryKeyID));
		}

		[Fact]
		public void ListSubtaskTemplatesGivesATypedArray()
		{
			var template = SavedSubtaskTemplate(new SubTaskTemplate { TemplateName = "listed" });
			// The cast throws if the step stores any other collection type than SubTaskTemplate[].
			var all = (SubTaskTemplate[])Host.Run(new GetAllSubTaskTemplate())["AllSubTaskTemplates"];
			Assert.Contains(all, t => t.PrimaryKeyID == template.PrimaryKeyID);
		}

		private static IncidentTemplate SavedTemplate(string name)
		{
			// Each saved template carries one related-process entry, which is what the readback
			// below checks.
			var template = new IncidentTemplate { TemplateName = name, RelatedProcesses = new[] { new ProcessListing { ProcessID = "IM-3" } } };
			Host.Run(new SaveIncidentTemplate { Template = Orm.Var<IncidentTemplate>("t") }, Orm.Data("t", template));
			return template;
		}

		[Fact]
		public void SaveIncidentTemplateStoresANewOneWithItsXmlFieldsAndRefusesATakenName()
		{
			var name = Orm.Unique("tpl");
			var template = SavedTemplate(name);

			var stored = (IncidentTemplate)Orm.Exchange.GetObject(typeof(IncidentTemplate), template.PrimaryKeyID);
			Assert.Equal("IM-3", stored.RelatedProcesses.Single().ProcessID);
			// NotSame shows the stored entry was rebuilt from storage rather than handed back as
			// the same instance.
			Assert.NotSame(template.RelatedProcesses[0], stored.RelatedProcesses[0]);
			// Assert.Throws needs exactly Exception, so a derived exception type would fail the
			// test.
			Assert.Throws<Exception>(() => SavedTemplate(name));
		}

		[Fact]
		public void GetIncidentTemplateByNameFindsIt()
		{
			var template = SavedTemplate(Orm.Unique("tpl"));
			var data = Host.Run(new GetIncidentTemplateByName { TemplateName = Orm.Text(template.TemplateName) });
			Assert.Equal(template.PrimaryKeyID, ((IncidentTemplate)data["TemplateObject"]).PrimaryKeyID);
		}

		[Fact]
		public void ListIncidentTemplatesListsThemByName()
		{
			// b is saved before a. The "zz-list-a-" prefix sorts before "zz-list-b-" whatever GUID
			// follows, so a ahead of b shows the list is sorted by name, not by save order.
			var b = SavedTemplate("zz-list-b-" + Guid.NewGuid());
			var a = SavedTemplate("zz-list-a-" + Guid.NewGuid());

			var names = ((IncidentTemplate[])Host.Run(new ListIncidentTemplateComponent())["TemplateList"]).Select(t => t.TemplateName).ToList();
			// The first check makes sure a is present at all. A missing b gives an IndexOf of -1,
			// which fails the second check.
			Assert.True(names.IndexOf(a.TemplateName) >= 0 && names.IndexOf(a.TemplateName) < names.IndexOf(b.TemplateName));
		}

		[Fact]
		public void DeleteIncidentTemplateRemovesIt()
		{
			var template = SavedTemplate(Orm.Unique("tpl"));
			Host.Run(new DeleteIncidentTemplateComponent { TemplateId = Orm.Text(template.PrimaryKeyID) });
			Assert.Null(Orm.Exchange.GetObject(typeof(IncidentTemplate), template.PrimaryKeyID));
		}

		private static ServiceQueue SavedQueue(params string[] groups)
		{
			// Each group name becomes a ServiceQueueGroupMap, and the queue name is unique.
			var queue = new ServiceQueue { QueueName = Orm.Unique("queue"), SecurityGroups = groups.Select(g => new ServiceQueueGroupMap { GroupName = g }).ToArray() };
			Host.Run(new AddServiceQueue { ServiceQueue = Orm.Var<ServiceQueue>("q") }, Orm.Data("q", queue));
			return queue;
		}

		[Fact]
		public void SaveServiceQueueStoresItWithItsSecurityGroupsReplaced()
		{
			var queue = SavedQueue("Admins", "Help Desk");
			// Drops the second group from the same instance before saving again.
			queue.SecurityGroups = queue.SecurityGroups.Take(1).ToArray();
			Host.Run(new AddServiceQueue { ServiceQueue = Orm.Var<ServiceQueue>("q") }, Orm.Data("q", queue));

			var stored = (ServiceQueue)Orm.Exchange.GetObject(typeof(ServiceQueue), queue.PrimaryKeyID);
			// Only the remaining group is stored, so the second save replaced the group rows.
			Assert.Equal("Admins", stored.CommaSeparatedGroupList);
		}

		[Fact]
		public void GetServiceQueueByNameFindsItWithItsGroups()
		{
			var queue = SavedQueue("Admins", "Help Desk");
			var data = Host.Run(new GetServiceQueueByNameComponent { ServiceQueueName = Orm.Text(queue.QueueName) });
			// Groups are joined with ", " in the order they were given.
			Assert.Equal("Admins, Help Desk", ((ServiceQueue)data["ServiceQueueObject"]).CommaSeparatedGroupList);
		}

		[Fact]
		public void GetAllServiceQueuesGivesATypedArray()
		{
			var queue = SavedQueue();
			var all = (ServiceQueue[])Host.Run(new GetAllServiceQueues())["AllServiceQueues"];
			Assert.Contains(all, q => q.PrimaryKeyID == queue.PrimaryKeyID);
		}

		[Fact]
		public void DeleteServiceQueueRemovesIt()
		{
			var queue = SavedQueue();
			Host.Run(new DeleteServiceQueue { QueueId = Orm.Text(queue.PrimaryKeyID) });
			Assert.Null(Orm.Exchange.GetObject(typeof(ServiceQueue), queue.PrimaryKeyID));
		}

		private static RemediationRequest SavedRemediation()
		{
			// IsActive is set to true, so the readback checks a value other than the default.
			var request = new RemediationRequest { SessionId = Orm.Unique("s"), ExternalReferenceId = Orm.Unique("ext"), IsActive = true };
			Host.Run(new SaveRemediationRequestComponent { RemediationRequest = Orm.Var<RemediationRequest>("r") }, Orm.Data("r", request));
			return request;
		}

		[Fact]
		public void SaveRemediationRequestStoresIt()
		{
			var request = SavedRemediation();
			Assert.True(((RemediationRequest)Orm.Exchange.GetObject(typeof(RemediationRequest), request.PrimaryKeyID)).IsActive);
		}

		[Fact]
		public void GetRemediationRequestBySessionIdFindsIt()
		{
			var request = SavedRemediation();
			var data = Host.Run(new GetRemediationRequestBySessionId { SessionId = Orm.Text(request.SessionId) });
			Assert.Equal(request.PrimaryKeyID, ((RemediationRequest)data["RemediationRequest"]).PrimaryKeyID);
		}

		[Fact]
		public void GetRemediationRequestByExternalReferenceIdFindsIt()
		{
			var request = SavedRemediation();
			var data = Host.Run(new GetRemediationRequestByExternalReferenceIdComponent { ExternalReferenceId = Orm.Text(request.ExternalReferenceId) });
			Assert.Equal(request.PrimaryKeyID, ((RemediationRequest)data["RemediationRequest"]).PrimaryKeyID);
		}

		private static CustomerSurvey SavedSurvey()
		{
			// The score has a fractional part, so the readback would catch a loss of precision.
			var survey = new CustomerSurvey { SessionId = Orm.Unique("s"), Score = 4.5m };
			Host.Run(new SaveCustomerSurveyTicketComponent { SurveyTicket = Orm.Var<CustomerSurvey>("c") }, Orm.Data("c", survey));
			return survey;
		}

		[Fact]
		public void SaveCustomerSurveyStoresIt()
		{
			var survey = SavedSurvey();
			Assert.Equal(4.5m, ((CustomerSurvey)Orm.Exchange.GetObject(typeof(CustomerSurvey), survey.PrimaryKeyID)).Score);
		}

		[Fact]
		public void GetCustomerSurveyBySessionIdFindsIt()
		{
			var survey = SavedSurvey();
			var data = Host.Run(new GetCustomerSurveyTicketBySessionIdComponent { WorkflowTrackingId = Orm.Text(survey.SessionId) });
			Assert.Equal(survey.PrimaryKeyID, ((CustomerSurvey)data["CustomerSurveyTicket"]).PrimaryKeyID);
		}

		private static Hd6MigratedIncident SavedMigrated()
		{
			// TicketId is the hd6 ticket id, separate from the record's PrimaryKeyID.
			var incident = new Hd6MigratedIncident { SessionId = Orm.Unique("s"), TicketId = Orm.Unique("hd6"), Title = "Old printer" };
			Host.Run(new SaveHd6MigratedIncidentComponent { MigratedIncident = Orm.Var<Hd6MigratedIncident>("m") }, Orm.Data("m", incident));
			return incident;
		}

		[Fact]
		public void SaveMigratedHd6IncidentStoresIt()
		{
			var incident = SavedMigrated();
			Assert.Equal("Old printer", ((Hd6MigratedIncident)Orm.Exchange.GetObject(typeof(Hd6MigratedIncident), incident.PrimaryKeyID)).Title);
		}

		[Fact]
		public void GetMigratedHd6IncidentBySessionIdFindsIt()
		{
			var incident = SavedMigrated();
			var data = Host.Run(new GetHd6MigratedIncidentBySessionIdComponent { WorkflowTrackingId = Orm.Text(incident.SessionId) });
			Assert.Equal(incident.PrimaryKeyID, ((Hd6MigratedIncident)data["Hd6MigratedIncident"]).PrimaryKeyID);
		}

		[Fact]
		public void GetMigratedHd6IncidentByTicketIdLooksUpTheHd6TicketId()
		{
			var incident = SavedMigrated();
			// The lookup key here is the hd6 TicketId, not the primary key.
			var data = Host.Run(new GetHd6MigratedIncidentByTicketIdComponent { TicketId = Orm.Text(incident.TicketId) });
			Assert.Equal(incident.PrimaryKeyID, ((Hd6MigratedIncident)data["Hd6MigratedIncident"]).PrimaryKeyID);
		}
	}
}
