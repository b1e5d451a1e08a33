/*
 * Deletes a change approval board. The CAB ID input, a variable or a literal string, is resolved
 * against the workflow data and passed to the data service's DeleteChangeApprovalBoard. Only the
 * ID is persisted, under the key "CabId", after the base component's settings.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("Delete CAB")]
    public class DeleteCabComponent : SimpleChangeProcessComponent
    {
        private VariableOrValueDataType _cabId = new VariableOrValueDataType(typeof(string));
        
        [Category("Input")]
        [VariableType(typeof(string))]
        public VariableOrValueDataType CabId
        {
            get { return _cabId; }
            set { _cabId = value; }
        }

        /// <summary>
        /// The ID is resolved at run time, so a variable input yields whatever value it holds when
        /// this step runs.
        /// </summary>
        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            cmDataService.DeleteChangeApprovalBoard(CabId.GetString(data));
        }

        #region Input/Output Serialization
        public override void WriteToStream(LogicBase.Framework.ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("CabId", CabId);
        }

        public override void ReadFromStream(LogicBase.Framework.ObjectReadStream info)
        {
            base.ReadFromStream(info);
            CabId = info.GetValue<VariableOrValueDataType>("CabId");
        }
        #endregion
    }
}
