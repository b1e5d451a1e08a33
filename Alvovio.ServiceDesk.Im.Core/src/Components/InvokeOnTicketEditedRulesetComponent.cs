/*
 * Asks the incident management web service to run its OnTicketEdited ruleset for one incident
 * session. Run resolves the URL, timeout, optional security token and session ID from the process
 * data. It gets an IncidentManagement proxy from ProxyFactory with that token, sets the proxy's
 * Url and Timeout, then makes the call. The component declares no output data, and errors are
 * logged and rethrown so the process sees the failure. Settings persist through the stream
 * methods, where the token key is optional on read.
 */
using System;
using System.ComponentModel;
using Alvovio.ServiceDesk.Im.Core.IncidentManagementService;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Security;
using LogicBase.Core.Utilities;
using LogicBase.Framework;
using LogicBase.Components.Default.Security;


namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentCategory("Alvovio.ServiceDesk.Incident Management")]
    [LogicBase.Core.Licensing.New.Attributes.ServiceContext("ServiceDesk")]
    [ComponentName("Invoke OnTicketEdited Ruleset On Incident")]
    [LogicBase.Core.PropertySheets.PropertyPageJoin("Configuration", "Connection", "Input", "Output")]
    public class InvokeOnTicketEditedRulesetComponent : AbstractSinglePathProcessComponent
    {
        private VariableOrValueDataType _Url = new VariableOrValueDataType(typeof (String));

        [Category("Connection")]
        [VariableType(typeof(string), false, false)]
        [VariableOrValueNotEmptyRule]
        public VariableOrValueDataType Url
        {
            get { return _Url; }
            set { _Url = value; IsValid(true);}
        }

        private VariableOrValueDataType _securityToken = new VariableOrValueDataType(typeof (ProxySecurityToken));

        [Category("Connection")]
        [VariableType(typeof(ProxySecurityToken))]
        public VariableOrValueDataType SecurityToken
        {
            get { return _securityToken; }
            set { _securityToken = value; IsValid(true);}
        }

        /// <summary>
        /// The timeout starts filled with 10000, which Run passes unchanged to the proxy's Timeout.
        /// </summary>
        private VariableOrValueDataType _Timeout = new VariableOrValueDataType(typeof(int), 10000);

        [VariableType(typeof(int), false, false)]
        [Category("Connection")]
        [VariableOrValueNotEmptyRule]
        public VariableOrValueDataType Timeout
        {
            get { return _Timeout; }
            set { _Timeout = value; IsValid(true);}
        }

        private VariableOrValueDataType _incidentSessionId = new VariableOrValueDataType(typeof (string));

        [VariableOrValueNotEmptyRule]
        [Category("Input")]
        [VariableType(typeof(string), false, false)]
        public VariableOrValueDataType IncidentSessionId
        {
            get { return _incidentSessionId; }
            set { _incidentSessionId = value; IsValid(true);}
        }

        /// <summary>
        /// This returns an empty array, so the override reports no reasons and does not consult the
        /// base class.
        /// </summary>
        protected override InvalidReason[] RunValidation()
        {
            return new InvalidReason[]{};
        }

        public override void WriteToStream(ObjectWriteStream stream)
        {
            base.WriteToStream(stream);
            stream.AddValue("_Url", _Url);
            stream.AddValue("_Timeout", _Timeout);
            // This key uses the property name while the others use field names. ReadFromStream
            // must use exactly the same keys.
            stream.AddValue("IncidentSessionId", IncidentSessionId);
            stream.AddValue("_securityToken", _securityToken);
        }

        public override void ReadFromStream(ObjectReadStream stream)
        {
            base.ReadFromStream(stream);
            _Url = (VariableOrValueDataType)stream.GetValue("_Url", typeof(VariableOrValueDataType));
            _Timeout = (VariableOrValueDataType)stream.GetValue("_Timeout", typeof(VariableOrValueDataType));
            IncidentSessionId = (VariableOrValueDataType)stream.GetValue("IncidentSessionId", typeof(VariableOrValueDataType));
            // The token is optional on read, so a stream lacking "_securityToken" keeps the
            // field's initial value.
            if (stream.ContainsValue("_securityToken"))
                _securityToken = (VariableOrValueDataType)
                    stream.GetValue("_securityToken", typeof(VariableOrValueDataType));
        }

        public override void Run(IData data)
        {
            try
            {
                String sessionId = IncidentSessionId.GetString(data);
                string urlString = (string)this.Url.GetValue(data);
                // The cast throws if the resolved timeout is not an int; that exception is logged
                // and rethrown below.
                int timeout = (int)this.Timeout.GetValue(data);
                ProxySecurityToken securityToken = null;
                // When no token is filled in, null is what goes to ProxyFactory.
                if (_securityToken.IsFilledIn())
                {                
                    securityToken = (ProxySecurityToken) _securityToken.GetValue(data);
                }
                
                IncidentManagement imService = (IncidentManagement) ProxyFactory.GetProxy(typeof (IncidentManagement), securityToken);
                // Url and Timeout are applied after the proxy is created and before the call, so
                // the call uses these values.
                imService.Url = urlString;
                imService.Timeout = timeout;
                imService.InvokeOnTicketEditedRuleset(sessionId);
            }
            catch (Exception e)
            {
                if (IsErrorEnabled)
                {
                    LogError(data, "Exception at Run method with message :" + e.Message);
                }
                // A bare throw keeps the original stack trace and still fails the step after
                // logging, unlike a handler that swallows the error.
                throw;
            }
        }
    }
}
