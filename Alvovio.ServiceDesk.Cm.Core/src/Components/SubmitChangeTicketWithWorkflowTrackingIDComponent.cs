using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Xml.Serialization;
using LogicBase.Components.Default.Security;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Data.TypeEditors;
using LogicBase.Core.PropertySheets;
using LogicBase.Core.Licensing.New.Attributes;
using LogicBase.Core.Utilities;
using LogicBase.Framework;
using LogicBase.Framework.PropertyEditing;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;


namespace Alvovio.ServiceDesk.Cm.Core.Components
{

	/// <summary>
	/// SubmitChangeTicketWithWorkflowTrackingID Task is used to submit a new cr, with specific workflow tracking ID (normally for initiating from existing process).
	/// </summary>
	[Serializable]
    [PropertyPageJoin("Configuration", new string[] { "Connection", "Input", "Output" })]
    [ComponentName("Submit Change Ticket With Workflow Tracking ID")]
	[ComponentCategory("Alvovio.ServiceDesk.Change Management")]
	[ServiceContext("ServiceDesk")]
	public class SubmitChangeTicketWithWorkflowTrackingIDComponent : AbstractSinglePathProcessComponent, ISinglePathDataAdded, IValidWithNofication
	{

		// Connection settings are stored as variable-or-value holders, so each may be a literal or
		// a workflow variable resolved at run time.
		private VariableOrValueDataType _Url = new VariableOrValueDataType(typeof(string));
		private VariableOrValueDataType _securityToken = new VariableOrValueDataType(typeof(ProxySecurityToken));
		// Timeout defaults to 10000 and is assigned to the web service proxy's Timeout, which
		// counts in milliseconds, so the default wait is 10 seconds.
		private VariableOrValueDataType _Timeout = new VariableOrValueDataType(typeof(int), 10000);


		private VariableOrValueDataType _NewChangeRequest = new VariableOrValueDataType(typeof(ChangeTicket));
        private VariableOrValueDataType _WorkflowTrackingId = new VariableOrValueDataType(typeof(string));
        // Name of the output variable that GetAddedData declares; it starts with this default, so
        // the output is declared unless the designer clears the name.
        private string _Result = "SubmitSimpleChangeTicketResult";

		// Every setter calls IsValid so the designer re-checks the component as soon as a property
		// changes.
		[VariableOrValueNotEmptyRule]
		[Category("Connection")]
        [VariableType(typeof(string))]
		public VariableOrValueDataType Url
		{
			get { return _Url; }
			set
			{
				_Url = value;
				IsValid();
			}
		}

		// SecurityToken carries no not-empty rule; Run passes null to the proxy factory when it is
		// left blank.
		[Category("Connection")]
		[VariableType(typeof(ProxySecurityToken))]
		public VariableOrValueDataType SecurityToken
		{
			get { return _securityToken; }
			set
			{
				_securityToken = value;
				IsValid();
			}
		}


		/// <summary>
		/// An integer value representing the time to wait before the request times out. Default is 10,000 or 10 seconds.
		/// </summary>
		[Category("Connection")]
		[VariableOrValueNotEmptyRule]
        [VariableType(typeof(int))]
		public VariableOrValueDataType Timeout
		{
			get { return _Timeout; }
			set
			{
				_Timeout = value;
				IsValid();
			}
		}

		
		[Category("Input")]
        [VariableType(typeof(ChangeTicket))]
		public VariableOrValueDataType NewChangeRequest
		{
			get { return _NewChangeRequest; }
			set
			{
				_NewChangeRequest = value;
				IsValid();
			}
		}
		[Category("Input")]
        [VariableType(typeof(string))]
		public VariableOrValueDataType WorkflowTrackingId
		{
			get { return _WorkflowTrackingId; }
			set
			{
				_WorkflowTrackingId = value;
				IsValid();
			}
		}

