/*
 * Serves as the base class for the change management components. Run copies the configured
 * exchange name onto the component's own data service instance and passes that instance to the
 * subclass's DoRun. GetProxy supplies web service proxies: it caches a single proxy and rebuilds
 * it when a different service type is requested. It then points the proxy at that service's
 * relative URL and applies the timeout and optional HTTP proxy settings from the workflow data.
 * LoginUser goes through the Userman service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Web.Services.Protocols;
using LogicBase.Components.Ensemble;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Ensemble.Profile;
using LogicBase.Core.Ensemble.ReportingStorageGateway;
using LogicBase.Core.Ensemble.UserMan;
using LogicBase.Core.Ensemble.WorkflowTasks;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using LogicBase.Framework.PropertyEditing;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [PropertyPageJoin("Configuration", "Storage", "Input", "Output")]
    [ComponentCategory("Alvovio.ServiceDesk.Change Management")]
    public abstract class SimpleChangeProcessComponent : AbstractSinglePathEnsembleComponent
    {
        /// <summary>
        /// Holds the relative URL reported to the base class. GetProxy overwrites it with the
        /// requested service's path just before the full URL is built.
        /// </summary>
        private string _variableWebServiceUrl = "/Userman/Userman.asmx";
        /// <summary>
        /// Maps each supported proxy type to its relative service path; requesting any other type
        /// makes the dictionary lookup in GetProxy throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Type, string> _serviceUrlIndex = new Dictionary<Type, string>();
        /// <summary>
        /// Holds one cached proxy per component, replaced whenever a different proxy type is
        /// requested.
        /// </summary>
        private SoapHttpClientProtocol _proxy;
        private string _exchangeName = "local.orm";

        protected SimpleChangeProcessComponent()
        {
            _serviceUrlIndex.Add(typeof(Userman), "/Userman/Userman.asmx");
            _serviceUrlIndex.Add(typeof(WorkflowTasks), "/WorkflowTasks/WorkflowTasks.asmx");
            _serviceUrlIndex.Add(typeof(ProfileService), "/Profile/ProfileService.asmx");
            _serviceUrlIndex.Add(typeof(ReportingStorageGatewayService), "/Reports/ReportingStorageGatewayService.asmx");
        }

        private readonly ChangeManagementDataService _cmDataService = new ChangeManagementDataService();
        
        #region Parameter Properties
        [Category("Storage")]
        public string ExchangeName
        {
            get { return _exchangeName; }
            set { _exchangeName = value; }
        }
        #endregion

        #region Input/Output Serialization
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
        #endregion

        /// <summary>
        /// The exchange name is copied on every run, so a value changed after construction or read
        /// from the stream reaches the data service.
        /// </summary>
        public override void Run(IData data)
        {
            _cmDataService.ExchangeName = ExchangeName;
            DoRun(_cmDataService, data);
        }

        public abstract void DoRun(ChangeManagementDataService cmDataService, IData data);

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
        /// Order matters here. The relative URL is set first, and the base GetWebServiceUrl is
        /// called afterwards, while DefaultRelativeWebServiceUrl returns the new path. For example,
        /// GetProxy&lt;WorkflowTasks&gt; sets "/WorkflowTasks/WorkflowTasks.asmx" and then builds
        /// the full URL. A later call with a different type discards the cached WorkflowTasks
        /// proxy.
        /// </summary>
        protected T GetProxy<T>(IData data) where T : SoapHttpClientProtocol
        {
            try
            {
                if (_proxy == null || _proxy.GetType() != typeof(T))
                {
                    _proxy = (SoapHttpClientProtocol)Activator.CreateInstance(typeof(T));
                }

                SetWebServiceRelativeUrl(_serviceUrlIndex[typeof(T)]);

                _proxy.Url = GetWebServiceUrl(data);
                _proxy.Timeout = (int)Timeout.GetValue(data);

                if (UseProxy)
                {
                    _proxy.Proxy = new WebProxy((string)ProxyServer.GetValue(data), (int)ProxyPort.GetValue(data));

                    if (UseBasicAuthentication)
                    {
                        _proxy.Proxy.Credentials = new NetworkCredential((string)Auth_UserName.GetValue(data), (string)Auth_Password.GetValue(data));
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
            catch (Exception exc)
            {
                // On any failure the cached proxy is dropped so that the next call builds a new
                // one, and the exception is rethrown.
                _proxy = null;
                throw exc;
            }
        }
    }
}
