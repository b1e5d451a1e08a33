// A short Change and Incident Management sequence on the local.orm exchange.
using Alvovio.ServiceDesk.Cm.Core.Components;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using Alvovio.ServiceDesk.Im.Core.Components;
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;

namespace Example
{
	/// <summary>
	/// Seeds two tickets into one shared data store and passes that same store through a fixed
	/// sequence of components, so each step can read what the steps before it placed there.
	/// </summary>
	public static class DataJobs
	{
		public static void Run(IData data)
		{
			// The SessionId "change-1" is the value the lookup three steps below passes as its
			// WorkflowTrackingId, so that lookup is aimed at this ticket.
			data["changeTicket"] = new ChangeTicket { SessionId = "change-1", RequestTitle = "Replace the mail server", ImplementationPlanDetails = "Swap the hardware" };
			data["incidentTicket"] = new IncidentTicket { SessionId = "incident-1", IncidentName = "Mail server down", TicketStatus = "Open", IncidentGrouping = "Mail" };
			Program.Run(new InitializeSimpleChangeSchemaComponent(), data);
			// The ticket is passed by variable name, so the component resolves "changeTicket" from
			// data when it runs.
			Program.Run(new SaveChangeTicketComponent { ChangeRequest = new VariableOrValueDataType(typeof(ChangeTicket)) { VariableName = "changeTicket" } }, data);
			Program.Run(new GetChangeTicketBySessionIdComponent { WorkflowTrackingId = new VariableOrValueDataType(typeof(string)) { Value = "change-1" }, ChangeRequestVariable = "storedChangeTicket" }, data);
			Program.Run(new SaveIncidentTicketComponent { IncidentTicket = new VariableOrValueDataType(typeof(IncidentTicket)) { VariableName = "incidentTicket" } }, data);
			Program.Run(new SearchIncident { SearchText = new VariableOrValueDataType(typeof(string)) { Value = "mail" }, IncidentSearchResult = "incidentsFound" }, data);
			// Uses the same search text as the incident search but writes to a different result
			// variable, so both result sets stay in data side by side.
			Program.Run(new SearchServiceDeskProcessesComponent { SearchText = new VariableOrValueDataType(typeof(string)) { Value = "mail" }, SearchResultsVariable = "serviceDeskTicketsFound" }, data);
			Program.Run(new GetAllIncidentGroupings { ResultObjectVariable = "incidentGroupings" }, data);
		}
	}
}
