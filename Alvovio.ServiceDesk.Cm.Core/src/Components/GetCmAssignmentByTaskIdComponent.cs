/*
 * Fetches a change-management assignment for a task id through the ChangeManagementDataService and
 * stores it in the process data under CmAssignmentVariable, which defaults to
 * "CmAssignmentObject". GetAddedData declares that variable as a CmAssignment, and the stream
 * methods persist both settings.
 */
using System.Collections.Generic;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using System.ComponentModel;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("Get Change Management Assignment By Task ID")]
    public class GetCmAssignmentByTaskIdComponent : SimpleChangeProcessComponent
    {
        [DisplayName("Task Id")]
        [Category("Input")]
        [VariableType(typeof(string))]
        public VariableOrValueDataType TaskId
        {
            get { return _taskId; }
            set { _taskId = value; }
        }
        VariableOrValueDataType _taskId = new VariableOrValueDataType(typeof(string));

        [VariableType(typeof(CmAssignment), false, true)]
        [Category("Output")]
        public string CmAssignmentVariable
        {
            get { return _CmAssignmentVariable; }
            set { _CmAssignmentVariable = value; }
        }
        string _CmAssignmentVariable = "CmAssignmentObject";

        /// <summary>
        /// Executes the component
        /// </summary>
        /// <param name="cmDataService"></param>
        /// <param name="data"></param>
        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            // The task id is resolved as a string, either a literal or a variable from the process
            // data.
            string taskId = TaskId.GetString(data);

            // The service result is stored under the configured output name without any checks.
            data[CmAssignmentVariable] = cmDataService.GetCmAssignmentByTaskId(taskId);
        }

        public override DataDefinition[] GetAddedData()
        {
            // The base class's added data is kept, and the CmAssignment output is appended under
            // the same name DoRun writes to.
            return new List<DataDefinition>(base.GetAddedData()) { new DataDefinition(CmAssignmentVariable, typeof(CmAssignment)) }.ToArray();
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("TaskId", TaskId);
            info.AddValue("CmAssignmentVariable", CmAssignmentVariable);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            TaskId = info.GetValue<VariableOrValueDataType>("TaskId");
            // The input is read with GetValue and the output name with GetString, matching the
            // types WriteToStream stored.
            CmAssignmentVariable = info.GetString("CmAssignmentVariable");
        }
    }
}
