// Stand-in for the LogicBase workflow platform (LogicBase.Core.Utilities, .PropertySheets,
// .Security, .Licensing and LogicBase.Components.Default.Security): helpers and designer
// attributes the project's components use, so they build and run outside the workflow server.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Web.Services.Protocols;
using LogicBase.Core.Security;

namespace LogicBase.Core.Utilities
{
	/// <summary>Tells designer code from run-time code.</summary>
	public static class DesignMode
	{
		/// <summary>True only inside the workflow designer; a host running steps leaves it false.</summary>
		public static bool IsInDesignMode { get; }
	}

	/// <summary>Values a workflow keeps for the thread that runs it, such as an open transaction.</summary>
	public class ThreadDataHolder
	{
		[ThreadStatic] private static ThreadDataHolder instance;
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static ThreadDataHolder GetInstance() { return instance ?? (instance = new ThreadDataHolder()); }

		/// <summary>The value under the key, or null when there is none.</summary>
		public object this[string key]
		{
			get { object value; return values.TryGetValue(key, out value) ? value : null; }
			set { if (value == null) values.Remove(key); else values[key] = value; }
		}
	}

	/// <summary>Keys under which a workflow's transaction step leaves its connection and transaction.</summary>
	public static class Constants
	{
		public const string CONNECTION_PREFIX = "LogicBase.Connection:";
		public const string TRANSACTION_PREFIX = "LogicBase.Transaction:";
	}

	/// <summary>How a web-service parameter of a step gets its value.</summary>
	public enum WebParamUsageType { Variable, Valued, Ignore }

	public static class ProxyFactory
	{
		/// <summary>Creates a web-service proxy of the type and applies the security token (null: none).</summary>
		public static object GetProxy(Type proxyType, IProxySecurityProvider token)
		{
			var proxy = (SoapHttpClientProtocol)Activator.CreateInstance(proxyType);
			if (token != null) token.SetAuthentication(proxy);
			return proxy;
		}
	}
}

namespace LogicBase.Core.Utilities.PropertySheets
{
	public enum BoolConditionalHideType
	{
		/// <summary>Shown while the named bool is true.</summary>
		VISIBLE_WHEN_TRUE = 0,
		HideWhenFalse = 0,
		Hidden = 0,
		/// <summary>Shown while the named bool is false.</summary>
		Inverted = 1,
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class BoolConditionalHideAttribute : Attribute
	{
		public BoolConditionalHideAttribute(string boolPropertyName, BoolConditionalHideType type) { }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class HideIfValueIsAttribute : Attribute
	{
		public HideIfValueIsAttribute(string propertyName, object value) { }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class PropertyEditorAttribute : Attribute
	{
		public PropertyEditorAttribute(Type editorType) { }
	}

	/// <summary>Designer editor showing an enum as radio buttons (design time only).</summary>
	public class RadioButtonGroup { }
}

namespace LogicBase.Core.PropertySheets
{
	[AttributeUsage(AttributeTargets.Class)]
	public class PropertyPageJoinAttribute : Attribute
	{
		public PropertyPageJoinAttribute(string page, params string[] joinedPages) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class PropertyPageOrderAttribute : Attribute
	{
		public PropertyPageOrderAttribute(params string[] pages) { }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class PropertyIndexAttribute : Attribute
	{
		public PropertyIndexAttribute(int index) { }
	}
}

namespace LogicBase.Core.Security
{
	/// <summary>Gives a web-service proxy or a database connection the identity of a token.</summary>
	public interface IProxySecurityProvider
	{
		void SetAuthentication(SoapHttpClientProtocol proxy);
		void SetAuthentication(IDbConnection connection);
	}
}

namespace LogicBase.Components.Default.Security
{
	/// <summary>Credentials a step passes on to the services and databases it calls.</summary>
	[Serializable]
	public class ProxySecurityToken : IProxySecurityProvider
	{
		public string UserName { get; set; }
		public string Password { get; set; }
		public string Domain { get; set; }

		public IProxySecurityProvider SecurityProvider { get { return this; } }

		public void SetAuthentication(SoapHttpClientProtocol proxy)
		{
			if (!string.IsNullOrEmpty(UserName)) proxy.Credentials = new NetworkCredential(UserName, Password, Domain);
		}

		/// <summary>Makes the unopened connection log in as this token's user.</summary>
		public void SetAuthentication(IDbConnection connection)
		{
			if (string.IsNullOrEmpty(UserName)) return;
			var builder = new SqlConnectionStringBuilder(connection.ConnectionString);
			builder.IntegratedSecurity = false;
			builder.UserID = UserName;
			builder.Password = Password;
			connection.ConnectionString = builder.ConnectionString;
		}
	}
}

namespace LogicBase.Core.Licensing.New
{
	public enum ServiceContextType { ServiceDesk }
}

namespace LogicBase.Core.Licensing.New.Attributes
{
	using LogicBase.Core.Licensing.New;

	[AttributeUsage(AttributeTargets.Class)]
	public class ServiceContextAttribute : Attribute
	{
		public ServiceContextAttribute(string context) { }
		public ServiceContextAttribute(ServiceContextType context) { }
	}
}
