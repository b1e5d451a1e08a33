/*
 * Tests three workflow steps against live services: the hd6 ticket-history step, which reads work
 * items inserted straight into the hd6 database; the server-address step, which reads profiles
 * from app settings; and the remediation callback step, whose SOAP calls a service on the workflow
 * server records. Ticket seeds work-item rows under a random ticket number, and History runs the
 * step through Host.Run and reads its output variable. Callback runs the step and then finds its
 * own recorded call by a fresh GUID. Tests that need a different configuration file run the step
 * inside a separate AppDomain.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Alvovio.ServiceDesk.Im.Core.Components;
using LogicBase.Core.Data.DataTypes;
using Xunit;

namespace LogicBaseComponents.Tests
{
	public class Hd6AndCallbackTests
	{
		/// <summary>
		/// Read once from app settings. The step posts its callback here and Callback reads the
		/// recorded state from here, so both must name the same server.
		/// </summary>
		private static readonly string WorkflowServer = ConfigurationManager.AppSettings["WorkflowServerUrl"];

		/// <summary>
		/// Wraps the string as a literal value of type string rather than as a reference to a
		/// workflow variable.
		/// </summary>
		private static VariableOrValueDataType Value(string value) { return new VariableOrValueDataType(typeof(string), (object)value); }

		/// <summary>A ticket number no other test uses, with the given comments (null for none) as versions 1, 2, ... of its work items.</summary>
		private static string Ticket(params string[] comments)
		{
			// Next excludes its upper bound, so the number lies between 1,000,000 and int.MaxValue
			// minus one.
			int number = new Random().Next(1000000, int.MaxValue);
			using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["hd6"].ConnectionString))
			{
				connection.Open();
				// With no comments the loop inserts nothing, which gives a ticket with no work
				// items at all.
				for (int i = 0; i < comments.Length; i++)
				{
					var insert = new SqlCommand("insert into workitem (number, comment, version) values (@number, @comment, @version)", connection);
					insert.Parameters.AddWithValue("@number", number);
					// A null comment is stored as a NULL column through DBNull.Value. AddWithValue
					// with a plain null would leave the parameter without a value to send.
					insert.Parameters.AddWithValue("@comment", (object)comments[i] ?? DBNull.Value);
					// Versions follow argument order starting at 1, so the last comment is the
					// newest. For example, ("first", "second", "third") gets versions 1, 2 and 3.
					insert.Parameters.AddWithValue("@version", i + 1);
					insert.ExecuteNonQuery();
				}
			}
			// Returned as text because the step's TicketID is configured as a string literal.
			return number.ToString();
		}

		/// <summary>
		/// Runs the history step with its output in the variable "history". A null delimiter leaves
		/// Delimiter unset, so the step's own default applies.
		/// </summary>
		private static object History(string ticket, string delimiter)
		{
			var step = new GetTicketHistoryFromHd6Component { TicketID = Value(ticket), Result = "history" };
			if (delimiter != null) step.Delimiter = Value(delimiter);
			// Host.Run restores the step from its saved settings before running it, so an unset
			// Delimiter has to survive that round trip too.
			return Host.Run(step)["history"];
		}

		[Fact]
		public void GetHd6TicketHistoryJoinsTheCommentsNewestFirstWithTheDelimiter()
		{
			// Versions 1 to 3 come back newest first, and the delimiter follows every comment,
			// including the last one.
			Assert.Equal("third;second;first;", History(Ticket("first", "second", "third"), ";"));
			// A version without a comment is skipped.
			Assert.Equal("second;first;", History(Ticket("first", null, "second"), ";"));
		}

		[Fact]
		public void GetHd6TicketHistoryEndsEachCommentWithANewLineWithoutADelimiter()
		{
			// Without a delimiter, each comment is followed by Environment.NewLine, the trailing
			// one included.
			Assert.Equal("second" + Environment.NewLine + "first" + Environment.NewLine, History(Ticket("first", "second"), null));
		}

		[Fact]
		public void GetHd6TicketHistoryOfATicketWithNoWorkItemsIsEmpty()
		{
			Assert.Equal("", History(Ticket(), ";"));
		}

		[Fact]
		public void GetHd6TicketHistoryOfANonNumericTicketIsAnEmptyString()
		{
			// An id that is not a number produces an empty string rather than an exception.
			Assert.Equal("", History("not a number", ";"));
		}

		[Fact]
		public void GetSmpServerAddressGivesTheDefaultProfilesAddress()
		{
			// ServerAddress names the output variable. The expected address is the default profile
			// in this test project's configuration.
			Assert.Equal("https://smp.example.test", Host.Run(new GetSMPServerAdress { ServerAddress = "smp" })["smp"]);
		}

		/// <summary>Runs the step in a domain whose config file marks no profile as the default.</summary>
		public class NoDefaultRunner : MarshalByRefObject
		{
			/// <summary>
			/// Executes inside the other domain, so ConfigurationManager there reads that domain's
			/// temporary config file.
			/// </summary>
			public object Run() { return Host.Run(new GetSMPServerAdress { ServerAddress = "smp" })["smp"]; }
		}

		[Fact]
		public void GetSmpServerAddressIsEmptyWhenNoProfileIsTheDefault()
		{
			// The temporary config lists the local.orm connection string and one profile setting,
			// but nothing that marks a profile as the default.
			string config = Path.GetTempFileName();
			File.WriteAllText(config, "<configuration><connectionStrings><add name=\"local.orm\" connectionString=\"x\"/></connectionStrings>"
				+ "<appSettings><add key=\"NotificationServerProfile:main\" value=\"https://smp.example.test\"/></appSettings></configuration>");
			// The application base is the current directory, so the test and step assemblies load
			// in the new domain. Only the configuration file differs.
			var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config };
			AppDomain domain = AppDomain.CreateDomain("nodefault", null, setup);
			try
			{
				// NoDefaultRunner derives from MarshalByRefObject, so the call goes through a
				// proxy and runs in the new domain. The string it returns is copied back.
				var runner = (NoDefaultRunner)domain.CreateInstanceAndUnwrap(typeof(NoDefaultRunner).Assembly.FullName, typeof(NoDefaultRunner).FullName);
				Assert.Equal("", runner.Run());
			}
			finally { AppDomain.Unload(domain); }
		}

		/// <summary>Runs the callback step for a fresh incident id and returns the call the callback service recorded for it.</summary>
		private static XElement Callback(RemediationCompletedCallbackComponent step, string incidentParameter, string externalRefId = "EXT-7")
		{
			// A fresh GUID, so the recorded call can be picked out from every call the service has
			// stored.
			string incident = Guid.NewGuid().ToString();
			step.UrlOfCallbackService = Value(WorkflowServer + "/RemediationCallback/Callback.asmx");
			step.IncidentIDParameterValue = Value(incident);
			step.CloseCodeParameterValue = Value("Resolved");
			// A null externalRefId leaves the parameter value unset, which is the case expected to
			// be sent as an empty value.
			if (externalRefId != null) step.ExternalRefIdParameterValue = Value(externalRefId);
			Host.Run(step);
			// Single throws unless exactly one recorded call carries this incident id under
			// incidentParameter, so that argument must match the default or overridden parameter
			// name.
			return XDocument.Load(WorkflowServer + "/state?service=RemediationCallback").Descendants("call")
				.Single(c => c.Elements("parameter").Any(p => (string)p.Attribute("name") == incidentParameter && p.Value == incident));
		}

		private static string[] Parameters(XElement call)
		{
			// Produces "name=value" strings. Skip(1) drops the first recorded parameter, which
			// leaves only the close code and the reference for the assertions.
			return call.Elements("parameter").Select(p => (string)p.Attribute("name") + "=" + p.Value).Skip(1).ToArray();
		}

		[Fact]
		public void RemediationCompletedCallbackCallsIncidentClosedWithTheDefaultNames()
		{
			// "incid" is the incident parameter name used when no override is set.
			XElement call = Callback(new RemediationCompletedCallbackComponent(), "incid");
			Assert.Equal("IncidentClosed", (string)call.Attribute("operation"));
			// The SOAP action is the namespace followed by the method name.
			Assert.Equal("http://tempuri.org/IncidentClosed", (string)call.Attribute("soapAction"));
			Assert.Equal(new[] { "close=Resolved", "refid=EXT-7" }, Parameters(call));
			// A parameter value left unset is sent empty.
			Assert.Equal(new[] { "close=Resolved", "refid=" }, Parameters(Callback(new RemediationCompletedCallbackComponent(), "incid", null)));
		}

		[Fact]
		public void RemediationCompletedCallbackUsesTheOverriddenMethodAndParameterNames()
		{
			// The override flags must be true for the method name and parameter name values to
			// take effect.
			XElement call = Callback(new RemediationCompletedCallbackComponent
			{
				OverrideMethodName = true,
				MethodNameToCallback = Value("TicketResolved"),
				OverrideParameterNames = true,
				IncidentIDParameterName = Value("ticket"),
				CloseCodeParameterName = Value("code"),
				ExternalRefIdParameterName = Value("reference"),
			}, "ticket");
			Assert.Equal("TicketResolved", (string)call.Attribute("operation"));
			Assert.Equal("http://tempuri.org/TicketResolved", (string)call.Attribute("soapAction"));
			Assert.Equal(new[] { "code=Resolved", "reference=EXT-7" }, Parameters(call));
		}
	}
}
