/*
 * Looks up a subtask assignment by task ID through the incident management data service and stores
 * it in the process data. DoRun resolves the TaskId input to a string, calls the service, and
 * writes the result under SubtaskAssignmentVariable. GetAddedData declares that variable as a
 * SubTaskAssignment so later steps can read it. Both properties round-trip through the stream
 * methods under matching keys.
 */
using System.ComponentModel;
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using LogicBase.Core;
using LogicBase.Core.Components.Specialized;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Utilities;
using LogicBase.Framework;


namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Get Subtask Assignment By Task Id")]
    public class GetSubTaskAssignmentByTaskId : IncidentProcessComponent
    {
        #region Component Properties

        [System.ComponentModel.DisplayName("Task Id")]
        [Category("Input")]
        [VariableType(typeof(string))]
        public VariableOrValueDataType TaskId
        {
            get { return _taskId; }
            set { _taskId = value; }
        }

        private VariableOrValueDataType _taskId = new VariableOrValueDataType(typeof(string));

        /// <summary>
        /// This is the default output variable name. The same property value drives both the write
        /// in DoRun and the declaration in GetAddedData, so the two stay in step.
        /// </summary>
        private string _subtaskAssignmentVariable = "SubtaskAssignmentObject";

        [Category("Output")]
        [VariableType(typeof(SubTaskAssignment), false, true)]
        public string SubtaskAssignmentVariable
        {
            get { return _subtaskAssignmentVariable; }
            set { _subtaskAssignmentVariable = value; }
        }

        #endregion

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // The ID is passed on as a string without being checked or parsed here.
            string taskId = TaskId.GetString(data);
            data[SubtaskAssignmentVariable] = imDataService.GetSubtaskAssignmentByTaskId(taskId);
        }

        public override DataDefinition[] GetAddedData()
        {
            // The base class's definitions come first and this one is appended, so nothing the
            // base declares is lost.
            return new System.Collections.Generic.List<DataDefinition>(base.GetAddedData())
            {new DataDefinition(SubtaskAssignmentVariable, typeof(SubTaskAssignment))}.ToArray();
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("TaskId", TaskId);
            info.AddValue("SubtaskAssignmentVariable", SubtaskAssignmentVariable);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            // The value is read back with the same key WriteToStream used, so both keys must
            // change together.
            TaskId = info.GetValue<VariableOrValueDataType>("TaskId");
            SubtaskAssignmentVariable = info.GetString("SubtaskAssignmentVariable");
        }
    }
}
