// Stand-in for the LogicBase workflow platform (LogicBase.Core.Data and .DataTypes): the
// variable bag, data definitions, data handlers and the value-or-variable holder.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;

namespace LogicBase.Core.Data
{
	/// <summary>The workflow's variables, read and written by name.</summary>
	public interface IData
	{
		object this[string name] { get; set; }
	}

	/// <summary>The variable bag the host hands to each step it runs.</summary>
	[Serializable]
	public class WorkflowData : IData
	{
		private readonly Dictionary<string, object> variables = new Dictionary<string, object>();

		/// <summary>The value of a variable, or null when it is not set.</summary>
		public object this[string name]
		{
			get { object value; return variables.TryGetValue(name, out value) ? value : null; }
			set { variables[name] = value; }
		}

		public IEnumerable<string> Names { get { return variables.Keys; } }
	}

	/// <summary>A variable a step declares.</summary>
	public class DataDefinition
	{
		public DataDefinition(string name, Type type) { }
		public DataDefinition(string name, Type type, bool isArray) { }
		public DataDefinition(string name, Type type, bool isArray, bool canBeNull) { }
	}

	public class DataDefinitionCollection
	{
		private readonly List<DataDefinition> definitions = new List<DataDefinition>();
		public void Add(DataDefinition definition) { definitions.Add(definition); }
		public DataDefinition[] Definitions { get { return definitions.ToArray(); } }
	}

	/// <summary>The handler of one workflow data type.</summary>
	public interface IDataHandler { }

	/// <summary>Marks a handler whose type may be held in arrays.</summary>
	public interface IMultipleValueDataHandler { }

	public abstract class AbstractDataHandler : IDataHandler
	{
		public abstract Type DataType { get; }
		public abstract object CreateNew(bool array);
		protected abstract bool CanConvertFrom(Type type);
	}

	/// <summary>Applied to an assembly, lists the data types it gives the workflow engine.</summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public abstract class DataHandlersAttribute : Attribute
	{
		public abstract IDataHandler[] DataHandlers { get; }

		public class MultipleValueDataHandler : IDataHandler, IMultipleValueDataHandler
		{
			public MultipleValueDataHandler(Type type) { }
		}

		public class EnumValueDataHandler : IDataHandler
		{
			public EnumValueDataHandler(Type type) { }
		}
	}
}

namespace LogicBase.Core.Data.DataTypes
{
	using LogicBase.Core.Data;

	/// <summary>A step input that holds either a literal value or the name of a variable.</summary>
	[Serializable]
	public class VariableOrValueDataType
	{
		public VariableOrValueDataType(Type type) { DataType = type; }
		public VariableOrValueDataType(Type type, object defaultValue) : this(type) { DefaultValue = defaultValue; }

		public Type DataType { get; private set; }
		/// <summary>The literal value; used when no variable is named.</summary>
		public object Value { get; set; }
		/// <summary>The variable to read at run time.</summary>
		public string VariableName { get; set; }
		/// <summary>The designer's default, used while neither a value nor a variable is set.</summary>
		public object DefaultValue { get; set; }

		public bool IsFilledIn()
		{
			return !string.IsNullOrEmpty(VariableName) || (Value ?? DefaultValue) != null;
		}

		/// <summary>The variable's current value or the literal, converted to DataType; null when unset.</summary>
		public object GetValue(IData data)
		{
			object value = string.IsNullOrEmpty(VariableName) ? (Value ?? DefaultValue) : data[VariableName];
			if (value == null || DataType.IsInstanceOfType(value)) return value;
			if (DataType.IsEnum)
				return value is string ? Enum.Parse(DataType, (string)value, true) : Enum.ToObject(DataType, value);
			if (DataType == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
			if (value is IConvertible) return Convert.ChangeType(value, DataType, CultureInfo.InvariantCulture);
			return value;
		}

		public T GetValue<T>(IData data)
		{
			object value = GetValue(data);
			if (value == null) return default(T);
			if (value is T) return (T)value;
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}

		public string GetString(IData data)
		{
			object value = GetValue(data);
			return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>A file held in a workflow variable.</summary>
	[Serializable]
	public class FileDataType { }
}

namespace LogicBase.Core.Data.TypeEditors
{
	/// <summary>Designer editor for variable names (design time only).</summary>
	public class VariableTypeEditor : UITypeEditor { }

	/// <summary>Designer list of complex types (design time only).</summary>
	public class ComplexTypeListTypeConverter : TypeConverter { }
}
