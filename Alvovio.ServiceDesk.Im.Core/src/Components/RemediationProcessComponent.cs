/*
 * Serves as the base for remediation components. It supplies a RemediationDataService bound to the
 * configured exchange and builds SOAP proxies to the platform's web services. The constructor maps
 * each supported proxy type to a relative service path. GetProxy looks up the requested type,
 * records that path so that DefaultRelativeWebServiceUrl returns it, then fills the proxy's URL,
 * timeout and optional HTTP proxy settings from the inherited connection properties. LoginUser
 * uses GetProxy to call the user management service, and Run sets the exchange name before calling
 * the subclass's DoRun.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Web.Services.Protocols;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.Routing.XPath;
using LogicBase.Core.Ensemble.UserMan;
using LogicBase.Core.Licensing.New.Attributes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.Workflow.Core;
using LogicBase.Core.Ensemble.WorkflowTasks;
using LogicBase.Core.Ensemble.Profile;
using LogicBase.Core.Ensemble.ReportingStorageGateway;
using Alvovio.ServiceDesk.Im.Core.Properties;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [PropertyPageJoin("Configuration", "Storage", "Input", "Output")]
    [ComponentCategory("Alvovio.ServiceDesk.Remediation")]
    public abstract class RemediationProcessComponent : LogicBase.Components.Ensemble.AbstractSinglePathEnsembleComponent
    {
        #region Constructor/Destructors
        protected RemediationProcessComponent()
        {
            // Only these four types can be requested from GetProxy; any other type fails the
            // dictionary lookup with a KeyNotFoundException.
            _serviceUrlIndex.Add(typeof(Userman), "/Userman/Userman.asmx");
            _serviceUrlIndex.Add(typeof(WorkflowTasks), "/WorkflowTasks/WorkflowTasks.asmx");
            _serviceUrlIndex.Add(typeof(ProfileService), "/Profile/ProfileService.asmx");
            _serviceUrlIndex.Add(typeof(ReportingStorageGatewayService), "/Reports/ReportingStorageGatewayService.asmx");
        }
        #endregion

        #region Members
        /// <summary>
        /// Holds a single cached proxy; GetProxy reuses it when the requested type is the same and
        /// replaces it when the type differs.
        /// </summary>
        private SoapHttpClientProtocol _proxy = null;
        private readonly Dictionary<Type, string> _serviceUrlIndex = new Dictionary<Type, string>();
        /// <summary>
        /// Starts at the user management path, which is also what DefaultRelativeWebServiceUrl
        /// returns until GetProxy switches it.
        /// </summary>
        private string _variableWebServiceUrl = "/Userman/Userman.asmx";
        private string _exchangeName = "local.orm";
        private readonly RemediationDataService _rDataService = new RemediationDataService();
        #endregion

        #region Properties
        [Category("Storage")]
        public string ExchangeName
        {
            get { return _exchangeName; }
            set { _exchangeName = value; }
        }
        #endregion

        #region Methods
        public abstract void DoRun(RemediationDataService rDataService, IData data);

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

        public override void Run(IData data)
        {
            // The shared data service is given the current exchange name on each run, before the
            // subclass uses it.
            _rDataService.ExchangeName = ExchangeName;
            DoRun(_rDataService, data);
        }

        protected override string LoginUser(IData data, string email, string password)
        {
            var userman = GetProxy<Userman>(data);
            return userman.LoginUser(email, password);
        }

        protected override string DefaultRelativeWebServiceUrl
        {
            get { return _variableWebServiceUrl; }
        }

        private void SetWebServiceRelativeUrl(string url)
        {
            _variableWebServiceUrl = url;
        }

        protected T GetProxy<T>(IData data) where T : SoapHttpClientProtocol
        {
            try
            {
                // Example: asking for WorkflowTasks after Userman creates a new WorkflowTasks
                // proxy, while asking for Userman twice in a row reuses the first one.
                if (_proxy == null || _proxy.GetType() != typeof(T))
                {
                    _proxy = (SoapHttpClientProtocol)Activator.CreateInstance(typeof(T));
                }
                // Recorded first, so DefaultRelativeWebServiceUrl returns this type's path from
                // here on, including during the GetWebServiceUrl call that follows.
                SetWebServiceRelativeUrl(_serviceUrlIndex[typeof(T)]);
                _proxy.Url = GetWebServiceUrl(data);
                // URL, timeout and proxy settings are applied again on every call, so a reused
                // proxy picks up the values from the current data.
                _proxy.Timeout = (int)Timeout.GetValue(data);
                if (UseProxy)
                {
                    // Host and port come from the inherited proxy properties, resolved against the
                    // data; credentials are added only when basic authentication is also turned
                    // on.
                    _proxy.Proxy = new WebProxy((string)ProxyServer.GetValue(data), (int)ProxyPort.GetValue(data));
                    if (UseBasicAuthentication)
                    {
                        _proxy.Proxy.Credentials = new NetworkCredential((string)Auth_UserName.GetValue(data), (string)Auth_Password.GetValue(data));
                    }
                    if (IsDebugEnabled)
                    {
                        LogDebug(data, "using HTTP Proxy");
                        if (_UseBasicAuthentication) LogDebug(data, "using HTTP Proxy Basic Authentication");
                    }
                }
                return (T)_proxy;
            }
            catch (Exception e)
            {
                // Clearing the cache on any failure makes the next call build a fresh proxy
                // instead of reusing one that may be only partly configured.
                _proxy = null;
                throw e;
            }
        }
        #endregion
    }
}
