using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Framework;

namespace LogicBaseComponents.Tests
{
	/// <summary>Does the workflow server's part: restores a configured step from its saved settings and runs it.</summary>
	public static class Host
	{
		public static T Restore<T>(T configured) where T : IStorable, new()
		{
			var saved = new ObjectWriteStream();
			configured.WriteToStream(saved);
			var step = new T();
			step.ReadFromStream(new ObjectReadStream(saved.ToArray()));
			return step;
		}

		public static WorkflowData Run<T>(T configured, WorkflowData data = null) where T : AbstractSinglePathProcessComponent, new()
		{
			data = data ?? new WorkflowData();
			Restore(configured).Run(data);
			return data;
		}
	}
}
