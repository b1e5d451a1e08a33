using System;
using System.IO;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using Alvovio.ServiceDesk.Cm.Core.Components;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using Alvovio.ServiceDesk.Im.Core.Components;
using LogicBase.Components.Ensemble;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble;
using LogicBase.Core.Ensemble.ReportingStorageGateway;
using Xunit;

namespace LogicBaseComponents.Tests
{
	/// <summary>The 004 and 005 jobs that call the Process Manager's services, and the rules they rest on.</summary>
	public class ProcessManagerTests
	{
		private static VariableOrValueDataType Value(object value) { return new VariableOrValueDataType(value.GetType()) { Value = value }; }

		/// <summary>Configures the step to log in as the data file's admin.</summary>
		private static T LoggedIn<T>(T step) where T : AbstractSinglePathEnsembleComponent
		{
			step.LoginEmail = Value("admin@example.com");
			step.LoginPassword = Value("admin");
			return step;
		}

		/// <summary>Stores a report object as another process would, boxed as the reporting facade boxes it.</summary>
		private static void Report(BaseReport report)
		{
			var buffer = new MemoryStream();
			new XmlSerializer(typeof(BaseReport), "http://transparentlogic.com/ensemble").Serialize(buffer, report);
			new ReportingStorageGatewayService().PerformContainerAction(null, new Message
			{
				Attributes = new[] { new ExchangeAttribute { Key = "Action", Value = ContainerAction.CreateUpdate } },
				PayLoad = buffer.ToArray(),
			});
		}

		private static string NewId() { return Guid.NewGuid().ToString(); }

		[Fact]
		public void TranslateUserTimeToServerTimeUsesTheUsersZone()
		{
			// TranslateServerTimeToUserTimeComponent calls GetServerDateTime (user time to server time).
			var data = Host.Run(LoggedIn(new TranslateServerTimeToUserTimeComponent { UserId = Value("anna"), UserTime = Value(new DateTime(2024, 1, 15, 10, 0, 0)), ServerTimeVariable = "server" }));
			Assert.Equal(new DateTime(2024, 1, 15, 9, 0, 0), data["server"]);
		}

		[Fact]
		public void TranslateServerTimeToUserTimeUsesTheUsersZone()
		{
			var data = Host.Run(LoggedIn(new TranslateUserTimetoServerTimeComponent { UserId = Value("ben"), ServerTime = Value(new DateTime(2024, 7, 15, 12, 0, 0)), UserTimeVariable = "user" }));
			Assert.Equal(new DateTime(2024, 7, 15, 8, 0, 0), data["user"]);
		}

		[Fact]
		public void GetPriorityByImpactAndUrgencyReadsTheMapping()
		{
			var data = Host.Run(LoggedIn(new GetPriorityByImpactAndUrgencyComponent { MappingId = Value("ImpactUrgencyToPriority"), Impact = Value(" high"), Urgency = Value("Medium"), PriorityVariable = "priority" }));
			Assert.Equal("High", data["priority"]);
		}

		[Fact]
		public void GetPriorityByImpactAndUrgencyGivesNullWithoutAMatchingRow()
		{
			var data = new WorkflowData();
			data["priority"] = "stale";
			Host.Run(LoggedIn(new GetPriorityByImpactAndUrgencyComponent { MappingId = Value("ImpactUrgencyToPriority"), Impact = Value("Low"), Urgency = Value("Low"), PriorityVariable = "priority" }), data);
			Assert.Null(data["priority"]);
		}

		[Fact]
		public void ListDependentIncidentsAndProblemsFindRelationshipsFromEitherEnd()
		{
			string change = NewId(), incident = NewId(), problem = NewId();
			Report(new ReportProcessRelationship { ReportProcessRelationshipID = NewId(), ParentProcessID = incident, ChildProcessID = change, Name = "RFC was created from this incident:" });
			Report(new ReportProcessRelationship { ReportProcessRelationshipID = NewId(), ParentProcessID = change, ChildProcessID = problem, Name = " will resolve problem: " });
			Report(new ReportProcessRelationship { ReportProcessRelationshipID = NewId(), ParentProcessID = change, ChildProcessID = NewId(), Name = "Related Ticket" });

			var data = Host.Run(LoggedIn(new ListDependentIncidentsForChangeComponent { ChangeTicketTrackingId = Value(change) }));
			Host.Run(LoggedIn(new ListDependentProblemsForChangeComponent { ChangeTicketTrackingId = Value(change) }), data);

			Assert.Equal(incident, Assert.Single((ReportProcessRelationship[])data["DependentIncidentList"]).ParentProcessID);
			Assert.Equal(problem, Assert.Single((ReportProcessRelationship[])data["DependentProblemList"]).ChildProcessID);
		}

		[Fact]
		public void AWrongPasswordFailsTheLoginAndAConfiguredSessionNeedsNone()
		{
			var step = new TranslateServerTimeToUserTimeComponent { UserId = Value("anna"), UserTime = Value(DateTime.Now), LoginEmail = Value("admin@example.com"), LoginPassword = Value("wrong") };
			Assert.Throws<SoapException>(() => Host.Run(step));

			step.EnsembleSessionID = Value(NewId());
			Host.Run(step);
		}

		[Fact]
		public void AnUnknownTaskIsAnError()
		{
			var vote = new CabVote("anna", "CM-1", NewId(), NewId()) { VoteStatus = CabVoteStatus.Approve };
			var data = new WorkflowData();
			data["vote"] = vote;
			Assert.Throws<SoapException>(() => Host.Run(LoggedIn(new SaveCabVoteComponent { CabVoteToSave = new VariableOrValueDataType(typeof(CabVote)) { VariableName = "vote" } }), data));
		}
	}
}