		[Category("Output")]
        [Editor(typeof(VariableTypeEditor), typeof(UITypeEditor))]
		[StringNotEmptyRule]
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
				IsValid();
			}
		}

        /// <summary>
        /// Validation method to make sure a user enters the change request and workflow tracking id for the task to
        /// work properly
        /// </summary>
        /// <returns></returns>
        protected override InvalidReason[] RunValidation()
        {
            InvalidReasonsList reasonsList = new InvalidReasonsList();

            // Only the ticket and the tracking ID are checked here; Url and Timeout rely on their
            // VariableOrValueNotEmptyRule attributes, and Result relies on StringNotEmptyRule.
            if (!_NewChangeRequest.IsFilledIn())
            {
                reasonsList.Add(new InvalidReason(this, "'NewChangeRequest' must be filled in", new string[] { "NewChangeRequest" }));
            }
            if (!_WorkflowTrackingId.IsFilledIn())
            {
                reasonsList.Add(new InvalidReason(this, "'WorkflowTrackingId' must be filled in", new string[] { "WorkflowTrackingId" }));
            }
            return reasonsList.GetInvalidReasons();
        }

        /// <summary>
        /// Serialization method
        /// </summary>
        /// <param name="stream"></param>
        public override void WriteToStream(ObjectWriteStream stream)
        {
            base.WriteToStream(stream);

            // The keys written here must match the ones ReadFromStream asks for, or saved
            // workflows lose their settings.
            stream.AddValue("_Url", _Url);
            stream.AddValue("_Timeout", _Timeout);

            //This is not really a dynamic field, but it doesn't need to be because at runtime, we're just going
            //to populate previously created fields.
            stream.AddValue("_Result", _Result);

            stream.AddValue("_NewChangeRequest", _NewChangeRequest);

            stream.AddValue("_WorkflowTrackingId", _WorkflowTrackingId);
            stream.AddValue("_securityToken", _securityToken);
        }

        /// <summary>
        /// Deserialization method
        /// </summary>
        /// <param name="stream"></param>
        public override void ReadFromStream(ObjectReadStream stream)
        {
            base.ReadFromStream(stream);
            // Url, Timeout and _Result are read without a ContainsValue check, so every saved
            // stream must contain them.
            _Url = (VariableOrValueDataType)stream.GetValue("_Url", typeof(VariableOrValueDataType));

            _Timeout = (VariableOrValueDataType)stream.GetValue("_Timeout", typeof(VariableOrValueDataType));



            _Result = (string)stream.GetValue("_Result", typeof(string));

            //only retrieve new fields if they exist
            if (stream.ContainsValue("_NewChangeRequest"))
            {
                _NewChangeRequest = (VariableOrValueDataType)stream.GetValue("_NewChangeRequest", typeof(VariableOrValueDataType));
            }
            if (stream.ContainsValue("_WorkflowTrackingId"))
            {
                _WorkflowTrackingId = (VariableOrValueDataType)stream.GetValue("_WorkflowTrackingId", typeof(VariableOrValueDataType));
            }

            // Older streams may have no token; a missing token leaves the proxy without
            // credentials.
            if (stream.ContainsValue("_securityToken"))
                _securityToken = (VariableOrValueDataType)stream.GetValue("_securityToken", typeof(VariableOrValueDataType));
        }


        /// <summary>
        /// Method will return a DataDefinition object with name and type of fields this task may add to the workflow
        /// </summary>
        /// <returns></returns>
        public DataDefinition[] GetAddedData()
        {
            System.Collections.Generic.List<DataDefinition> returnList = new System.Collections.Generic.List<DataDefinition>();

            // An empty Result name declares no output, so downstream steps see no variable from
            // this component.
            if (!string.IsNullOrEmpty(Result))
            {
                returnList.Add(new DataDefinition(Result, typeof(string), false));
            }

            return returnList.ToArray();
        }

		/// <summary>
		/// Method will get invoked by ServiceDesk when a flow activity containing this task is exected.
		/// </summary>
		/// <param name="data"></param>
		public override void Run(IData data)
		{
			try
			{
				//resolve input parameters

                ChangeTicket changeRequest = (ChangeTicket)NewChangeRequest.GetValue(data);
                string workflowTrackingId = (string)WorkflowTrackingId.GetValue(data);

            
				string url = (string)Url.GetValue(data);
				// Unboxing to int needs a boxed int; a variable holding any other numeric type
				// throws here.
				int timeout = (int)Timeout.GetValue(data);



				ProxySecurityToken securityToken = null;
				// The token is resolved only when filled in; otherwise null goes to the proxy
				// factory.
				if (_securityToken.IsFilledIn())
				{
					securityToken = (ProxySecurityToken)_securityToken.GetValue(data);
				}

				//make the request
            
				//Instantiate the Process Manager Web Service via the Web Reference
				Alvovio.ServiceDesk.Cm.Core.ChangeManagementSimple.ChangeManagement ws =
					(Alvovio.ServiceDesk.Cm.Core.ChangeManagementSimple.ChangeManagement)ProxyFactory.GetProxy(typeof(Alvovio.ServiceDesk.Cm.Core.ChangeManagementSimple.ChangeManagement), securityToken);



				// Url and Timeout are set on the proxy after it is created and before the call.
				ws.Url = url;
				ws.Timeout = timeout;


				data[Result] = ws.SubmitChangeTicketWithWorkflowTrackingID(workflowTrackingId,changeRequest);


				if (IsDebugEnabled)
				{
					LogDebug(data, "done!");
				}
			}
			catch (Exception e)
			{
				//something went wrong, lets log the exception and rethrow the exception so workflow engine can log it and deal with it
				if (IsErrorEnabled)
				{
					LogError(data, "Exception at Run method with message :" + e.Message);
				}
				// A bare throw keeps the original stack trace for the workflow engine, which
				// handles the failure after the log entry.
				throw;
			}
        }

    }
}
