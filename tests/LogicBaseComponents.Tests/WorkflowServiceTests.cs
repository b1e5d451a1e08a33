/*
 * Tests the steps that call published workflow services on the server whose base URL is the
 * WorkflowServerUrl app setting. Each test builds a step with a service path, runs it through
 * Host.Run, then downloads the server's /state XML to find the process started under the returned
 * tracking ID and check the ticket fields, parameters and calls recorded on it. A ticket passed
 * through the "ticket" variable lets a test check that the step writes the process ID back into
 * that same object. A ticket passed by value lets a test check only the server side. Server state
 * accumulates across tests, so every lookup keys on a tracking ID or session ID unique to its
 * test.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Alvovio.ServiceDesk.Cm.Core.Components;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using Alvovio.ServiceDesk.Im.Core.Components;
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using Xunit;

namespace LogicBaseComponents.Tests
{
	/// <summary>
	/// The jobs that call the published workflows, run against the stand-in workflow server
	/// (stubs/WorkflowServer) found through the WorkflowServerUrl setting.
	/// </summary>
	public class WorkflowServiceTests
	{
		/// <summary>
		/// The service paths begin with "/" and are appended directly to this base URL.
		/// </summary>
		private static readonly string Server = ConfigurationManager.AppSettings["WorkflowServerUrl"];
		private const string ChangePath = "/SD.ChangeManagementSimple/ChangeManagement.asmx";
		private const string IncidentPath = "/SD.IncidentManagementSimple/IncidentManagement.asmx";
		private const string Hd6Path = "/SD.MonitorMigratedIncidents/Hd6MigrationService.asmx";

		private static VariableOrValueDataType Url(string path) { return new VariableOrValueDataType(typeof(string), Server + path); }

		private static VariableOrValueDataType Value(Type type, object value) { return new VariableOrValueDataType(type) { Value = value }; }

		/// <summary>The ticket as a workflow variable "ticket", so the step works on this very object.</summary>
		private static WorkflowData With(object ticket)
		{
			// The variable holds the test's own ticket reference, so a ProcessId set by the step
			// is visible on the object the test keeps.
			var data = new WorkflowData();
			data["ticket"] = ticket;
			return data;
		}

		private static VariableOrValueDataType Ticket(Type type) { return new VariableOrValueDataType(type) { VariableName = "ticket" }; }

		/// <summary>The processes the stand-in started, with the calls recorded against them.</summary>
		private static XElement[] Processes()
		{
			// /state is fetched fresh on each call, so it includes every process started so far,
			// including those from other tests. Process elements are collected at any depth.
			using (var client = new WebClient())
				return XDocument.Parse(client.DownloadString(Server + "/state")).Descendants("process").ToArray();
		}

		/// <summary>
		/// Single throws when no process or more than one process carries the tracking ID, so a
		/// start that was never recorded and a duplicate both fail the test.
		/// </summary>
		private static XElement Process(string trackingId) { return Processes().Single(p => (string)p.Attribute("trackingId") == trackingId); }

		private static string TicketField(XElement process, string name)
		{
			// Elements are matched by local name, ignoring the namespace of the serialised ticket.
			// Single requires exactly one element of that name anywhere under the ticket.
			return process.Element("ticket").Descendants().Single(e => e.Name.LocalName == name).Value;
		}

		[Fact]
		public void SubmitChangeTicketStartsAProcessAndSetsTheTicketsProcessId()
		{
			var ticket = new ChangeTicket { RequestTitle = "Swap the core switch" };
			var data = Host.Run(new SubmitChangeTicketComponent
			{
				Url = Url(ChangePath),
				NewChangeRequest = Ticket(typeof(ChangeTicket)),
				Result = "tracking",
				ReturnProcessID = true,
				ProcessIDResult = "pid",
			}, With(ticket));

			XElement process = Process((string)data["tracking"]);
			// The process ID must agree in three places: the server's processId attribute, the
			// "pid" variable and the ticket object.
			Assert.Equal((string)process.Attribute("processId"), data["pid"]);
			Assert.Equal(data["pid"], ticket.ProcessId);
			Assert.Equal("Swap the core switch", TicketField(process, "RequestTitle"));
		}

		[Fact]
		public void SubmitChangeTicketWithoutReturnProcessIdWritesOnlyTheTrackingId()
		{
			var ticket = new ChangeTicket { RequestTitle = "Patch the mail server" };
			var data = Host.Run(new SubmitChangeTicketComponent { Url = Url(ChangePath), NewChangeRequest = Ticket(typeof(ChangeTicket)), Result = "tracking" }, With(ticket));

			// ReturnProcessID is left unset here, yet the ticket object must still receive the
			// process ID.
			Assert.Equal((string)Process((string)data["tracking"]).Attribute("processId"), ticket.ProcessId);
			Assert.DoesNotContain("NewSimpleChangeProcessID", data.Names);
		}

		[Fact]
		public void SubmitChangeTicketWithWorkflowTrackingIdStartsTheProcessUnderThatIdAndWritesResult()
		{
			string trackingId = Guid.NewGuid().ToString();
			var data = Host.Run(new SubmitChangeTicketWithWorkflowTrackingIDComponent
			{
				Url = Url(ChangePath),
				NewChangeRequest = Value(typeof(ChangeTicket), new ChangeTicket { RequestTitle = "Move the printer" }),
				WorkflowTrackingId = Value(typeof(string), trackingId),
				Result = "tracking",
			});

			// The step must return the tracking ID it was given, unchanged.
			Assert.Equal(trackingId, data["tracking"]);
			Assert.Equal("Move the printer", TicketField(Process(trackingId), "RequestTitle"));
		}

		[Fact]
		public void InvokeOnCabVoteCastRulesetIsRecordedAgainstTheChangeProcess()
		{
			// A change process is submitted first. Its tracking ID, passed as the vote's third
			// constructor argument, is what the vote call is recorded against.
			var submitted = Host.Run(new SubmitChangeTicketComponent { Url = Url(ChangePath), NewChangeRequest = Value(typeof(ChangeTicket), new ChangeTicket()), Result = "tracking" });
			string trackingId = (string)submitted["tracking"];

			Host.Run(new InvokeOnCabVoteCastRulesetComponent
			{
				Url = Url(ChangePath),
				CabVote = Value(typeof(CabVote), new CabVote("cab.member", "CHG-7", trackingId, "task-1") { VoteStatus = CabVoteStatus.Approve, VoteComments = "fine" }),
			});

			// Element takes the first call under the process; only one call was made on this new
			// process.
			XElement call = Process(trackingId).Element("call");
			Assert.Equal("InvokeOnCabVoteCastRuleset", (string)call.Attribute("operation"));
			Assert.Equal("fine", call.Descendants().Single(e => e.Name.LocalName == "VoteComments").Value);
		}

		[Fact]
		public void SubmitIncidentTicketStartsAProcessAndSetsTheTicketsProcessId()
		{
			var ticket = new IncidentTicket { IncidentName = "Printer jammed" };
			var data = Host.Run(new SubmitIncidentTicket
			{
				Url = Url(IncidentPath),
				NewIncidentRequest = Ticket(typeof(IncidentTicket)),
				Result = "tracking",
				ReturnProcessID = true,
				ProcessIDResult = "pid",
			}, With(ticket));

			XElement process = Process((string)data["tracking"]);
			Assert.Equal((string)process.Attribute("processId"), data["pid"]);
			Assert.Equal(data["pid"], ticket.ProcessId);
			Assert.Equal("Printer jammed", TicketField(process, "IncidentName"));
		}

		[Fact]
		public void SubmitIncidentTicketWithoutReturnProcessIdWritesOnlyTheTrackingId()
		{
			var ticket = new IncidentTicket { IncidentName = "No network" };
			var data = Host.Run(new SubmitIncidentTicket { Url = Url(IncidentPath), NewIncidentRequest = Ticket(typeof(IncidentTicket)), Result = "tracking", ProcessIDResult = "pid" }, With(ticket));

			Assert.Equal((string)Process((string)data["tracking"]).Attribute("processId"), ticket.ProcessId);
			// ProcessIDResult is set but ReturnProcessID is not, so "pid" must not be written.
			Assert.DoesNotContain("pid", data.Names);
		}

		[Fact]
		public void SubmitIncidentTicketWithWorkflowTrackingIdStartsTheProcessUnderThatId()
		{
			string trackingId = Guid.NewGuid().ToString();
			var data = Host.Run(new SubmitIncidentTicketWithWorkflowTrackingId
			{
				Url = Url(IncidentPath),
				NewIncidentRequest = Value(typeof(IncidentTicket), new IncidentTicket { IncidentName = "Screen flickers" }),
				WorkflowTrackingId = Value(typeof(string), trackingId),
				Result = "tracking",
			});

			Assert.Equal(trackingId, data["tracking"]);
			Assert.Equal("Screen flickers", TicketField(Process(trackingId), "IncidentName"));
		}

		[Fact]
		public void InvokeOnTicketEditedRulesetIsRecordedAgainstTheIncidentProcess()
		{
			string sessionId = Guid.NewGuid().ToString();
			// The ticket carries a new session ID, and the edit call below passes only that
			// session ID. The process is therefore found by the SessionId field of its ticket, not
			// by a tracking ID.
			Host.Run(new SubmitIncidentTicket { Url = Url(IncidentPath), NewIncidentRequest = Value(typeof(IncidentTicket), new IncidentTicket { SessionId = sessionId }), Result = "tracking" });

			var data = new WorkflowData();
			data["session"] = sessionId;
			Host.Run(new InvokeOnTicketEditedRulesetComponent { Url = Url(IncidentPath), IncidentSessionId = new VariableOrValueDataType(typeof(string)) { VariableName = "session" } }, data);

			XElement process = Processes().Single(p => p.Element("ticket").Descendants().Any(e => e.Name.LocalName == "SessionId" && e.Value == sessionId));
			Assert.Equal("InvokeOnTicketEditedRuleset", (string)process.Element("call").Attribute("operation"));
		}

		/// <summary>
		/// Every server setting is fixed and only the path varies, so the same step can be aimed at
		/// a service that answers with null.
		/// </summary>
		private static SubmitHd6MigrationTicketComponent Hd6Step(Hd6MigratedIncident ticket, string path)
		{
			return new SubmitHd6MigrationTicketComponent
			{
				Url = Url(path),
				MigratedTicket = Value(typeof(Hd6MigratedIncident), ticket),
				NSAddress = Value(typeof(string), "sms.example"),
				NSUseHTTPS = Value(typeof(bool), true),
				NSUserName = Value(typeof(string), "migrator"),
				NSPassword = Value(typeof(string), "secret"),
				NSDomain = Value(typeof(string), "HQ"),
				CloseCodes = Value(typeof(string), "Fixed,Duplicate"),
				Result = "tracking",
			};
		}

		[Fact]
		public void SubmitHd6MigrationTicketStartsAProcessWithTheTicketAndServerSettings()
		{
			var data = Host.Run(Hd6Step(new Hd6MigratedIncident { TicketId = "HD6-4711", Title = "Old ticket" }, Hd6Path));

			XElement process = Process((string)data["tracking"]);
			Assert.Equal("HD6-4711", TicketField(process, "TicketId"));
			// Server settings are recorded as parameter elements, with the bool serialised as
			// lowercase "true".
			Assert.Equal("sms.example", process.Elements("parameter").Single(p => (string)p.Attribute("name") == "NSAddress").Value);
			Assert.Equal("true", process.Elements("parameter").Single(p => (string)p.Attribute("name") == "NSUseHTTPS").Value);
		}

		[Fact]
		public void SubmitHd6MigrationTicketRejectsANullAnswerUnlessCanReturnNull()
		{
			// The callback stand-in accepts any operation and answers with an empty response, i.e. null.
			var step = Hd6Step(new Hd6MigratedIncident { TicketId = "HD6-1" }, "/RemediationCallback/Callback.asmx");
			// The message must match exactly when the answer is null and CanReturnNull is false.
			Assert.Equal("Null return is not allowed", Assert.Throws<Exception>(() => Host.Run(step)).Message);

			step.CanReturnNull = true;
			// With CanReturnNull set, the run succeeds but writes no "tracking" variable.
			Assert.DoesNotContain("tracking", Host.Run(step).Names);
		}

		[Fact]
		public void AWrongUrlFailsTheStepWithTheCallsException()
		{
			var step = new SubmitChangeTicketComponent { Url = Url("/SD.NoSuchWorkflow/ChangeManagement.asmx"), NewChangeRequest = Value(typeof(ChangeTicket), new ChangeTicket()) };
			// The path does not exist on the server, and the WebException reaches the test
			// unwrapped through Host.Run.
			Assert.Throws<WebException>(() => Host.Run(step));
		}
	}
}
