/*
 * Tests behaviour the steps rely on. First, the connection-string step reading local.orm from
 * configuration, with and without that entry; the second case runs in a separate AppDomain with
 * its own config file. Second, the WriteToStream and ReadFromStream round trip that Host.Restore
 * performs. Third, how VariableOrValueDataType resolves a literal, a variable and an unset
 * variable.
 */
using System;
using System.IO;
using JalleVia.Components;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using sd.SqlQuery;
using Xunit;

namespace LogicBaseComponents.Tests
{
	public class PlatformTests
	{
		[Fact]
		public void GetConnectionStringReadsTheListedLocalOrm()
		{
			var data = Host.Run(new GetConnectionString { OutputVariableName = "cs" });
			// The expected value comes from the same configuration the step reads.
			Assert.Equal(System.Configuration.ConfigurationManager.ConnectionStrings["local.orm"].ConnectionString, data["cs"]);
		}

		/// <summary>Runs the step in a domain whose config file lists no local.orm.</summary>
		public class UnlistedRunner : MarshalByRefObject
		{
			public object Run()
			{
				var data = Host.Run(new GetConnectionString { OutputVariableName = "cs" });
				return data["cs"];
			}
		}

		[Fact]
		public void GetConnectionStringLeavesTheVariableUnsetWhenNoLocalOrmIsListed()
		{
			string config = Path.GetTempFileName();
			// The temporary config lists a different connection string and no local.orm.
			File.WriteAllText(config, "<configuration><connectionStrings><add name=\"other.orm\" connectionString=\"x\"/></connectionStrings></configuration>");
			var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config };
			AppDomain domain = AppDomain.CreateDomain("unlisted", null, setup);
			try
			{
				// The runner is created in the child domain and called through a proxy, so the
				// step reads the temporary config.
				var runner = (UnlistedRunner)domain.CreateInstanceAndUnwrap(typeof(UnlistedRunner).Assembly.FullName, typeof(UnlistedRunner).FullName);
				// Null means the variable was never set; WorkflowData gives null for a name it
				// does not hold.
				Assert.Null(runner.Run());
			}
			finally { AppDomain.Unload(domain); }
		}

		[Fact]
		public void SettingsSurviveWriteToStreamAndReadFromStream()
		{
			// Covers each kind of setting: a variable reference, string and bool literals, an
			// enum, a plain string, a bool and an int.
			var step = new ReportProcessSearch
			{
				ConnectionString = new VariableOrValueDataType(typeof(string)) { VariableName = "connection" },
				SearchCriteria = new VariableOrValueDataType(typeof(string)) { Value = "printer" },
				IncludeDesc = new VariableOrValueDataType(typeof(bool)) { Value = true },
				TransactionConfiguration = TransactionParticipation.REQUIRED,
				ResultVariableName = "found",
				SpecifyTimeOut = true,
				TimeOut = 12,
			};

			var restored = Host.Restore(step);

			var data = new WorkflowData();
			data["connection"] = "Server=here";
			// The restored setting still resolves through the "connection" variable, so the
			// reference survived rather than a fixed value.
			Assert.Equal("Server=here", restored.ConnectionString.GetValue(data));
			Assert.Equal("printer", restored.SearchCriteria.GetValue(data));
			Assert.Equal(true, restored.IncludeDesc.GetValue(data));
			Assert.Equal(TransactionParticipation.Required, restored.TransactionConfiguration);
			Assert.Equal("found", restored.ResultVariableName);
			Assert.True(restored.SpecifyTimeOut);
			Assert.Equal(12, restored.TimeOut);
		}

		[Fact]
		public void VariableOrValueResolvesALiteralAVariableAndAnUnsetVariable()
		{
			var data = new WorkflowData();
			data["count"] = "42";

			var literal = new VariableOrValueDataType(typeof(int), 7);
			var variable = new VariableOrValueDataType(typeof(int)) { VariableName = "count" };
			var unset = new VariableOrValueDataType(typeof(int)) { VariableName = "missing" };

			Assert.Equal(7, literal.GetValue(data));
			// The variable holds the text "42", which is converted to the declared int type.
			Assert.Equal(42, variable.GetValue(data));
			Assert.Null(unset.GetValue(data));
			// The generic GetValue turns an unresolved value into default(int), which is 0.
			Assert.Equal(0, unset.GetValue<int>(data));
			// A variable name counts as filled in even when the data lacks that variable; only a
			// setting with neither a name nor a value does not.
			Assert.True(unset.IsFilledIn());
			Assert.False(new VariableOrValueDataType(typeof(int)).IsFilledIn());
		}
	}
}
