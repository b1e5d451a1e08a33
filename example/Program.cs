// The host's part: creates steps, sets their properties, saves and restores them as a saved
// workflow would, runs them with one variable bag and prints the variables they wrote.
using System;
using System.Diagnostics;
using System.Linq;
using JalleVia.Components;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Framework;

namespace Example
{
	public static class Program
	{
		public static int Main()
		{
			Trace.Listeners.Add(new ConsoleTraceListener(true));
			var data = new WorkflowData();
			Run(new GetConnectionString { OutputVariableName = "connectionString" }, data);
			RemoteJobs.Run(data);
			DataJobs.Run(data);
			SqlJobs.Run(data);
			ProcessManagerJobs.Run(data);
			WorkflowServiceJobs.Run(data);

			foreach (string name in data.Names.OrderBy(n => n))
				Console.WriteLine("{0} = {1}", name, Describe(data[name]));
			return 0;
		}

		/// <summary>Saves the step's settings, restores them into a new step, and runs that one.</summary>
		public static void Run<T>(T configured, IData data) where T : AbstractSinglePathProcessComponent, new()
		{
			var saved = new ObjectWriteStream();
			configured.WriteToStream(saved);
			var step = new T();
			step.ReadFromStream(new ObjectReadStream(saved.ToArray()));
			step.Run(data);
		}

		private static string Describe(object value)
		{
			var array = value as Array;
			if (array == null) return value == null ? "(null)" : value.ToString();
			return "[" + string.Join(", ", array.Cast<object>().Select(Describe)) + "]";
		}
	}
}
