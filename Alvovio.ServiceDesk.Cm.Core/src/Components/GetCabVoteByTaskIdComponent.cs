/*
 * Looks up a CAB vote by workflow task ID. The task ID input is resolved from the workflow data,
 * and the vote returned by the data service is stored in the data under the name held by
 * CabVoteVariable. GetAddedData declares that variable as a CabVote so that later steps can use
 * it. Both the input and the output name are persisted.
 */
using System.Collections.Generic;
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("Get CAB Vote By Task ID")]
    public class GetCabVoteByTaskIdComponent: SimpleChangeProcessComponent
    {
        private VariableOrValueDataType _taskId = new VariableOrValueDataType(typeof(string));
        /// <summary>
        /// Holds the name of the output variable, not the vote itself; the default is
        /// "CabVoteObject".
        /// </summary>
        private string _cabVoteVariable = "CabVoteObject";

        [DisplayName("Task Id")]
        [VariableType(typeof(string))]
        [Category("Input")]
        public VariableOrValueDataType TaskId
        {
            get { return _taskId; }
            set { _taskId = value; }
        }

        [VariableType(typeof(CabVote), false, true)]
        [Category("Output")]
        public string CabVoteVariable
        {
            get { return _cabVoteVariable; }
            set { _cabVoteVariable = value; }
        }

        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            var taskId = TaskId.GetString(data);
            // The service's result is stored without any check.
            data[CabVoteVariable] = cmDataService.GetCabVoteByTaskId(taskId);
        }

        public override DataDefinition[] GetAddedData()
        {
            return new List<DataDefinition>(base.GetAddedData())
                       {
                           new DataDefinition(CabVoteVariable, typeof(CabVote))
                       }.ToArray();
        }

        #region Input/Output Serialization
        public override void WriteToStream(LogicBase.Framework.ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("TaskId", TaskId);
            info.AddValue("CabVoteVariable", CabVoteVariable);
        }

        /// <summary>
        /// CabVoteVariable is read unconditionally, so the key must exist in the stream.
        /// </summary>
        public override void ReadFromStream(LogicBase.Framework.ObjectReadStream info)
        {
            base.ReadFromStream(info);
            TaskId = info.GetValue<VariableOrValueDataType>("TaskId");
            CabVoteVariable = info.GetString("CabVoteVariable");
        }
        #endregion
    }
}
