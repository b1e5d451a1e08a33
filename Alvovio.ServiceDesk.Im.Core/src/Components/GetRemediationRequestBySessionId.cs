/*
 * Looks up a remediation request by a session ID and stores it in the process data. DoRun resolves
 * the SessionId input against the current data and passes the string to the remediation data
 * service. It writes whatever comes back under the variable named by
 * RemediationRequestVariableName. GetAddedData declares that same name with type
 * RemediationRequest so later steps can bind to it. WriteToStream and ReadFromStream persist both
 * properties under keys that match the property names.
 */
using System.ComponentModel;
using Alvovio.ServiceDesk.Im.Core.Components;
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using LogicBase.Core;
using LogicBase.Core.Components;
using LogicBase.Core.Components.Specialized;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Utilities;
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Get Remediation Request By Session ID")]
    [LogicBase.Core.Licensing.New.Attributes.ServiceContext("ServiceDesk")]
    public class GetRemediationRequestBySessionId : RemediationProcessComponent
    {
        #region Component Properties

        [VariableType(typeof(string), false, false)]
        [System.ComponentModel.DisplayName("Session Id (Workflow Tracking Id)")]
        [Category("Inputs")]
        [VariableOrValueNotEmptyRule]
        public VariableOrValueDataType SessionId
        {
            get { return _sessionId; }
            set { _sessionId = value; }
        }


        private VariableOrValueDataType _sessionId = new VariableOrValueDataType(typeof(string));

        
        
        [StringNotEmptyRule]
        [VariableType(typeof(RemediationRequest), false, true)]
        [Category("Outputs")]
        public string RemediationRequestVariableName
        {
            get { return _remediationRequestVariableName; }
            set { _remediationRequestVariableName = value; }
        }

        /// <summary>
        /// This is the default output name. DoRun writes to it and GetAddedData declares it, and
        /// both read the same property, so renaming it moves the write and the declaration
        /// together.
        /// </summary>
        private string _remediationRequestVariableName = "RemediationRequest";

        
        #endregion



        public override void DoRun(RemediationDataService rDataService, IData data)
        {
            string sessionId = SessionId.GetString(data);
            // The service result is stored exactly as returned, so later steps see whatever the
            // lookup yields, including null if the service returns null.
            data[RemediationRequestVariableName] = rDataService.GetRemediationRequestBySessionId(sessionId);
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("SessionId", SessionId);
            info.AddValue("RemediationRequestVariableName", RemediationRequestVariableName);
            
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            // These keys must stay identical to the ones in WriteToStream; if one is renamed, a
            // saved component no longer finds its stored value on load.
            SessionId = info.GetValue<VariableOrValueDataType>("SessionId");
            RemediationRequestVariableName = info.GetString("RemediationRequestVariableName");
        }

        public override DataDefinition[] GetAddedData()
        {

            // This appends to the base definitions instead of replacing them, so any variables the
            // base class declares stay visible to later steps.
            return new System.Collections.Generic.List<DataDefinition>(base.GetAddedData())
            {
                    new DataDefinition(RemediationRequestVariableName, 
                            typeof(RemediationRequest), 
                            false)
            }.ToArray();
        }
    }
}
