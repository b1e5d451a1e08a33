/*
 * Cancels CAB voting on a change ticket. The workflow task of every vote is removed through the
 * WorkflowTasks web service, and then the data service is asked to cancel the voting itself. Tasks
 * are removed one vote at a time, so a failure partway through leaves the earlier tasks removed
 * and the voting not yet cancelled.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("Cancel CAB Voting")]
    public class CancelCabVotingComponent:SimpleChangeProcessComponent
    {
        private VariableOrValueDataType _changePlan = new VariableOrValueDataType(typeof(ChangeTicket));

        [Category("Input")]
        [VariableType(typeof(ChangeTicket))]
        public VariableOrValueDataType ChangePlan
        {
            get { return _changePlan; }
            set { _changePlan = value; }
        }

        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            var changePlan = ChangePlan.GetValue<ChangeTicket>(data);
            foreach (var cabVote in changePlan.Votes)
            {
                RemoveWorkflowTask(cabVote.TaskId, data);
            }

            cmDataService.CancelCabVoting(changePlan);
        }

        #region Input/Output Serialization
        public override void WriteToStream(LogicBase.Framework.ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("ChangePlan", ChangePlan);
        }

        public override void ReadFromStream(LogicBase.Framework.ObjectReadStream info)
        {
            base.ReadFromStream(info);
            ChangePlan = info.GetValue<VariableOrValueDataType>("ChangePlan");
        }
        #endregion

        /// <summary>
        /// Gets a WorkflowTasks proxy configured from the current data and removes the task under
        /// this run's session ID, passing an empty string as the last argument.
        /// </summary>
        private void RemoveWorkflowTask(string taskId, IData data)
        {
            GetProxy<LogicBase.Core.Ensemble.WorkflowTasks.WorkflowTasks>(data).RemoveTask(GetSessionID(data), taskId, string.Empty);
        }
    }
}
