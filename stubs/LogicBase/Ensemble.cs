// Stand-in for the LogicBase workflow platform (LogicBase.Components.Ensemble): the base of the
// steps that call the Process Manager's web services, so they build and run outside the
// workflow server.
using System;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Framework;

namespace LogicBase.Components.Ensemble
{
	/// <summary>A step with one way out that talks to the Process Manager's web services.</summary>
	[Serializable]
	public abstract class AbstractSinglePathEnsembleComponent : AbstractSinglePathProcessComponent, ISinglePathDataAdded
	{
		protected bool _UseBasicAuthentication;

		public VariableOrValueDataType Timeout { get; set; } = new VariableOrValueDataType(typeof(int), 100000);
		public bool UseProxy { get; set; }
		public VariableOrValueDataType ProxyServer { get; set; } = new VariableOrValueDataType(typeof(string));
		public VariableOrValueDataType ProxyPort { get; set; } = new VariableOrValueDataType(typeof(int));
		public bool UseBasicAuthentication { get { return _UseBasicAuthentication; } set { _UseBasicAuthentication = value; } }
		public VariableOrValueDataType Auth_UserName { get; set; } = new VariableOrValueDataType(typeof(string));
		public VariableOrValueDataType Auth_Password { get; set; } = new VariableOrValueDataType(typeof(string));

		/// <summary>The Process Manager's base address; the services' relative paths are joined to it.</summary>
		public VariableOrValueDataType ServerUrl { get; set; } = new VariableOrValueDataType(typeof(string), "http://localhost/ProcessManager");
		/// <summary>A session to use as it is; while it is not set, the step logs in with LoginEmail and LoginPassword.</summary>
		public VariableOrValueDataType EnsembleSessionID { get; set; } = new VariableOrValueDataType(typeof(string));
		public VariableOrValueDataType LoginEmail { get; set; } = new VariableOrValueDataType(typeof(string));
		public VariableOrValueDataType LoginPassword { get; set; } = new VariableOrValueDataType(typeof(string));

		protected virtual string LoginUser(IData data, string email, string password) { throw new NotImplementedException(); }
		protected virtual string DefaultRelativeWebServiceUrl { get { return string.Empty; } }
		public virtual DataDefinition[] GetAddedData() { return new DataDefinition[0]; }

		protected string GetWebServiceUrl(IData data) { return ServerUrl.GetString(data).TrimEnd('/') + DefaultRelativeWebServiceUrl; }

		protected string GetSessionID(IData data)
		{
			string session = EnsembleSessionID.GetString(data);
			return string.IsNullOrEmpty(session) ? LoginUser(data, LoginEmail.GetString(data), LoginPassword.GetString(data)) : session;
		}

		public override void WriteToStream(ObjectWriteStream stream)
		{
			base.WriteToStream(stream);
			stream.AddValue("Timeout", Timeout);
			stream.AddValue("UseProxy", UseProxy);
			stream.AddValue("ProxyServer", ProxyServer);
			stream.AddValue("ProxyPort", ProxyPort);
			stream.AddValue("UseBasicAuthentication", UseBasicAuthentication);
			stream.AddValue("Auth_UserName", Auth_UserName);
			stream.AddValue("Auth_Password", Auth_Password);
			stream.AddValue("ServerUrl", ServerUrl);
			stream.AddValue("EnsembleSessionID", EnsembleSessionID);
			stream.AddValue("LoginEmail", LoginEmail);
			stream.AddValue("LoginPassword", LoginPassword);
		}

		public override void ReadFromStream(ObjectReadStream stream)
		{
			base.ReadFromStream(stream);
			Timeout = stream.GetValue<VariableOrValueDataType>("Timeout");
			UseProxy = stream.GetBoolean("UseProxy");
			ProxyServer = stream.GetValue<VariableOrValueDataType>("ProxyServer");
			ProxyPort = stream.GetValue<VariableOrValueDataType>("ProxyPort");
			UseBasicAuthentication = stream.GetBoolean("UseBasicAuthentication");
			Auth_UserName = stream.GetValue<VariableOrValueDataType>("Auth_UserName");
			Auth_Password = stream.GetValue<VariableOrValueDataType>("Auth_Password");
			ServerUrl = stream.GetValue<VariableOrValueDataType>("ServerUrl");
			EnsembleSessionID = stream.GetValue<VariableOrValueDataType>("EnsembleSessionID");
			LoginEmail = stream.GetValue<VariableOrValueDataType>("LoginEmail");
			LoginPassword = stream.GetValue<VariableOrValueDataType>("LoginPassword");
		}
	}

	/// <summary>A step with several ways out; Run returns the name of the way taken.</summary>
	[Serializable]
	public abstract class AbstractMultiPathEnsembleComponent : IStorable
	{
		public abstract string Run(IData data);

		public virtual void ReadFromStream(ObjectReadStream stream) { }
		public virtual void WriteToStream(ObjectWriteStream stream) { }
	}
}
