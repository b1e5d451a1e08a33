namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Alvovio.ServiceDesk.Cm.Core.ChangeManagementSimple;
    using Alvovio.ServiceDesk.Cm.Core.DataTypes;
    
    using LogicBase.Components.Default.Security;
    using LogicBase.Core;
    using LogicBase.Core.Data;
    using LogicBase.Core.Data.DataTypes;
    using LogicBase.Core.Security;
    using LogicBase.Core.Utilities;
    using LogicBase.Core.Licensing.New.Attributes;
    using LogicBase.Core.PropertySheets;
    using LogicBase.Framework;
    using LogicBase.Framework.PropertyEditing;

    /// <summary>
    /// Orchestration component to call the "SubmitChangeTicketAndReturnPID" to create a change ticket
    /// </summary>
    [PropertyPageJoin("Configuration", new[] { "Connection", "Input", "Output" })]
    [ComponentCategory("Alvovio.ServiceDesk.Change Management")]
    [ComponentName("Submit Change Ticket")]
    [Serializable]
    [ServiceContext("ServiceDesk")]
    public class SubmitChangeTicketComponent : AbstractSinglePathProcessComponent, ISinglePathDataAdded, IValidWithNofication
    {
        /// <summary>
        /// Url Value
        /// </summary>
        private VariableOrValueDataType _Url = new VariableOrValueDataType(typeof(string));

        /// <summary>
        /// Security token to log-in
        /// </summary>
        private VariableOrValueDataType _securityToken = new VariableOrValueDataType(typeof(ProxySecurityToken));

        /// <summary>
        /// Timeout value
        /// </summary>
        private VariableOrValueDataType _Timeout = new VariableOrValueDataType(typeof(int), 10000);

        /// <summary>
        /// New ChangeRequest
        /// </summary>
        private VariableOrValueDataType _NewChangeRequest = new VariableOrValueDataType(typeof(ChangeTicket));

        /// <summary>
        /// Result of the return
        /// </summary>
        private string _Result = "SubmitSimpleChangeTicketResult";

        /// <summary>
        /// Whether or not to return the workflow ProcessID in addition to the WorkflowTrackingID
        /// </summary>
        private bool _returnPID = false;

        /// <summary>
        /// Variable to store the returned ProcessID in
        /// </summary>
        private string _ProcessIDResult = "NewSimpleChangeProcessID";

        /// <summary>
        /// Gets or sets the URL for the WCF service.
        /// </summary>
        [Category("Connection")]
        [VariableType(typeof(string), false, false)]
        [VariableOrValueNotEmptyRule]
        public VariableOrValueDataType Url
        {
            get
            {
                return _Url;
            }

            set
            {
                _Url = value;
                // Each input setter revalidates so the designer's validity state follows the
                // latest value.
                IsValid(true);
            }
        }

        /// <summary>
        /// Gets or sets the security token.
        /// </summary>
        [Category("Connection")]
        [VariableType(typeof(ProxySecurityToken))]
        public VariableOrValueDataType SecurityToken
        {
            get
            {
                return _securityToken;
            }

            set
            {
                _securityToken = value;
                IsValid(true);
            }
        }

        /// <summary>
        /// Gets or sets the timeout value for the WCF service.
        /// </summary>
        [Category("Connection")]
        [VariableType(typeof(int), false, false)]
        [VariableOrValueNotEmptyRule]
        public VariableOrValueDataType Timeout
        {
            get
            {
                return _Timeout;
            }

            set
            {
                _Timeout = value;
                IsValid(true);
            }
        }

        /// <summary>
        /// Gets or sets a ChangeRequest
        /// </summary>
        [Category("Input")]
        [VariableType(typeof(ChangeTicket), false, false)]
        public VariableOrValueDataType NewChangeRequest
        {
            get
            {
                return _NewChangeRequest;
            }

            set
            {
                _NewChangeRequest = value;
                IsValid(true);
            }
        }

        /// <summary>
        /// Gets or sets the Result Variable Name
        /// </summary>
        [Category("Output")]
        [LogicBase.Framework.StringNotEmptyRule]
        [Editor(typeof(LogicBase.Core.Data.TypeEditors.VariableTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [VariableType(typeof(string), false, true)]
        public string Result
        {
            get
            {
                return _Result;
            }

            set
            {
                _Result = value;
                IsValid(true);
            }
        }

        /// <summary>
        /// Gets or sets flag indicating whether or not the ProcessID should be returned as well
        /// </summary>
        [Category("Output")]
        public bool ReturnProcessID
        {
            get
            {
                return _returnPID;
            }

            set
            {
                // This setter does not revalidate, unlike the others.
                _returnPID = value;
            }
        }

        /// <summary>
        /// Gets or sets the ProcessIDResult Variable Name
        /// </summary>
        [Editor(typeof(LogicBase.Core.Data.TypeEditors.VariableTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [VariableType(typeof(string), false, true)]
        [Category("Output")]
        public string ProcessIDResult
        {
            get
            {
                return _ProcessIDResult;
            }

            set
            {
                _ProcessIDResult = value;
                IsValid(true);
            }
        }

        /// <summary>
        /// Perform validation for this component.
        /// </summary>
        /// <returns>
        /// The invalid reasons for the component
        /// </returns>
        protected override InvalidReason[] RunValidation()
        {
            InvalidReasonsList invalidReasons = new InvalidReasonsList();

            // Only the change request is checked here; Url and Timeout rely on their not-empty
            // rule attributes.
            if (!_NewChangeRequest.IsFilledIn())
            {
                invalidReasons.Add(new InvalidReason(this, "'NewChangeRequest' must be filled in", new string[] { "NewChangeRequest" }));
            }

            return invalidReasons.GetInvalidReasons();
        }

        /// <summary>
        /// Write the component information to a stream.
        /// </summary>
        /// <param name="stream">
        /// The stream into which the information should be written.
        /// </param>
        public override void WriteToStream(ObjectWriteStream stream)
        {
            base.WriteToStream(stream);
            // The keys are the field names, prefixed with an underscore; ReadFromStream must use
            // the same keys.
            stream.AddValue("_Url", _Url);
            stream.AddValue("_Timeout", _Timeout);
            stream.AddValue("_Result", _Result);
            stream.AddValue("_NewChangeRequest", _NewChangeRequest);
            stream.AddValue("_returnPID", _returnPID);
            stream.AddValue("_ProcessIDResult", _ProcessIDResult);
            stream.AddValue("_securityToken", _securityToken);
        }

        /// <summary>
        /// Read the component information from a stream.
        /// </summary>
        /// <param name="stream">
        /// The stream from which the information should be read.
        /// </param>
        public override void ReadFromStream(ObjectReadStream stream)
        {
            base.ReadFromStream(stream);
            // Url, Timeout and Result are read unconditionally; the remaining values are optional
            // so streams written without them keep their defaults.
            _Url = (VariableOrValueDataType)stream.GetValue("_Url", typeof(VariableOrValueDataType));
            _Timeout = (VariableOrValueDataType)stream.GetValue("_Timeout", typeof(VariableOrValueDataType));
            _Result = (string)stream.GetValue("_Result", typeof(string));

            if (stream.ContainsValue("_returnPID"))
            {
                _returnPID = stream.GetBoolean("_returnPID");
            }

            if (stream.ContainsValue("_ProcessIDResult"))
            {
                _ProcessIDResult = (string)stream.GetValue("_ProcessIDResult", typeof(string));
            }

            if (stream.ContainsValue("_NewChangeRequest"))
            {
                _NewChangeRequest = (VariableOrValueDataType)stream.GetValue("_NewChangeRequest", typeof(VariableOrValueDataType));
            }

            if (stream.ContainsValue("_securityToken"))
            {
                _securityToken = (VariableOrValueDataType)stream.GetValue("_securityToken", typeof(VariableOrValueDataType));
            }
        }

        // Declares the output variables; the process id variable is added only when
        // ReturnProcessID is set and a name is given.
        public DataDefinition[] GetAddedData()
        {
            List<DataDefinition> definitions = new List<DataDefinition>();

            if (!string.IsNullOrEmpty(Result))
            {
                definitions.Add(
                    new DataDefinition(Result, typeof(string), false));
            }

            if (_returnPID && !string.IsNullOrEmpty(_ProcessIDResult))
            {
                definitions.Add(
                    new DataDefinition(_ProcessIDResult, typeof(string), false));
            }

            return definitions.ToArray();
        }

        /// <summary>
        /// Perform the process task.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        public override void Run(IData data)
        {
            try
            {
                // Create the Change Request message.
                ChangeTicket simpleChangeData = (ChangeTicket)NewChangeRequest.GetValue(data);

                // Create the wcf consumer.
                string url = (string)Url.GetValue(data);
                // The timeout defaults to 10000 and is passed straight to the proxy client's
                // Timeout.
                int timeout = (int)Timeout.GetValue(data);
                // The token stays null when no security token is configured, and the proxy is then
                // requested with null.
                LogicBase.Components.Default.Security.ProxySecurityToken token = null;

                if (_securityToken.IsFilledIn())
                {
                    token = (LogicBase.Components.Default.Security.ProxySecurityToken)_securityToken.GetValue(data);
                }

                // The proxy is created for each run, so the URL and timeout resolved from the
                // current data apply to this call only.
                ChangeManagement client = (ChangeManagement)ProxyFactory.GetProxy(typeof(ChangeManagement), token);
                
                client.Url = url;
                client.Timeout = timeout;

                // Make request to webservice.
                TrackingIDAndProcessID returnvalue = client.SubmitChangeTicketAndReturnPID(simpleChangeData);

                // When the service returns null, neither output variable is written and the run
                // still completes without error.
                if (returnvalue != null)
                {
                    // Result receives the workflow tracking id, not the process id.
                    data[Result] = returnvalue.WorkflowTrackingID;

                    // Set the process id on the simple change request
                    simpleChangeData.ProcessId = returnvalue.ProcessID;

                    // Return the process id too
                    if (_returnPID)
                    {
                        // The process id is written only when ReturnProcessID is set, matching the
                        // data declared in GetAddedData.
                        data[ProcessIDResult] = returnvalue.ProcessID;
                    }
                }

                if (IsDebugEnabled)
                {
                    LogDebug(data, "done!");
                }
            }
            catch (Exception ex)
            {
                // The error is logged with its message and then rethrown, so the workflow still
                // sees the failure.
                if (IsErrorEnabled)
                {
                    LogError(data, "Exception at Run method with message :" + ex.Message);
                }

                throw;
            }
        }
    }
}
