// The SQL steps of sd.SqlQuery and BulkClosureTicket against the SQL Server stand-in: seeds a
// few Process Manager rows, then searches, finds and cleans with the connection string
// GetConnectionString left in "connectionString", as a workflow chains them.
using System;
using System.Data.SqlClient;
using BulkClosureTicket.SqlQuery;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using sd.SqlQuery;
using Clean = CleanProcess.SqlQuery.CleanProcess;

namespace Example
{
	public static class SqlJobs
	{
		public static void Run(IData data)
		{
			// The cast needs GetConnectionString to have run first, as Main does. An unset
			// variable yields null here.
			string db = (string)data["connectionString"];
			// First removes every row whose id starts with "EX-" from all four tables, so each run
			// seeds the same data. The single @p0 serves all four statements.
			Sql(db, "DELETE FROM ReportProcess WHERE ReportProcessID LIKE @p0; DELETE FROM Task WHERE TaskID LIKE @p0; DELETE FROM Messages WHERE MessageId LIKE @p0; DELETE FROM MessageProperties WHERE MessageId LIKE @p0", "EX-%");
			string insert = "INSERT INTO ReportProcess (ReportProcessID, ProcessTitle, Description, Result, SessionID) VALUES (@p0, @p1, @p2, @p3, @p4)";
			Sql(db, insert, "EX-1", "Toner low", "Printer in room 2", "Open", "EX-S1");
			// The null description reaches the database as NULL because Sql maps null to
			// DBNull.Value.
			Sql(db, insert, "EX-2", "Toner empty", null, "Closed", "EX-S2");
			Sql(db, insert, "EX-3", "Scanner slow", "Smears like old toner", "Open", "EX-S3");
			Sql(db, "INSERT INTO Task (TaskID, SessionID, IsCompleted) VALUES (@p0, @p1, @p2)", "EX-T1", "EX-S1", false);
			Sql(db, "INSERT INTO Task (TaskID, SessionID, IsCompleted) VALUES (@p0, @p1, @p2)", "EX-T2", "EX-S2", false);
			// EX-S1 and EX-S2 are the process session ids and EX-T2 is a task id. Each gets one
			// message row and one property row under the same MessageId.
			foreach (string id in new[] { "EX-S1", "EX-S2", "EX-T2" })
				Sql(db, "INSERT INTO Messages (MessageId, Body) VALUES (@p0, @p1); INSERT INTO MessageProperties (MessageId, Name, Value) VALUES (@p0, @p2, @p3)", id, "message " + id, "state", "open");

			// Both steps share one holder that names a variable instead of holding a literal, so
			// each reads data["connectionString"] when it runs.
			var connection = new VariableOrValueDataType(typeof(string)) { VariableName = "connectionString" };
			// "toner" appears in the titles of EX-1 and EX-2 but only in the description of EX-3.
			// That makes IncludeDesc the setting that decides whether EX-3 can match.
			Program.Run(new ReportProcessSearch { ConnectionString = connection, SearchCriteria = Value(typeof(string), "toner"), IncludeDesc = Value(typeof(bool), false), ResultVariableName = "tonerProcesses" }, data);
			// Exclusions holds a quoted SQL literal, 'Closed'. EX-2 is the only seeded row whose
			// Result is "Closed".
			Program.Run(new FindProcesses
			{
				ConnectionString = connection, SearchCriteria = Value(typeof(string), "toner"), IncludeDesc = Value(typeof(bool), true),
				Exclusions = Value(typeof(string), "'Closed'"), ResultVariableName = "openTonerProcesses", TransactionConfiguration = TransactionParticipation.SUPPORTED,
			}, data);
			Program.Run(new Clean { ConnectionString = connection, SessionID = Value(typeof(string), "EX-S2") }, data);
			// ExecuteScalar returns the COUNT as a boxed int. Main prints it next to the three
			// seeded messages.
			data["messagesLeftAfterCleaningEX-S2"] = Sql(db, "SELECT COUNT(*) FROM Messages WHERE MessageId LIKE @p0", "EX-%");
		}

		/// <summary>
		/// Only Value is set and VariableName stays null, so GetValue returns the literal converted
		/// to the given type.
		/// </summary>
		static VariableOrValueDataType Value(Type type, object value) { return new VariableOrValueDataType(type) { Value = value }; }

		/// <summary>Runs parameterised SQL (@p0, @p1, ...) and returns the first column of the first row.</summary>
		static object Sql(string db, string sql, params object[] values)
		{
			using (var con = new SqlConnection(db))
			using (var cmd = new SqlCommand(sql, con))
			{
				// Parameters are named @p0, @p1, … in the order of the values. Null becomes
				// DBNull.Value because SqlClient treats a parameter with a null Value as not
				// supplied.
				for (int i = 0; i < values.Length; i++)
					cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
				con.Open();
				// Returns null when the batch yields no rows, as the DELETE and INSERT batches do.
				// Those callers ignore the result.
				return cmd.ExecuteScalar();
			}
		}
	}
}
