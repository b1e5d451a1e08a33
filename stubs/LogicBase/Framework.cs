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
			if (!values.TryGetValue(key, out value) || value == null) return null;
			if (type.IsInstanceOfType(value)) return value;
			return type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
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

	public enum BreakLevel { Low, Normal, High }

	/// <summary>One reason a step's configuration is not valid.</summary>
	[Serializable]
	public class InvalidReason
	{
		public InvalidReason(object owner, string message, params string[] propertyNames)
			: this(owner, message, BreakLevel.Normal, propertyNames) { }

		public InvalidReason(object owner, string message, BreakLevel level, params string[] propertyNames)
		{
			Owner = owner;
			Message = message;
			Level = level;
			PropertyNames = propertyNames ?? new string[0];
		}

		public object Owner { get; private set; }
		public string Message { get; private set; }
		public BreakLevel Level { get; private set; }
		public string[] PropertyNames { get; private set; }
		public override string ToString() { return Message; }
	}

	public class InvalidReasonsList
	{
		private readonly List<InvalidReason> reasons = new List<InvalidReason>();
		public void Add(InvalidReason reason) { if (reason != null) reasons.Add(reason); }
		public void AddRange(InvalidReason[] range) { if (range != null) foreach (var r in range) Add(r); }
		public InvalidReason[] GetInvalidReasons() { return reasons.ToArray(); }
	}

	/// <summary>Rule: the string property must not be empty.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class StringNotEmptyRuleAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ComponentCategoryAttribute : Attribute
	{
		public ComponentCategoryAttribute(string category) { Category = category; }
		public string Category { get; private set; }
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
