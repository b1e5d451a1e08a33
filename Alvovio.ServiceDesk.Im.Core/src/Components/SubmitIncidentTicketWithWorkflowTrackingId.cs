/*
 * Submits an incident ticket with a caller-supplied tracking id to the incident management web
 * service and saves the service's string reply in a workflow variable. Each input property holds
 * either a literal value or a variable reference, and each setter shown except the result name's
 * re-runs validation. RunValidation adds checks that the attribute rules do not cover.
 * WriteToStream and ReadFromStream persist the six fields under matching keys. GetAddedData
 * declares the output variable so later steps can bind to it, and Run resolves each input against
 * the current data, builds a proxy, calls the service and stores the reply.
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

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    /// <summary>
    /// Like Submit Incident Ticket, but the caller supplies the tracking id, and only the service's
    /// string reply is stored.
    /// </summary>
    [ServiceContext("ServiceDesk")]	
    [ComponentName("Submit Incident Ticket With Workflow Tracking Id"), ComponentCategory("Alvovio.ServiceDesk.Incident Management"),
    PropertyPageJoin("Configuration", new string[] { "Connection", "Input", "Output" })]
    public class SubmitIncidentTicketWithWorkflowTrackingId : AbstractSinglePathProcessComponent, ISinglePathDataAdded
    {
        #region fields
        // Starts empty; the VariableOrValueNotEmptyRule on the Url property flags it until the
        // designer fills it in.
        VariableOrValueDataType _Url = new VariableOrValueDataType(typeof(string));
        // Optional; Run reads it only when IsFilledIn is true, so leaving it empty is allowed.
        VariableOrValueDataType _securityToken = new VariableOrValueDataType(typeof(LogicBase.Components.Default.Security.ProxySecurityToken));
        // The default of 10000 is used unless the designer changes it, and Run copies it onto
        // proxy.Timeout.
        VariableOrValueDataType _Timeout = new VariableOrValueDataType(typeof(int), 10000);
        VariableOrValueDataType _NewIncidentRequest = new VariableOrValueDataType(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.IncidentTicket));
        // Tracking id sent with the ticket; RunValidation requires it to be filled in.
        VariableOrValueDataType _WorkflowTrackingId = new VariableOrValueDataType(typeof(string));
        // Workflow variable that receives the string returned by the service.
        string _Result = "SubmitIncidentTicketResult";
        #endregion
        
        #region Properties
        // Each setter calls IsValid(true), so the designer re-checks the component after every
        // edit.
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
		
        // Has no not-empty rule, unlike Url and Timeout.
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

        // Has no attribute rule, so an empty value is caught only by the explicit check in
        // RunValidation.
        [Category("Input"), VariableType(typeof(string), false, false)]
        public VariableOrValueDataType WorkflowTrackingId
        {
            get { return _WorkflowTrackingId; }
            set
            {
                _WorkflowTrackingId = value;
                IsValid(true);
            }
        }

        // Holds the name of a variable, not a value; the VariableTypeEditor lets the designer pick
        // or type that name.
        [Category("Output"), Editor(typeof(VariableTypeEditor), typeof(System.Drawing.Design.UITypeEditor)), VariableType(typeof(string), false, true), StringNotEmptyRule]
        public string Result
        {
            get { return _Result; }
            set
            {
                _Result = value;
                IsValid(true);
            }
        }

       

        #endregion

        #region implments Component
        // Both the ticket and the tracking id must be filled in; connection settings are checked
        // by attribute rules.
        protected override InvalidReason[] RunValidation()
        {
            // Collects every failure rather than stopping at the first, so an empty ticket and an
            // empty tracking id produce two reasons together.
            InvalidReasonsList invalidReasons = new InvalidReasonsList();

            if (!_NewIncidentRequest.IsFilledIn())
                invalidReasons.Add(new InvalidReason(this, "'NewIncidentRequest' must be filled in", new string[] { "NewIncidentRequest" }));

            if (!_WorkflowTrackingId.IsFilledIn())
                invalidReasons.Add(new InvalidReason(this, "'WorkflowTackingId' must be filled in", new string[] { "WorkflowTrackingId" }));

            return invalidReasons.GetInvalidReasons();
        }

        // Keys written here must match the keys read in ReadFromStream.
        public override void WriteToStream(LogicBase.Framework.ObjectWriteStream stream)
        {
            // The base state is written first; ReadFromStream reads it back first in the same
            // order.
            base.WriteToStream(stream);

            stream.AddValue("_Url", _Url);
            stream.AddValue("_Timeout", _Timeout);            
            stream.AddValue("_Result", _Result);
            stream.AddValue("_NewIncidentRequest", _NewIncidentRequest);
            stream.AddValue("_WorkflowTrackingId", _WorkflowTrackingId);
            // Older streams may lack this key, which is why ReadFromStream checks for it before
            // reading.
            stream.AddValue("_securityToken", _securityToken);
        }

        public override void ReadFromStream(LogicBase.Framework.ObjectReadStream stream)
        {
            // Must run before the component's own keys are read, matching the write order.
            base.ReadFromStream(stream);

            // Read without a presence check, so these keys must exist in the stream.
            _Url = (VariableOrValueDataType)stream.GetValue("_Url", typeof(VariableOrValueDataType));
            _Timeout = (VariableOrValueDataType)stream.GetValue("_Timeout", typeof(VariableOrValueDataType));
            _Result = (string)stream.GetValue("_Result", typeof(string));

            // Guarded reads keep defaults when a saved stream does not contain these keys.
            if (stream.ContainsValue("_NewIncidentRequest"))
            {
                _NewIncidentRequest = (VariableOrValueDataType)stream.GetValue("_NewIncidentRequest", typeof(VariableOrValueDataType));
            }

            if (stream.ContainsValue("_WorkflowTrackingId"))
            {
                _WorkflowTrackingId = (VariableOrValueDataType)stream.GetValue("_WorkflowTrackingId", typeof(VariableOrValueDataType));
            }
            // No braces, so only the next assignment is conditional.
            if (stream.ContainsValue("_securityToken"))
                _securityToken = (VariableOrValueDataType)stream.GetValue("_securityToken", typeof(VariableOrValueDataType));
        }
        #endregion

        #region implements IDataAdded
        // Declares the single output variable whenever Result names one.
        public LogicBase.Core.Data.DataDefinition[] GetAddedData()
        {
            List<LogicBase.Core.Data.DataDefinition> dataDefinitions = new List<LogicBase.Core.Data.DataDefinition>();

            if (!string.IsNullOrEmpty(Result))
                dataDefinitions.Add(new LogicBase.Core.Data.DataDefinition(Result, typeof(string), false));
        
            // Returns an empty array when Result is empty, otherwise exactly one string
            // definition.
            return dataDefinitions.ToArray();
        }
        #endregion



        // All inputs are resolved against the current data on each call, so variable-bound
        // properties pick up runtime values.
        public override void Run(IData data)
        {
            try
            {
                // GetValue returns either the literal set in the designer or the named variable's
                // current value; the cast relies on the property's VariableType.
                Alvovio.ServiceDesk.Im.Core.DataTypes.IncidentTicket newIncRequest = (Alvovio.ServiceDesk.Im.Core.DataTypes.IncidentTicket)NewIncidentRequest.GetValue(data);
                // The tracking id is sent to the service along with the ticket.
                string trackingId = (string)WorkflowTrackingId.GetValue(data);
                string urlValue = (string)Url.GetValue(data);
                // An unboxing cast, which works because the Timeout property is constrained to
                // int.
                int timeoutValue = (int)Timeout.GetValue(data);
				// Stays null unless a security token is configured.
				ProxySecurityToken securityTokenValue = null;
                // Checking IsFilledIn first means an unset token is never evaluated against data.
                if (_securityToken.IsFilledIn())
                {
                    securityTokenValue = (ProxySecurityToken)_securityToken.GetValue(data);
                } 
                // A new proxy is requested from the factory on every run, with the token or null.
                Alvovio.ServiceDesk.Im.Core.IncidentManagementService.IncidentManagement proxy = (Alvovio.ServiceDesk.Im.Core.IncidentManagementService.IncidentManagement)LogicBase.Core.Utilities.ProxyFactory.GetProxy(typeof(Alvovio.ServiceDesk.Im.Core.IncidentManagementService.IncidentManagement), securityTokenValue);
                // Url and Timeout are assigned after creation and before the call, so this call
                // uses them.
                proxy.Url = urlValue;
                proxy.Timeout = timeoutValue;
                // The service's string reply is stored in Result.
                string reply = proxy.SubmitIncidentWithWorkflowTrackingID(trackingId, newIncRequest);
                // A null reply leaves the Result variable untouched.
                if (reply != null)
                    data[Result] = reply;

                // Reached only when the call completes without throwing.
                if (IsDebugEnabled)
                    LogDebug(data, "done!");
            }
            catch (Exception exp)
            {
                // Only the exception message is logged; the exception itself is still rethrown
                // below.
                if (IsErrorEnabled)
                {
                    LogError(data, "Exception at Run method with message :" + exp.Message);
                }
                // Rethrows after logging so the workflow sees the failure.
                throw;
            }
        }
    }
}
