// Stand-in for the LogicBase workflow platform (LogicBase.Core): the component base and the
// attributes the project's components use, so they build and run outside the workflow server.
using System;
using System.Diagnostics;
using System.Reflection;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Framework;

namespace LogicBase.Core
{
	/// <summary>A workflow step with one way out: the engine restores it, then calls Run.</summary>
	[Serializable]
	public abstract class AbstractSinglePathProcessComponent : IStorable, IValidWithNofication
	{
		public abstract void Run(IData data);

		public virtual void ReadFromStream(ObjectReadStream stream) { }
		public virtual void WriteToStream(ObjectWriteStream stream) { }

		protected virtual InvalidReason[] RunValidation() { return new InvalidReason[0]; }

		public bool IsValid() { return IsValid(false); }

		/// <summary>Checks the rule attributes of the properties and RunValidation.</summary>
		public bool IsValid(bool notify)
		{
			var reasons = new InvalidReasonsList();
			foreach (PropertyInfo property in GetType().GetProperties())
			{
				bool stringRule = property.IsDefined(typeof(StringNotEmptyRuleAttribute), true);
				bool valueRule = property.IsDefined(typeof(VariableOrValueNotEmptyRuleAttribute), true);
				bool nullRule = property.IsDefined(typeof(NullValueRuleAttribute), true);
				if (!stringRule && !valueRule && !nullRule) continue;
				object value = property.GetValue(this, null);
				bool broken = (nullRule && value == null)
					|| (stringRule && string.IsNullOrEmpty(value as string))
					|| (valueRule && !(value is VariableOrValueDataType && ((VariableOrValueDataType)value).IsFilledIn()));
				if (broken)
					reasons.Add(new InvalidReason(this, property.Name + " must be set", property.Name));
			}
			try { reasons.AddRange(RunValidation()); }
			catch (Exception ex) { reasons.Add(new InvalidReason(this, ex.Message)); }
			return reasons.GetInvalidReasons().Length == 0;
		}

		public bool IsDebugEnabled { get { return true; } }
		public bool IsErrorEnabled { get { return true; } }

		public void LogDebug(IData data, string message) { Trace.WriteLine(message, "DEBUG " + GetType().Name); }
		public void LogError(IData data, string message) { Trace.WriteLine(message, "ERROR " + GetType().Name); }
		public void LogError(IData data, Exception ex) { LogError(data, ex.ToString()); }
		public void LogError(IData data, Exception ex, string message) { LogError(data, message + ": " + ex); }
	}

	/// <summary>A step that declares the variables it writes.</summary>
	public interface ISinglePathDataAdded
	{
		DataDefinition[] GetAddedData();
	}

	public interface ISinglePathComponent { }

	/// <summary>How a SQL step takes part in a transaction the workflow began.</summary>
	public enum TransactionParticipation
	{
		/// <summary>Own connection, no transaction.</summary>
		NOT_REQUIRED = 0,
		NEVER = 0,
		NotSupported = 0,
		/// <summary>Join the workflow's transaction, else begin an own one.</summary>
		SUPPORTED = 1,
		/// <summary>The workflow's transaction must be there.</summary>
		REQUIRED = 2,
		Required = 2,
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class VariableTypeAttribute : Attribute
	{
		public VariableTypeAttribute(Type type) { }
		public VariableTypeAttribute(Type type, bool isArray) { }
		public VariableTypeAttribute(Type type, bool isArray, bool isOutputVariableName) { }
		public VariableTypeAttribute(string typePropertyName, bool isArray, bool isOutputVariableName) { }

		public bool New { get; set; }
	}

	/// <summary>Rule: the VariableOrValueDataType property must hold a value or a variable.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class VariableOrValueNotEmptyRuleAttribute : Attribute { }

	/// <summary>Rule: the property must not be null.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class NullValueRuleAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ComponentNameAttribute : Attribute
	{
		public ComponentNameAttribute(string name) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class VirtuosoComponentDescriptionAttribute : Attribute
	{
		public VirtuosoComponentDescriptionAttribute() { }
		public VirtuosoComponentDescriptionAttribute(string description, string displayName) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class DatabaseDriverDeploymentAttribute : Attribute
	{
		public DatabaseDriverDeploymentAttribute(string driverInfoTypeName) { }
	}
}
