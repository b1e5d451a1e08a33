/*
 * Workflow component that reads a remediation request from its input and passes it to the
 * remediation data service's CreateOrUpdateRemediationRequest. Unlike the other save components
 * here, it also carries a ServiceContext attribute from the licensing attributes namespace. Its
 * one setting is saved under the key "RemediationRequest".
 */
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Licensing.New.Attributes;
using LogicBase.Framework;
using System.ComponentModel;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ServiceContext("ServiceDesk")]
    [ComponentName("Save Remediation Request")]
    public class SaveRemediationRequestComponent : RemediationProcessComponent
    {
        private VariableOrValueDataType _remediationRequest = new VariableOrValueDataType(typeof(RemediationRequest));

        #region Parameters

        [Category("Input")]
        [LogicBase.Core.VariableType(typeof(RemediationRequest))]
        public VariableOrValueDataType RemediationRequest { get { return _remediationRequest; } set { _remediationRequest = value; } }

        #endregion

        public override void DoRun(RemediationDataService rDataService, IData data)
        {
            // The request is taken from the run's data when the component executes, not when it is
            // configured.
            var request = RemediationRequest.GetValue<RemediationRequest>(data);
            rDataService.CreateOrUpdateRemediationRequest(request);
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            // This key is the one ReadFromStream reads, and the base state is written first to
            // match the read order.
            info.AddValue("RemediationRequest", RemediationRequest);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            RemediationRequest = info.GetValue<VariableOrValueDataType>("RemediationRequest");
        }
    }

}
