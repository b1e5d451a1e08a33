// The jobs that call the published workflows (change, incident, HD6 migration), run against the
// workflow server named by the WorkflowServerUrl setting (the stand-in in stubs/WorkflowServer).
using System;
using System.Configuration;
using Alvovio.ServiceDesk.Cm.Core.Components;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using Alvovio.ServiceDesk.Im.Core.Components;
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;

namespace Example
{
	/// <summary>
	/// The order of the steps matters because later steps read variables that earlier code or steps
	/// wrote into the same bag.
	/// </summary>
	public static class WorkflowServiceJobs
	{
		/// <summary>
		/// The two-argument constructor stores the URL as DefaultValue and leaves Value null.
		/// GetValue falls back to it because no variable is named.
		/// </summary>
		private static VariableOrValueDataType Url(string path) { return new VariableOrValueDataType(typeof(string), ConfigurationManager.AppSettings["WorkflowServerUrl"] + path); }

		/// <summary>
		/// A holder with only VariableName set reads the bag when the step runs, so the variable
		/// has to be assigned before Program.Run.
		/// </summary>
		private static VariableOrValueDataType Variable(Type type, string name) { return new VariableOrValueDataType(type) { VariableName = name }; }

		/// <summary>
		/// Unlike Url, this sets Value itself. Both kinds count as filled in for IsFilledIn.
		/// </summary>
		private static VariableOrValueDataType Value(Type type, object value) { return new VariableOrValueDataType(type) { Value = value }; }

		public static void Run(IData data)
		{
			const string change = "/SD.ChangeManagementSimple/ChangeManagement.asmx";
			const string incident = "/SD.IncidentManagementSimple/IncidentManagement.asmx";

			// The ticket goes into the bag first because the next step only names the variable
			// "changeTicket".
			data["changeTicket"] = new ChangeTicket { RequestTitle = "Replace the core switch" };
			// ReturnProcessID asks for a second output, written under "changeProcessId" next to
			// the tracking id in "changeTrackingId".
			Program.Run(new SubmitChangeTicketComponent { Url = Url(change), NewChangeRequest = Variable(typeof(ChangeTicket), "changeTicket"), Result = "changeTrackingId", ReturnProcessID = true, ProcessIDResult = "changeProcessId" }, data);
			// A new Guid string each run, passed to the next step through a variable.
			data["changeWorkflowTrackingId"] = Guid.NewGuid().ToString();
			Program.Run(new SubmitChangeTicketWithWorkflowTrackingIDComponent { Url = Url(change), NewChangeRequest = Variable(typeof(ChangeTicket), "changeTicket"), WorkflowTrackingId = Variable(typeof(string), "changeWorkflowTrackingId"), Result = "changeTrackingIdGiven" }, data);
			// Reads "changeTrackingId", which the step above wrote, so this line must stay after
			// it. An unset variable passes null into the vote.
			data["cabVote"] = new CabVote("cab.member", "CHG-1", (string)data["changeTrackingId"], "task-1") { VoteStatus = CabVoteStatus.Approve };
			Program.Run(new InvokeOnCabVoteCastRulesetComponent { Url = Url(change), CabVote = Variable(typeof(CabVote), "cabVote") }, data);

			// SessionId is fixed here so the same value can later be copied out of the ticket.
			data["incidentTicket"] = new IncidentTicket { IncidentName = "Printer jammed", SessionId = Guid.NewGuid().ToString() };
			Program.Run(new SubmitIncidentTicket { Url = Url(incident), NewIncidentRequest = Variable(typeof(IncidentTicket), "incidentTicket"), Result = "incidentTrackingId", ReturnProcessID = true, ProcessIDResult = "incidentProcessId" }, data);
			data["incidentWorkflowTrackingId"] = Guid.NewGuid().ToString();
			Program.Run(new SubmitIncidentTicketWithWorkflowTrackingId { Url = Url(incident), NewIncidentRequest = Variable(typeof(IncidentTicket), "incidentTicket"), WorkflowTrackingId = Variable(typeof(string), "incidentWorkflowTrackingId"), Result = "incidentTrackingIdGiven" }, data);
			// Copies the session id into its own string variable because the holder below names a
			// string variable, not the ticket.
			data["incidentSessionId"] = ((IncidentTicket)data["incidentTicket"]).SessionId;
			Program.Run(new InvokeOnTicketEditedRulesetComponent { Url = Url(incident), IncidentSessionId = Variable(typeof(string), "incidentSessionId") }, data);

			// Every input here is a literal held in Value, so this step reads nothing from the
			// bag. It writes its result to "hd6TrackingId".
			Program.Run(new SubmitHd6MigrationTicketComponent
			{
				Url = Url("/SD.MonitorMigratedIncidents/Hd6MigrationService.asmx"),
				MigratedTicket = Value(typeof(Hd6MigratedIncident), new Hd6MigratedIncident { TicketId = "HD6-4711", Title = "Old ticket" }),
				NSAddress = Value(typeof(string), "sms.example"),
				NSUseHTTPS = Value(typeof(bool), true),
				NSUserName = Value(typeof(string), "migrator"),
				NSPassword = Value(typeof(string), "secret"),
				NSDomain = Value(typeof(string), "HQ"),
				CloseCodes = Value(typeof(string), "Fixed,Duplicate"),
				Result = "hd6TrackingId",
			}, data);
		}
	}
}
