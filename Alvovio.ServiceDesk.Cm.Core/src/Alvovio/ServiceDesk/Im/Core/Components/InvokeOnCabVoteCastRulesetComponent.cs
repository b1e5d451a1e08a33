/*
 * Reads a change-management service URL, a timeout, an optional security token and a CabVote from
 * the process data, then calls InvokeOnCabVoteCastRuleset on a ChangeManagement proxy with that
 * vote. Each property setter stores the new value and then calls IsValid(true). WriteToStream and
 * ReadFromStream persist the same four settings under matching string keys. The security-token key
 * is read only when it is present, so stored data without it still loads and keeps the empty
 * default. Any failure in Run is logged when error logging is enabled and then rethrown, so the
 * caller still sees the failure.
 */
using System;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core.ChangeManagementSimple;
using Alvovio.ServiceDesk.Im.Core;
using LogicBase.Components.Default.Security;
using LogicBase.Core.Utilities;
using LogicBase.Core.Security;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using LogicBase.Core.Licensing.New.Attributes;
using System.ComponentModel;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentCategory("Alvovio.ServiceDesk.Change Management"),
     PropertyPageJoin("Configuration", new[] { "Connection", "Input", "Output" }),
     ServiceContext("ServiceDesk"), 
     ComponentName("Invoke OnCabVoteCast Ruleset On Change")]
    public class InvokeOnCabVoteCastRulesetComponent : AbstractSinglePathProcessComponent
    {

        // Required input. It is resolved as a string in Run and assigned unchanged to the proxy's
        // Url.
        [Category("Connection")]
        [VariableOrValueNotEmptyRule]
        [VariableType(typeof(string), false, false)]
        public VariableOrValueDataType Url
        {
            get { return _Url; }
            set
            {
                _Url = value;
                IsValid(true);
            }
        }
        VariableOrValueDataType _Url = new VariableOrValueDataType(typeof(string));

        // Optional, with no not-empty rule. Run resolves it only when IsFilledIn() is true and
        // otherwise passes a null token to the proxy factory.
        [Category("Connection")]
        [VariableType(typeof(ProxySecurityToken))]
        public VariableOrValueDataType SecurityToken
        {
            get { return _securityToken; }
            set
            {
                _securityToken = value;
                IsValid(true);
            }
        }
        VariableOrValueDataType _securityToken = new VariableOrValueDataType(typeof(ProxySecurityToken));

        [Category("Connection")]
        [VariableOrValueNotEmptyRule]
        [VariableType(typeof(int), false, false)]
        public VariableOrValueDataType Timeout
        {
            get { return _Timeout; }
            set
            {
                _Timeout = value;
                IsValid(true);
            }
        }
        // Defaults to 10000. Run casts the resolved value to int and assigns it unchanged to the
        // proxy's Timeout.
        VariableOrValueDataType _Timeout = new VariableOrValueDataType(typeof(int), 10000);

        [VariableOrValueNotEmptyRule]
        [Category("Input"), VariableType(typeof(CabVote), false, false)]
        public VariableOrValueDataType CabVote
        {
            get { return _cabVote; }
            set
            {
                _cabVote = value;
                IsValid(true);
            }
        }
        VariableOrValueDataType _cabVote = new VariableOrValueDataType(typeof(CabVote));

        /// <summary>
        /// This is used in the validation phase to get a result for the given rule. 
        /// </summary>
        /// <returns></returns>
        protected override InvalidReason[] RunValidation()
        {
            // This method adds no reasons of its own. An empty array means it reports nothing
            // invalid for this component.
            return new InvalidReason[] { };
        }

        public override void WriteToStream(ObjectWriteStream stream)
        {
            base.WriteToStream(stream);

            // The keys mix the field-style "_Url" and the property-style "CabVote". ReadFromStream
            // must use exactly the same strings, or values stop round-tripping.
            stream.AddValue("_Url", _Url);
            stream.AddValue("_Timeout", _Timeout);
            stream.AddValue("CabVote", CabVote);
            stream.AddValue("_securityToken", _securityToken);
        }

        public override void ReadFromStream(ObjectReadStream stream)
        {
            base.ReadFromStream(stream);

            _Url = (VariableOrValueDataType)stream.GetValue("_Url", typeof(LogicBase.Core.Data.DataTypes.VariableOrValueDataType));
            _Timeout = (VariableOrValueDataType)stream.GetValue("_Timeout", typeof(LogicBase.Core.Data.DataTypes.VariableOrValueDataType));
            // CabVote goes through its property setter, which also calls IsValid(true). The other
            // values are assigned straight to their fields.
            CabVote = (VariableOrValueDataType)stream.GetValue("CabVote", typeof(LogicBase.Core.Data.DataTypes.VariableOrValueDataType));
            // Only the token is guarded with ContainsValue. The other three keys are read
            // unconditionally.
            if (stream.ContainsValue("_securityToken"))
                _securityToken = (VariableOrValueDataType)stream.GetValue("_securityToken", typeof(LogicBase.Core.Data.DataTypes.VariableOrValueDataType));

        }

        public override void Run(IData data)
        {
            try
            {
                // All inputs are resolved and cast before the proxy is created. A missing or
                // mistyped value therefore throws here, before any service call, and is handled by
                // the catch below.
                CabVote cabVote = (CabVote)CabVote.GetValue(data);
                string url = (string)Url.GetValue(data);
                int timeout = (int)Timeout.GetValue(data);

                ProxySecurityToken securityToken = null;
                if (_securityToken.IsFilledIn())
                {
                    securityToken = (ProxySecurityToken)_securityToken.GetValue(data);
                }

                // The token is null when SecurityToken was not filled in. Url and Timeout are set
                // on the proxy before the single service call.
                ChangeManagement wsProxy = (ChangeManagement)ProxyFactory.GetProxy(typeof(ChangeManagement), securityToken);
                wsProxy.Url = url;
                wsProxy.Timeout = timeout;

                wsProxy.InvokeOnCabVoteCastRuleset(cabVote);
            }
            catch (Exception ex)
            {
                // The error is logged only if error logging is enabled. The bare throw then
                // rethrows the original exception with its stack trace.
                if (IsErrorEnabled)
                {
                    LogError(data, "Exception at Run method with message :" + ex.Message);
                }
                throw;
            }
        }
    }
}
