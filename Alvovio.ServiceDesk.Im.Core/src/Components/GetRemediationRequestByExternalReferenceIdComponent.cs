/*
 * Fetches a remediation request by its external reference id and stores it in a workflow variable.
 * RemediationProcessComponent.Run sets the exchange name on its shared RemediationDataService and
 * passes that service to DoRun. DoRun resolves ExternalReferenceId from the current data and
 * writes the service's result under RemediationRequestVariableName. GetAddedData keeps the base's
 * declarations and adds that variable as a RemediationRequest. The stream methods persist both
 * settings after the base state.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Data.Routing.XPath;
using LogicBase.Core.Licensing.New.Attributes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using Alvovio.ServiceDesk.Im.Core.Properties;
using Alvovio.Workflow.Core;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Get Remediation Request By External Reference ID")]
    [ServiceContext("ServiceDesk")]
    public class GetRemediationRequestByExternalReferenceIdComponent : RemediationProcessComponent
    {
        /// <summary>
        /// Resolved to a string on each run; the property carries VariableOrValueNotEmptyRule.
        /// </summary>
        private VariableOrValueDataType _externalReferenceId = new VariableOrValueDataType(typeof (string));
        private string _remediationRequestVariableName = "RemediationRequest";

        [VariableType(typeof (string), false, false)]
        [VariableOrValueNotEmptyRule]
        [Category("Inputs")]
        public VariableOrValueDataType ExternalReferenceId
        {
            get { return _externalReferenceId; }
            set { _externalReferenceId = value; }
        }

        /// <summary>
        /// The output name carries StringNotEmptyRule; the same name is used both as the key that
        /// DoRun writes and in the definition that GetAddedData declares.
        /// </summary>
        [VariableType(typeof (RemediationRequest), false, true)]
        [StringNotEmptyRule]
        [Category("Outputs")]
        public string RemediationRequestVariableName
        {
            get { return _remediationRequestVariableName; }
            set { _remediationRequestVariableName = value; }
        }

        public override void DoRun(RemediationDataService rDataService, IData data)
        {
            string externalRefId = ExternalReferenceId.GetString(data);
            // The lookup result is stored unchecked, so the variable holds whatever the service
            // returns for this id.
            data[RemediationRequestVariableName] = rDataService.GetRemediationRequestByExternalId(externalRefId);
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);

            info.AddValue("ExternalReferenceId", ExternalReferenceId);
            info.AddValue("RemediationRequestVariableName", RemediationRequestVariableName);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);

            ExternalReferenceId = info.GetValue<VariableOrValueDataType>("ExternalReferenceId");
            RemediationRequestVariableName = info.GetString("RemediationRequestVariableName");
        }

        public override DataDefinition[] GetAddedData()
        {
            // Base declarations come first, so the request variable is appended to them. This
            // definition passes a third argument, false, which the other lookups here leave out.
            return new List<DataDefinition>(base.GetAddedData())
            {
                new DataDefinition(RemediationRequestVariableName, typeof (RemediationRequest),false)
            }.ToArray();
        }
    }
}
