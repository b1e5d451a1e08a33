// Stand-in for the workflow platform's help-desk, notification-server and dynamic web-service
// parts (Alvovio.Workflow.*, LogicBase.Core.Connections, LogicBase.Core.Components.Specialized),
// so the project's components build and run outside the workflow server.
using System;
using System.Collections.Generic;
using System.Data;
using LogicBase.Core;
using LogicBase.Core.Data;

namespace Alvovio.Workflow.Core
{
	public static class Constants
	{
		/// <summary>Name of the HD6 help-desk web service.</summary>
		public const string HelpdeskWS = "HelpdeskWS";
	}

	/// <summary>An HD6 work item.</summary>
	[Serializable]
	public class WorkItemDataType { }
}

namespace Alvovio.Workflow.Core.HelpdeskWS
{
	/// <summary>The HD6 help-desk web service.</summary>
	public class WebService
	{
		public DataSet ExecuteQuery(string sql, int maxRows) { throw new NotImplementedException(); }
	}
}

namespace Alvovio.Workflow.Components.ServiceDesk
{
	/// <summary>A step that talks to the HD6 help desk.</summary>
	[Serializable]
	public abstract class AbstractAltirisComponent : AbstractSinglePathProcessComponent
	{
		protected object GetWebService(string name, IData data) { throw new NotImplementedException(); }
	}
}

namespace Alvovio.Workflow.Core.NS
{
	/// <summary>The connector to the notification server.</summary>
	public class NotificationServerConnector
	{
		public List<ConnectionProfile> ListConnectionProfiles() { throw new NotImplementedException(); }
	}

	public class ConnectionProfile
	{
		public bool IsDefault { get; set; }
		public string EndpointAddress { get; set; }
	}
}

namespace LogicBase.Core.Connections
{
	using Alvovio.Workflow.Core.NS;

	public static class RemoteServerManager
	{
		public static NotificationServerConnector GetConnector(Type connectorType) { throw new NotImplementedException(); }
	}
}

namespace LogicBase.Core.Components.Specialized
{
	/// <summary>A web-service method described at run time.</summary>
	public class DynamicWebMethod
	{
		public DynamicWebMethod(string name) { Name = name; }
		public string Name { get; private set; }
		public void AddParameter(string name, Type type) { throw new NotImplementedException(); }
	}

	/// <summary>Calls a web service whose methods are described at run time.</summary>
	public class DynamicProxy
	{
		public DynamicProxy(string url) { Url = url; }
		public string Url { get; private set; }
		public void AddMethod(DynamicWebMethod method) { throw new NotImplementedException(); }
		public object InvokeMethod(string name, params object[] args) { throw new NotImplementedException(); }
	}
}
