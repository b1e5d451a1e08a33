/*
 * Submits an IncidentTicket to an IncidentManagement web-service proxy as one step of a
 * single-path process, then stores the returned tracking ID, and optionally the process ID, in the
 * process data. Designer-set properties hold VariableOrValue bindings for the URL, timeout,
 * security token and ticket, plus the names of the output variables. WriteToStream and
 * ReadFromStream persist these under matching keys. GetAddedData announces the output variables
 * under the same names that Run later writes, so the two must stay in step. At run time Run
 * resolves each binding against the incoming data, configures the proxy, calls
 * SubmitIncidentAndReturnPID and copies the reply's fields out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using LogicBase.Core;
using LogicBase.Ensemble;
using LogicBase.Core.Diagnostics;
using LogicBase.Core.Properties;
using LogicBase.Core.Data;
using LogicBase.Core.Data.TypeEditors;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Utilities;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using LogicBase.Components.Default.Security;
using LogicBase.Core.Licensing.New.Attributes;

using Alvovio.ServiceDesk.Im.Core;
using Alvovio.ServiceDesk.Im.Core.IncidentManagementService;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components {
    /// <summary>
    /// The three category names listed in PropertyPageJoin match the Category strings on the
    /// properties below; renaming one side without the other breaks that match.
    /// </summary>
    [ComponentCategory("Alvovio.ServiceDesk.Incident Management"), 
    ComponentName("Submit Incident Ticket"), 
    PropertyPageJoin("Configuration", new string[] { "Connection", "Input", "Output" }),
    ServiceContext("ServiceDesk")]	
    public class SubmitIncidentTicket :AbstractSinglePathProcessComponent, ISinglePathDataAdded
    {
        #region fields
        VariableOrValueDataType _Url = new VariableOrValueDataType(typeof(string));
		VariableOrValueDataType _securityToken = new VariableOrValueDataType(typeof(LogicBase.Components.Default.Security.ProxySecurityToken));
        // Timeout defaults to the literal 10000; Run casts the resolved value to int and assigns
        // it to the proxy's Timeout unchanged.
        VariableOrValueDataType _Timeout = new VariableOrValueDataType(typeof(int), 10000);
        VariableOrValueDataType _NewIncidentRequest = new VariableOrValueDataType(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.IncidentTicket));
        // Default names of the output variables. Result is declared whenever it is non-empty;
        // ProcessIDResult is declared only when _returnPID is also true, and _returnPID is false
        // by default.
        string _Result = "SubmitIncidentTicketResult";
        bool _returnPID = false;
        string _ProcessIDResult = "NewIncidentProcessID";
        #endregion
        
        #region Properties
        // Run casts the resolved value to string and sets it as the proxy URL before the call.
        [Category("Connection"), VariableOrValueNotEmptyRule, VariableType(typeof(string), false, false)]
        public VariableOrValueDataType Url
        {
            get { return _Url; }
            set
            {
                _Url = value;
                IsValid(true);
            }
        }
		
        // Optional binding, with no not-empty rule. When it is not filled in, Run passes null as
        // the token to ProxyFactory.GetProxy.
        [Category("Connection"),VariableType(typeof(ProxySecurityToken))]
        public VariableOrValueDataType SecurityToken
		{
            get { return _securityToken; }
            set
            {
                _securityToken = value;
                IsValid(true);
            }
        }

        [Category("Connection"), VariableOrValueNotEmptyRule, VariableType(typeof(int), false, false)]
        public VariableOrValueDataType Timeout
        {
            get { return _Timeout; }
            set
            {
                _Timeout = value;
                IsValid(true);
            }
        }

        [Category("Input"), VariableType(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.IncidentTicket), false, false)]
        public VariableOrValueDataType NewIncidentRequest
        {
            get { return _NewIncidentRequest; }
            set
            {
                _NewIncidentRequest = value;
                IsValid(true);
            }
        }

        // Name of the process variable that receives the reply's WorkflowTrackingID; GetAddedData
        // declares the same name as a string.
        [Editor(typeof(VariableTypeEditor), typeof(System.Drawing.Design.UITypeEditor)), VariableType(typeof(string), false, true), StringNotEmptyRule, Category("Output")]
        public string Result
        {
            get { return _Result; }
            set
            {
                _Result = value;
                IsValid(true);
            }
        }

        // Unlike the other setters, this one stores the flag without calling IsValid. When true,
        // GetAddedData declares ProcessIDResult and Run writes the reply's ProcessID into it.
        [Category("Output")]
        public bool ReturnProcessID
        {
            get { return _returnPID; }
            set { _returnPID = value; }
        }

        [Category("Output"),
        Editor(typeof(VariableTypeEditor), typeof(System.Drawing.Design.UITypeEditor)), VariableType(typeof(string), false, true)]
        public string ProcessIDResult
        {
            get { return _ProcessIDResult; }
            set
            {
                _ProcessIDResult = value;
                IsValid(true);
            }
        }
        

        #endregion

        #region implments Component
        // Checks only that NewIncidentRequest is filled in; no other property is examined in this
        // method.
        protected override InvalidReason[] RunValidation()
        {
            InvalidReasonsList invalidReasons = new InvalidReasonsList();

            if (!_NewIncidentRequest.IsFilledIn())
                invalidReasons.Add(new InvalidReason(this, "'NewIncidentRequest' must be filled in", new string[] { "NewIncidentRequest" }));
            return invalidReasons.GetInvalidReasons();
        }

        // Writes each field under a key equal to its field name; ReadFromStream reads the same
        // keys, so renaming a key here needs the same change there.
        public override void WriteToStream(LogicBase.Framework.ObjectWriteStream stream)
        {
            base.WriteToStream(stream);

            stream.AddValue("_Url", _Url);
            stream.AddValue("_Timeout", _Timeout);            
            stream.AddValue("_Result", _Result);
            stream.AddValue("_NewIncidentRequest", _NewIncidentRequest);
            stream.AddValue("_returnPID", _returnPID);
            stream.AddValue("_ProcessIDResult", _ProcessIDResult);
			stream.AddValue("_securityToken", _securityToken);
        }

        public override void ReadFromStream(LogicBase.Framework.ObjectReadStream stream)
        {
            base.ReadFromStream(stream);

            _Url = (VariableOrValueDataType)stream.GetValue("_Url", typeof(VariableOrValueDataType));
            _Timeout = (VariableOrValueDataType)stream.GetValue("_Timeout", typeof(VariableOrValueDataType));
            _Result = (string)stream.GetValue("_Result", typeof(string));

            // The keys read from here on are guarded by ContainsValue, so a stream without them
            // leaves the field at its initializer, e.g. _returnPID false and _ProcessIDResult
            // "NewIncidentProcessID". _Url, _Timeout and _Result above are read with no such
            // guard.
            if (stream.ContainsValue("_returnPID"))
            {
                _returnPID = stream.GetBoolean("_returnPID");
            }

            if (stream.ContainsValue("_ProcessIDResult"))
            {
                _ProcessIDResult = (string)stream.GetValue("_ProcessIDResult", typeof(string));
            }

            if (stream.ContainsValue("_NewIncidentRequest"))
            {
                _NewIncidentRequest = (VariableOrValueDataType)stream.GetValue("_NewIncidentRequest", typeof(VariableOrValueDataType));
            }
          if (stream.ContainsValue("_securityToken"))
            _securityToken = (VariableOrValueDataType)stream.GetValue("_securityToken", typeof(VariableOrValueDataType));
        }
        #endregion

        #region implements IDataAdded
        // Declares the string variables this component adds to the process data, using the current
        // output names and skipping empty ones. Example: with Result "SubmitIncidentTicketResult"
        // and ReturnProcessID false, the array has one entry; with ReturnProcessID true and
        // ProcessIDResult "NewIncidentProcessID", it has two.
        public LogicBase.Core.Data.DataDefinition[] GetAddedData()
        {
            List<LogicBase.Core.Data.DataDefinition> dataDefinitions = new List<LogicBase.Core.Data.DataDefinition>();

            if (!string.IsNullOrEmpty(Result))
                dataDefinitions.Add(new LogicBase.Core.Data.DataDefinition(Result, typeof(string), false));

            if (_returnPID && !string.IsNullOrEmpty(_ProcessIDResult))
                dataDefinitions.Add(new LogicBase.Core.Data.DataDefinition(_ProcessIDResult, typeof(string), false));

            return dataDefinitions.ToArray();
        }
        #endregion


        public override void Run(IData data)
        {
            try
            {
                // Each binding is resolved against the current data and cast directly. A value of
                // the wrong type throws InvalidCastException, which the catch below logs and
                // rethrows.
                Alvovio.ServiceDesk.Im.Core.DataTypes.IncidentTicket newIncRequest = (Alvovio.ServiceDesk.Im.Core.DataTypes.IncidentTicket)NewIncidentRequest.GetValue(data);
                string urlValue = (string)Url.GetValue(data);
                int timeoutValue = (int)Timeout.GetValue(data);
				// The token is resolved only when bound; otherwise null goes to
				// ProxyFactory.GetProxy.
				ProxySecurityToken securityTokenValue = null;
                if (_securityToken.IsFilledIn())
                {
                    securityTokenValue = (ProxySecurityToken)_securityToken.GetValue(data);
                } 
                Alvovio.ServiceDesk.Im.Core.IncidentManagementService.IncidentManagement proxy = (Alvovio.ServiceDesk.Im.Core.IncidentManagementService.IncidentManagement)LogicBase.Core.Utilities.ProxyFactory.GetProxy(typeof(Alvovio.ServiceDesk.Im.Core.IncidentManagementService.IncidentManagement), securityTokenValue);
                // URL and timeout come from the resolved bindings and are set on the proxy before
                // SubmitIncidentAndReturnPID is called.
                proxy.Url = urlValue;
                proxy.Timeout = timeoutValue;

                Alvovio.ServiceDesk.Im.Core.IncidentManagementService.TrackingIDAndProcessID reply = proxy.SubmitIncidentAndReturnPID(newIncRequest);
                // A null reply writes nothing: neither Result nor ProcessIDResult is set in the
                // data.
                if (reply != null)
                {
                    data[Result] = reply.WorkflowTrackingID;

                    // The returned process ID is also stored on the ticket object resolved from
                    // the data, whether or not ReturnProcessID is set.
                    newIncRequest.ProcessId = reply.ProcessID;
                    if (_returnPID)
                    {
                        data[ProcessIDResult] = reply.ProcessID;
                    }
                }

                if (IsDebugEnabled)
                    LogDebug(data, "done!");
            }
            catch (Exception exp)
            {
                // The message is logged only when error logging is enabled. The bare throw
                // rethrows the original exception with its stack trace, so the caller still sees
                // the failure.
                if (IsErrorEnabled)
                {
                    LogError(data, "Exception at Run method with message :" + exp.Message);
                }
                throw;
            }
        }
    }
}
