/*
 * Lists change approval boards, choosing normal, emergency or all boards according to the
 * CabTypesToList setting, and stores the result in the process data under CabListVariable, which
 * defaults to "CabList". GetAddedData declares that name as a ChangeApprovalBoard output with the
 * extra true flag used by the list outputs. The stream methods persist the filter and the output
 * name.
 */
using System.Collections.Generic;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using System.ComponentModel;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("List CABs")]
    public class ListCabsComponent : SimpleChangeProcessComponent
    {

        /// <summary>
        /// This is a plain enum property, not a VariableOrValueDataType, so it is fixed when the
        /// component is configured and cannot come from process data. Its default is All.
        /// </summary>
        [Category("Input")]       
        [DisplayName("CAB List Filter")]
        public CabListType CabTypesToList
        {
            get { return _cabTypesToList; }
            set { _cabTypesToList = value; }
        }
        CabListType _cabTypesToList = CabListType.All;

        [Category("Output")]
        [VariableType(typeof(ChangeApprovalBoard), true, true)]
        public string CabListVariable
        {
            get { return _cabListVariable; }
            set { _cabListVariable = value; }
        }
        string _cabListVariable = "CabList";

        /// <summary>
        /// Executes the component
        /// </summary>
        /// <param name="cmDataService"></param>
        /// <param name="data"></param>
        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            // Normal and Emergency each have their own service call. All, and any other enum
            // value, falls through to the list of every board.
            switch (CabTypesToList)
            {
                case CabListType.Normal:
                    data[CabListVariable] = cmDataService.ListNormalChangeApprovalBoards();
                    break;
                case CabListType.Emergency:
                    data[CabListVariable] = cmDataService.ListEmergencyChangeApprovalBoards();
                    break;
                default:
                    data[CabListVariable] = cmDataService.ListAllChangeApprovalBoards();
                    break;
            }
        }

        public override DataDefinition[] GetAddedData()
        {
            // The extra true argument appears on the list outputs and not on the single-object
            // outputs. It matches the VariableType attribute on CabListVariable.
            return new List<DataDefinition>(base.GetAddedData()) { new DataDefinition(CabListVariable, typeof(ChangeApprovalBoard), true) }.ToArray();
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            // The enum is written as a value and read back with GetValue<CabListType>.
            info.AddValue("CabTypesToList", CabTypesToList);
            info.AddValue("CabListVariable", CabListVariable);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            CabTypesToList = info.GetValue<CabListType>("CabTypesToList");
            CabListVariable = info.GetString("CabListVariable");
        }

    }
}
