/*
 * Abstract base for the incident management workflow components. Run copies the configured
 * ExchangeName onto this component's IncidentManagementDataService and passes it to the subclass's
 * DoRun. GetProxy builds or reuses one SOAP proxy at a time. It looks up the proxy type's relative
 * URL in a table filled by the constructor and stores it as the value DefaultRelativeWebServiceUrl
 * returns, so that is set before GetWebServiceUrl builds the address. It then applies timeout,
 * HTTP proxy and credential settings read from the run's data.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Web.Services.Protocols;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.PropertySheets;
using LogicBase.Core.Data.EditableException;
using LogicBase.Core.SpecializedWebServices.WebServiceProxies.MessageIDMappingService;
using LogicBase.Core.Validation;
using LogicBase.Framework;
using LogicBase.Framework.Expressions;
using LogicBase.Framework.PropertyEditing;
using LogicBase.Components.Ensemble;
using LogicBase.Core.Ensemble.UserMan;
using LogicBase.Core.Ensemble.WorkflowTasks;
using LogicBase.Core.Ensemble;
using LogicBase.Ensemble.Core;

using Alvovio.ServiceDesk.Im.Core.DataTypes;

using Task=LogicBase.Core.Ensemble.WorkflowTasks.Task;
using Alvovio.ProcessManager.WebServiceProxies.RulesDataService;

#endregion

namespace Alvovio.ServiceDesk.Im.Core.Components
{
  [PropertyPageJoin("Configuration", "Storage", "Input", "Output")]
  [ComponentCategory("Alvovio.ServiceDesk.Incident Management")]
  public abstract class IncidentProcessComponent : AbstractSinglePathEnsembleComponent
  {
    public abstract void DoRun(IncidentManagementDataService imDataService, IData data);

    /// <summary>
    /// Maps each supported proxy type to its relative service path. GetProxy throws for a type that
    /// is not listed here.
    /// </summary>
    private readonly Dictionary<Type,string> _serviceUrlIndex = new Dictionary<Type, string>();

    protected IncidentProcessComponent()
    {
        _serviceUrlIndex.Add(typeof(Userman), "/Userman/Userman.asmx");
        _serviceUrlIndex.Add(typeof(WorkflowTasks), "/WorkflowTasks/WorkflowTasks.asmx");
        _serviceUrlIndex.Add(typeof(LogicBase.Core.Ensemble.Profile.ProfileService), "/Profile/ProfileService.asmx");
        _serviceUrlIndex.Add(typeof(LogicBase.Core.Ensemble.ReportingStorageGateway.ReportingStorageGatewayService), "/Reports/ReportingStorageGatewayService.asmx");
        _serviceUrlIndex.Add(typeof(RulesDataService), "/RulesEngine/RulesDataService.asmx");

    }

    #region Storage Properties
    /// <summary>
    /// Starts at the Userman path. After that it holds the path of whichever proxy type GetProxy
    /// prepared last.
    /// </summary>
    private string _variableWebServiceUrl = "/Userman/Userman.asmx";

    [Category("Storage")]
    public string ExchangeName
    {
      get { return _exchangeName; }
      set { _exchangeName = value;}
    }
    #endregion
    
    private string _exchangeName = "local.orm";
    
    private readonly IncidentManagementDataService _imDataService = new IncidentManagementDataService();
    
    #region ISinglePathActivity Members
    public override void WriteToStream(ObjectWriteStream info)
    {
      base.WriteToStream(info);
      info.AddValue("ExchangeName", ExchangeName);
    }
    
    public override void ReadFromStream(ObjectReadStream info)
    {
      base.ReadFromStream(info);
      ExchangeName = info.GetString("ExchangeName");
    }
    
    /// <summary>
    /// Each run first copies the exchange name onto the data service, so DoRun always uses the
    /// current setting.
    /// </summary>
    public override void Run(IData data)
    {
      _imDataService.ExchangeName = ExchangeName;
      DoRun(_imDataService, data);
    }
    #endregion

    /// <summary>
    /// Signs in through the Userman service, using the same proxy setup as every other call.
    /// </summary>
    protected override string LoginUser(IData data, string email, string password)
    {
        return GetProxy<Userman>(data).LoginUser(email, password);
    }

    protected override string DefaultRelativeWebServiceUrl
    {
        get { return _variableWebServiceUrl; }
    }

    private void SetWebServiceRelativeUrl(string url)
    {
        _variableWebServiceUrl = url;
    }
    /// <summary>
    /// Only one proxy is cached. Asking for a different type than last time replaces it, while
    /// asking for the same type reuses the instance with its URL and settings reapplied.
    /// </summary>
    protected T GetProxy<T>(IData data) where T : SoapHttpClientProtocol
    {
        try
        {
            if (_proxy == null || _proxy.GetType() != typeof(T))
            {
                _proxy = (T) Activator.CreateInstance(typeof (T));
            }

            // The relative URL must be set before GetWebServiceUrl runs, so that
            // DefaultRelativeWebServiceUrl reports the path for T.
            SetWebServiceRelativeUrl(_serviceUrlIndex[typeof(T)]);

            _proxy.Url = GetWebServiceUrl(data);

            // The timeout and port values from the data are cast to int, so they must hold
            // integers.
            _proxy.Timeout = (int)Timeout.GetValue(data);
            if (UseProxy)
            {
                // Credentials are attached only when both the proxy and basic authentication are
                // enabled.
                _proxy.Proxy = new WebProxy(
                  (string)ProxyServer.GetValue(data),
                  (int)ProxyPort.GetValue(data));
                if (UseBasicAuthentication)
                {
                    _proxy.Proxy.Credentials = new NetworkCredential(
                      (string)Auth_UserName.GetValue(data)
                      , (string)Auth_Password.GetValue(data));
                }
                if (IsDebugEnabled)
                {
                    LogDebug(data, "using HTTP Proxy");
                    if (_UseBasicAuthentication)
                        LogDebug(data, "using HTTP Proxy Basic Authentication");
                }
            }

            return (T)_proxy;
        }
        catch (Exception e)
        {
            // Any failure, including a type missing from the URL table, drops the cached proxy so
            // the next call builds a new one.
            _proxy = null;
            throw e;
        }
    }
    /// <summary>
    /// Shared by every GetProxy call on this component instance.
    /// </summary>
    private SoapHttpClientProtocol _proxy;

  }
}
