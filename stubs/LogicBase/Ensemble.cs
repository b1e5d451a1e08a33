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

		protected virtual string LoginUser(IData data, string email, string password) { throw new NotImplementedException(); }
		protected virtual string DefaultRelativeWebServiceUrl { get { return string.Empty; } }
		public virtual DataDefinition[] GetAddedData() { return new DataDefinition[0]; }

		protected string GetWebServiceUrl(IData data) { throw new NotImplementedException(); }
		protected string GetSessionID(IData data) { throw new NotImplementedException(); }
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
