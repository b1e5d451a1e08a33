/*
 * Tests for the SQL workflow steps ReportProcessSearch, FindProcesses, CleanProcess and
 * GetConnectionString, run through Host.Run against the database named by the local.orm connection
 * string. Each test seeds rows with direct parameterised SQL keyed on a fresh token, runs a step,
 * and reads its "found" output variable back from the returned WorkflowData. Found flattens either
 * result type into pipe-joined strings, so a whole row is compared as one string. Seeded rows are
 * never deleted, so every search criterion includes the test's own token; processes whose ID
 * starts with "z" plus another token can match only through their description.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using BulkClosureTicket.SqlQuery;
using JalleVia.Components;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using sd.SqlQuery;
using Xunit;
using Clean = CleanProcess.SqlQuery.CleanProcess;
using Ticket = BulkClosureTicket.SqlQuery.BulkClosureTicket;

namespace LogicBaseComponents.Tests
{
	/// <summary>The SQL steps of sd.SqlQuery and BulkClosureTicket against the SQL Server stand-in (local.orm).</summary>
	public class SqlJobTests
	{
		/// <summary>
		/// This is read once when the type initialises. A missing local.orm entry makes the indexer
		/// return null, the initializer throws, and every test in the class fails.
		/// </summary>
		static readonly string Db = ConfigurationManager.ConnectionStrings["local.orm"].ConnectionString;

		/// <summary>A token no other test uses, so rows seeded here are found only here.</summary>
		static string Token() { return "t" + Guid.NewGuid().ToString("N").Substring(0, 12); }

		/// <summary>Runs parameterised SQL (@p0, @p1, ...) and returns the first column of the first row.</summary>
		static object Sql(string sql, params object[] values)
		{
			using (var con = new SqlConnection(Db))
			using (var cmd = new SqlCommand(sql, con))
			{
				// Parameters are bound by position, so values[0] becomes @p0. A C# null is sent as
				// DBNull.Value so the column is stored as SQL NULL instead of the parameter going
				// unset.
				for (int i = 0; i < values.Length; i++)
					cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
				con.Open();
				// ExecuteScalar returns null when there is no row. The insert helpers discard the
				// result, and the count helpers always get one row.
				return cmd.ExecuteScalar();
			}
		}

		/// <summary>
		/// Description, result and session may be null, and are then stored as NULL. Several tests
		/// rely on a NULL session or a NULL result.
		/// </summary>
		static void Process(string id, string title, string description, string result, string session)
		{
			Sql("INSERT INTO ReportProcess (ReportProcessID, ProcessTitle, Description, Result, SessionID) VALUES (@p0, @p1, @p2, @p3, @p4)",
				id, title, description, result, session);
		}

		static void Task(string id, string session, bool completed)
		{
			Sql("INSERT INTO Task (TaskID, SessionID, IsCompleted) VALUES (@p0, @p1, @p2)", id, session, completed);
		}

		static void Message(string id)
		{
			// Each id gets one Messages row and one MessageProperties row, so Messages(id) reads 2
			// while both rows are intact and 0 once both are gone.
			Sql("INSERT INTO Messages (MessageId, Body) VALUES (@p0, @p1)", id, "body of " + id);
			Sql("INSERT INTO MessageProperties (MessageId, Name, Value) VALUES (@p0, @p1, @p2)", id, "state", "open");
		}

		static int Messages(string id)
		{
			return Convert.ToInt32(Sql("SELECT COUNT(*) FROM Messages WHERE MessageId = @p0", id))
				+ Convert.ToInt32(Sql("SELECT COUNT(*) FROM MessageProperties WHERE MessageId = @p0", id));
		}

		static VariableOrValueDataType Value(Type type, object value) { return new VariableOrValueDataType(type) { Value = value }; }
		static VariableOrValueDataType Variable(Type type, string name) { return new VariableOrValueDataType(type) { VariableName = name }; }

		static ReportProcessSearch Search(object criteria, bool includeDesc)
		{
			return new ReportProcessSearch
			{
				ConnectionString = Value(typeof(string), Db),
				SearchCriteria = Value(typeof(string), criteria),
				IncludeDesc = Value(typeof(bool), includeDesc),
				ResultVariableName = "found",
			};
		}

		static FindProcesses Find(object criteria, string exclusions, bool includeDesc)
		{
			return new FindProcesses
			{
				ConnectionString = Value(typeof(string), Db),
				SearchCriteria = Value(typeof(string), criteria),
				Exclusions = Value(typeof(string), exclusions),
				IncludeDesc = Value(typeof(bool), includeDesc),
				ResultVariableName = "found",
			};
		}

		/// <summary>
		/// ReportProcessSearch yields sdResult[] and FindProcesses yields Ticket[]. The first is
		/// tried with "as" and the second with a cast, which throws if the variable holds anything
		/// else. Fields are joined as ProcessID|Title|Result|Tasks|Status|SessionID, and nulls
		/// concatenate as empty text: "Open|0||s-t…" means 0 tasks, an empty status and session
		/// s-t….
		/// </summary>
		static string[] Found(WorkflowData data)
		{
			var sd = data["found"] as sdResult[];
			if (sd != null) return sd.Select(r => r.ProcessID + "|" + r.Title + "|" + r.Result + "|" + r.Tasks + "|" + r.Status + "|" + r.SessionID).ToArray();
			return ((Ticket[])data["found"])
				.Select(r => r.ProcessID + "|" + r.Title + "|" + r.Result + "|" + r.Tasks + "|" + r.Status + "|" + r.SessionID).ToArray();
		}

		[Fact]
		public void ReportProcessSearchMatchesTheDescriptionOnlyWithIncludeDesc()
		{
			string t = Token();
			Process(t + "-1", "Printer " + t, "jammed", "Open", "s-" + t);
			// The scanner's title lacks the token and only its description carries it, so it
			// should appear only when IncludeDesc is true.
			Process("z" + Token(), "Scanner", "see " + t, "Closed", null);

			// With IncludeDesc false only the title match is returned. Tasks is 0 because no Task
			// row uses that session.
			Assert.Equal(new[] { t + "-1|Printer " + t + "|Open|0||s-" + t }, Found(Host.Run(Search(t, false))));
			Assert.Equal(new[] { "Printer " + t, "Scanner" }, ((sdResult[])Host.Run(Search(t, true))["found"]).Select(r => r.Title));
			Assert.Empty((sdResult[])Host.Run(Search(t + "-none", true))["found"]);
		}

		[Fact]
		public void FindProcessesCountsOpenTasksAndLeavesOutExcludedResults()
		{
			string t = Token();
			Process(t + "-1", "Printer " + t, null, "Open", "s1-" + t);
			// "Won't fix" is in the exclusion list, so process -2 must be left out despite its
			// matching title.
			Process(t + "-2", "Printer " + t, null, "Won't fix", "s2-" + t);
			string d = "z" + Token();
			Process(d, "Scanner", "see " + t, "Open", "s3-" + t);
			// Tasks -a and -b are open and -c is completed, so the expected task count for process
			// -1 is 2.
			Task(t + "-a", "s1-" + t, false);
			Task(t + "-b", "s1-" + t, false);
			Task(t + "-c", "s1-" + t, true);

			// Exclusions is passed as SQL literal text: the apostrophe is doubled and the N prefix
			// marks a Unicode literal.
			var withDesc = Host.Run(Find(t, "'Closed', N'Won''t fix'", true));
			var withoutDesc = Host.Run(Find(t, "'Closed', N'Won''t fix'", false));

			Assert.Equal(new[] { t + "-1|Printer " + t + "|Open|2||s1-" + t, d + "|Scanner|Open|0||s3-" + t }, Found(withDesc));
			Assert.Equal(new[] { t + "-1|Printer " + t + "|Open|2||s1-" + t }, Found(withoutDesc));
		}

		[Fact]
		public void FindProcessesRefusesAnExclusionListFailingItsPatternBeforeConnecting()
		{
			// This exclusion text closes the list early and adds a condition. The connection
			// string points at port 1 with a 1-second timeout, so an attempt to connect would
			// surface as a connection error, not an ArgumentException.
			var step = Find("printer", "'Closed') OR 1=1 --", true);
			step.ConnectionString = Value(typeof(string), "Data Source=127.0.0.1,1;Initial Catalog=none;User ID=sa;Password=x;Connect Timeout=1");

			Assert.Throws<ArgumentException>(() => Host.Run(step));
		}

		[Fact]
		public void CleanProcessDeletesTheMessagesOfTheSessionAndItsTasksOnly()
		{
			string t = Token();
			string session = "s-" + t, other = "o-" + t;
			Task(t + "-1", session, false);
			Task(t + "-2", session, true);
			Task(t + "-3", other, false);
			// Messages are seeded for the session ID itself, for each task of that session, and
			// for the other session and its task.
			foreach (string id in new[] { session, t + "-1", t + "-2", other, t + "-3" })
				Message(id);

			Host.Run(new Clean { ConnectionString = Value(typeof(string), Db), SessionID = Value(typeof(string), session) });

			// Expected counts: 0 for the session and its two tasks (both rows removed), and 2 for
			// the other session and its task (untouched).
			Assert.Equal(new[] { 0, 0, 0, 2, 2 }, new[] { session, t + "-1", t + "-2", other, t + "-3" }.Select(Messages));
		}

		[Fact]
		public void GetConnectionStringFeedsReportProcessSearchItsConnectionString()
		{
			string t = Token();
			Process(t + "-1", "Printer " + t, null, "Open", null);
			// The WorkflowData from this run, holding "connection", is passed into the search run.
			// That run resolves ConnectionString from the variable and writes "found" into the
			// same object, which Found then reads.
			var data = Host.Run(new GetConnectionString { OutputVariableName = "connection" });
			var search = Search(t, false);
			search.ConnectionString = Variable(typeof(string), "connection");

			Host.Run(search, data);

			Assert.Equal(new[] { t + "-1|Printer " + t + "|Open|0||" }, Found(data));
		}

		[Fact]
		public void SupportedRunsTheStepInItsOwnTransactionAndCommits()
		{
			string t = Token();
			Message("s-" + t);
			Process(t + "-1", "Printer " + t, null, "Open", null);
			// Both steps are set to SUPPORTED and run with no surrounding transaction.
			var clean = new Clean { ConnectionString = Value(typeof(string), Db), SessionID = Value(typeof(string), "s-" + t), TransactionConfiguration = TransactionParticipation.SUPPORTED };
			var find = Find(t, "'Closed'", false);
			find.TransactionConfiguration = TransactionParticipation.SUPPORTED;

			Host.Run(clean);
			var data = Host.Run(find);

			// Zero rows show that the delete was committed, not rolled back.
			Assert.Equal(0, Messages("s-" + t));
			Assert.Equal(new[] { t + "-1|Printer " + t + "|Open|0||" }, Found(data));
		}

		[Fact]
		public void NullCriteriaMatchesNothingAndNullExclusionsGiveNoResultSet()
		{
			string t = Token();
			Process(t + "-1", "Printer " + t, t, "Open", null);

			Assert.Empty((sdResult[])Host.Run(Search(null, true))["found"]);
			Assert.Empty((Ticket[])Host.Run(Find(null, "'Closed'", true))["found"]);
			// Assert.Throws<Exception> matches the exact type only, so a derived exception would
			// fail this assertion.
			var noExclusions = Assert.Throws<Exception>(() => Host.Run(Find(t, null, true)));
			Assert.Contains("Readed Fields Count (0)", noExclusions.Message);
		}

		[Fact]
		public void ExclusionsDropProcessesWithANullResult()
		{
			string t = Token();
			Process(t + "-1", "Printer " + t, null, "Open", null);
			// The asserted result shows that a process with a NULL Result does not pass the
			// exclusion filter, even though NULL is not in the list.
			Process(t + "-2", "Printer " + t, null, null, null);

			Assert.Equal(new[] { t + "-1" }, ((Ticket[])Host.Run(Find(t, "'Closed'", false))["found"]).Select(r => r.ProcessID));
		}

		[Fact]
		public void RequiredWithNoTransactionIsRefusedAndChangesNothing()
		{
			string t = Token();
			Message("s-" + t);
			var search = Search("printer", false);
			search.TransactionConfiguration = TransactionParticipation.REQUIRED;
			var find = Find("printer", "'Closed'", false);
			find.TransactionConfiguration = TransactionParticipation.REQUIRED;
			var clean = new Clean { ConnectionString = Value(typeof(string), Db), SessionID = Value(typeof(string), "s-" + t), TransactionConfiguration = TransactionParticipation.Required };

			// Each step runs with no transaction present and must throw a plain Exception whose
			// message starts with "Transaction is required".
			foreach (Action run in new Action[] { () => Host.Run(search), () => Host.Run(find), () => Host.Run(clean) })
				Assert.StartsWith("Transaction is required", Assert.Throws<Exception>(run).Message);
			// Both message rows remain, so the refused clean step deleted nothing.
			Assert.Equal(2, Messages("s-" + t));
		}
	}
}
