// Stand-in for the LogicBase workflow platform (LogicBase.Framework): only the members the
// project's components use, so they build and run outside the workflow server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace LogicBase.Framework
{
	/// <summary>A step's settings as the workflow saves them: keyed values, written to bytes.</summary>
	public class ObjectWriteStream
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public void AddValue(string key, object value) { values[key] = value; }

		/// <summary>The saved form of the settings, as a workflow file holds them.</summary>
		public byte[] ToArray()
		{
			using (var buffer = new MemoryStream())
			{
				new BinaryFormatter().Serialize(buffer, values);
				return buffer.ToArray();
			}
		}
	}

	/// <summary>Reads back what an ObjectWriteStream saved.</summary>
	public class ObjectReadStream
	{
		private readonly Dictionary<string, object> values;

		public ObjectReadStream(byte[] saved)
		{
			using (var buffer = new MemoryStream(saved))
				values = (Dictionary<string, object>)new BinaryFormatter().Deserialize(buffer);
		}

		public bool ContainsValue(string key) { return values.ContainsKey(key); }

		public object GetValue(string key, Type type)
		{
			object value;
			if (!values.TryGetValue(key, out value)) return null;
			return value;
		}

		public T GetValue<T>(string key) { return (T)(GetValue(key, typeof(T)) ?? default(T)); }
		public string GetString(string key) { return (string)GetValue(key, typeof(string)); }
		public int GetInt32(string key) { return GetValue<int>(key); }
		public bool GetBoolean(string key) { return GetValue<bool>(key); }
	}

	public interface IStorable
	{
		void ReadFromStream(ObjectReadStream stream);
		void WriteToStream(ObjectWriteStream stream);
	}

	public interface IValidWithNofication
	{
		bool IsValid(bool notify);
	}

	public enum BreakLevel { Low }

	/// <summary>One reason a step's configuration is not valid.</summary>
	[Serializable]
	public class InvalidReason
	{
		public InvalidReason(object owner, string message, params string[] propertyNames) { }

		public InvalidReason(object owner, string message, BreakLevel level, params string[] propertyNames) { }
	}

	public class InvalidReasonsList
	{
		private readonly List<InvalidReason> reasons = new List<InvalidReason>();
		public void Add(InvalidReason reason) { reasons.Add(reason); }
		public void AddRange(InvalidReason[] range) { foreach (var r in range) Add(r); }
		public InvalidReason[] GetInvalidReasons() { return reasons.ToArray(); }
	}

	/// <summary>Rule: the string property must not be empty.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class StringNotEmptyRuleAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ComponentCategoryAttribute : Attribute
	{
		public ComponentCategoryAttribute(string category) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class CustomToStringAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class CustomEqualsAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Property)]
	public class IncludeInToStringAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Property)]
	public class IncludeInEqualsAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Property)]
	public class ReturnedColumnAttribute : Attribute
	{
		public ReturnedColumnAttribute(int columnOrder) { ColumnOrder = columnOrder; }
		public int ColumnOrder { get; private set; }
	}
}

namespace LogicBase.Framework.Utilities
{
	public static class GuidUtil
	{
		/// <summary>A new GUID whose last six bytes follow the clock, so ids sort by creation.</summary>
		public static Guid SequentialGuid()
		{
			byte[] bytes = Guid.NewGuid().ToByteArray();
			byte[] ticks = BitConverter.GetBytes(DateTime.UtcNow.Ticks);
			Array.Reverse(ticks);
			Array.Copy(ticks, 0, bytes, 10, 6);
			return new Guid(bytes);
		}
	}
}
