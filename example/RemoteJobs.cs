// Joins the remote jobs to the example: HD6 ticket history, the notification server's default
// address and the remediation-completed callback.
using System;
using System.Configuration;
using System.Data.SqlClient;
using Alvovio.ServiceDesk.Im.Core.Components;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;

namespace Example
{
	/// <summary>
	/// Runs three steps one after another against the shared variable bag. Only the first step
	/// needs database rows, and these are written through the "hd6" connection string in the
	/// application configuration.
	/// </summary>
	public static class RemoteJobs
	{
		public static void Run(IData data)
		{
			// Work items of an HD6 ticket, as the help desk would hold them.
			int ticket = new Random().Next(1000000, int.MaxValue);
			using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["hd6"].ConnectionString))
			{
				connection.Open();
				string[] comments = { "Printer reported offline", "Driver reinstalled" };
				// Each comment becomes its own row under the same ticket number, with version
				// counting from 1: "Printer reported offline" gets 1 and "Driver reinstalled" gets
				// 2.
				for (int i = 0; i < comments.Length; i++)
				{
					var insert = new SqlCommand("insert into workitem (number, comment, version) values (@number, @comment, @version)", connection);
					insert.Parameters.AddWithValue("@number", ticket);
					insert.Parameters.AddWithValue("@comment", comments[i]);
					insert.Parameters.AddWithValue("@version", i + 1);
					insert.ExecuteNonQuery();
				}
			}
			// Runs only after both rows are inserted and the connection is disposed. The ticket
			// number goes in as a string literal, and Result names the variable the step writes.
			Program.Run(new GetTicketHistoryFromHd6Component
			{
				TicketID = new VariableOrValueDataType(typeof(string), (object)ticket.ToString()),
				Delimiter = new VariableOrValueDataType(typeof(string), (object)" | "),
				Result = "hd6History",
			}, data);

			// ServerAddress is given a variable name, not an address.
			Program.Run(new GetSMPServerAdress { ServerAddress = "smpServerAddress" }, data);

			// The callback URL is the WorkflowServerUrl setting with the service path appended. If
			// the setting is missing, C# string concatenation treats null as empty and leaves only
			// the path.
			Program.Run(new RemediationCompletedCallbackComponent
			{
				UrlOfCallbackService = new VariableOrValueDataType(typeof(string), (object)(ConfigurationManager.AppSettings["WorkflowServerUrl"] + "/RemediationCallback/Callback.asmx")),
				IncidentIDParameterValue = new VariableOrValueDataType(typeof(string), (object)"IM-1001"),
				CloseCodeParameterValue = new VariableOrValueDataType(typeof(string), (object)"Resolved"),
				ExternalRefIdParameterValue = new VariableOrValueDataType(typeof(string), (object)"EXT-7"),
			}, data);
		}
	}
}
