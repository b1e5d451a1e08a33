// Stand-in for the workflow platform's help-desk, notification-server and dynamic web-service
// parts (Alvovio.Workflow.*, LogicBase.Core.Connections, LogicBase.Core.Components.Specialized),
// so the project's components build and run outside the workflow server.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using LogicBase.Core;
using LogicBase.Core.Data;

namespace Alvovio.Workflow.Core
{
	public static class Constants
	{
		/// <summary>Name of the HD6 help-desk web service.</summary>
		public const string HelpdeskWS = "HelpdeskWS";
	}
}

namespace Alvovio.Workflow.Core.HelpdeskWS
{
	/// <summary>The HD6 help-desk web service: runs SQL on the HD6 database named "hd6" in the host's connectionStrings.</summary>
	public class WebService
	{
		public DataSet ExecuteQuery(string sql, int maxRows)
		{
			var result = new DataSet();
			using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["hd6"].ConnectionString))
			using (var adapter = new SqlDataAdapter(sql, connection))
				adapter.Fill(result, 0, maxRows, "Table");
			return result;
		}
	}
}

namespace Alvovio.Workflow.Components.ServiceDesk
{
	/// <summary>A step that talks to the HD6 help desk.</summary>
	[Serializable]
	public abstract class AbstractAltirisComponent : AbstractSinglePathProcessComponent
	{
		protected object GetWebService(string name, IData data)
		{
			return new Alvovio.Workflow.Core.HelpdeskWS.WebService();
		}
	}
}

namespace Alvovio.Workflow.Core.NS
{
	/// <summary>The connector to the notification server.</summary>
	public class NotificationServerConnector
	{
		/// <summary>
		/// The profiles in the host's appSettings: each key "NotificationServerProfile:NAME" gives a
		/// profile's endpoint address; the key "DefaultNotificationServerProfile" names the default.
		/// </summary>
		public List<ConnectionProfile> ListConnectionProfiles()
		{
			const string prefix = "NotificationServerProfile:";
			string defaultName = ConfigurationManager.AppSettings["DefaultNotificationServerProfile"];
			var profiles = new List<ConnectionProfile>();
			foreach (string key in ConfigurationManager.AppSettings.AllKeys)
			{
				if (!key.StartsWith(prefix, StringComparison.Ordinal)) continue;
				profiles.Add(new ConnectionProfile
				{
					EndpointAddress = ConfigurationManager.AppSettings[key],
					IsDefault = key.Substring(prefix.Length) == defaultName,
				});
			}
			return profiles;
		}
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
		public static NotificationServerConnector GetConnector(Type connectorType) { return new NotificationServerConnector(); }
	}
}

namespace LogicBase.Core.Components.Specialized
{
	/// <summary>A web-service method described at run time.</summary>
	public class DynamicWebMethod
	{
		internal readonly List<string> Parameters = new List<string>();

		public DynamicWebMethod(string name) { Name = name; }
		public string Name { get; private set; }
		public void AddParameter(string name, Type type) { Parameters.Add(name); }
	}

	/// <summary>
	/// Calls a web service whose methods are described at run time: a SOAP 1.1 document/literal
	/// call in the namespace "http://tempuri.org/", the arguments in the order of the parameters.
	/// </summary>
	public class DynamicProxy
	{
		private const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		private const string Namespace = "http://tempuri.org/";
		private readonly Dictionary<string, DynamicWebMethod> methods = new Dictionary<string, DynamicWebMethod>();

		public DynamicProxy(string url) { Url = url; }
		public string Url { get; private set; }
		public void AddMethod(DynamicWebMethod method) { methods[method.Name] = method; }

		/// <summary>Returns the text of the first element in the response, or null; a SOAP fault is thrown as a SoapException.</summary>
		public object InvokeMethod(string name, params object[] args)
		{
			DynamicWebMethod method = methods[name];
			var body = new MemoryStream();
			using (XmlWriter writer = XmlWriter.Create(body, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
			{
				writer.WriteStartElement("soap", "Envelope", Soap);
				writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
				writer.WriteStartElement("Body", Soap);
				writer.WriteStartElement(name, Namespace);
				for (int i = 0; i < method.Parameters.Count; i++)
				{
					writer.WriteStartElement(method.Parameters[i], Namespace);
					if (args[i] == null) writer.WriteAttributeString("nil", "http://www.w3.org/2001/XMLSchema-instance", "true");
					else writer.WriteString(Convert.ToString(args[i], CultureInfo.InvariantCulture));
					writer.WriteEndElement();
				}
				writer.WriteEndDocument();
			}

			var request = (HttpWebRequest)WebRequest.Create(Url);
			request.Method = "POST";
			request.ContentType = "text/xml; charset=utf-8";
			request.Headers["SOAPAction"] = "\"" + Namespace + name + "\"";
			byte[] bytes = body.ToArray();
			request.ContentLength = bytes.Length;
			using (Stream stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);

			var answer = new XmlDocument();
			try
			{
				using (WebResponse response = request.GetResponse())
				using (Stream stream = response.GetResponseStream())
					answer.Load(stream);
			}
			catch (WebException ex) when (ex.Response != null)
			{
				using (Stream stream = ex.Response.GetResponseStream())
				{
					try { answer.Load(stream); }
					catch (XmlException) { throw ex; }
				}
				var names = new XmlNamespaceManager(answer.NameTable);
				names.AddNamespace("soap", Soap);
				XmlNode fault = answer.SelectSingleNode("/soap:Envelope/soap:Body/soap:Fault", names);
				if (fault == null) throw;
				XmlNode code = fault.SelectSingleNode("faultcode");
				XmlNode text = fault.SelectSingleNode("faultstring");
				throw new SoapException(text == null ? ex.Message : text.InnerText,
					new XmlQualifiedName(code == null ? "Server" : code.InnerText.Substring(code.InnerText.IndexOf(':') + 1), Soap));
			}
			XmlNode result = answer.DocumentElement.SelectSingleNode("*[local-name()='Body']/*/*");
			return result == null ? null : result.InnerText;
		}
	}
}
