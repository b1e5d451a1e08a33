/*
 * Completes a change management task assignment. The change ticket and the assignment are read
 * from the workflow data, and the completing user is resolved. The data service then records the
 * completion, and the matching workflow task is closed for that same user. Because the completion
 * is recorded before the task is closed, a failure in the web service call leaves the assignment
 * completed but its workflow task still open.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble.WorkflowTasks;
using LogicBase.Core.PropertySheets;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("Complete Change Management Task")]
    public class CompleteCmAssignmentComponent : SimpleChangeProcessComponent
    {
        private VariableOrValueDataType _changePlan = new VariableOrValueDataType(typeof(ChangeTicket));
        private VariableOrValueDataType _assignment = new VariableOrValueDataType(typeof(CmAssignment));
        private VariableOrValueDataType _completedBy = new VariableOrValueDataType(typeof(string));

        [DisplayName("Change Plan to Modify")]
        [Category("Input")]
        [VariableType(typeof(ChangeTicket))]
        [PropertyIndex(0)]
        public VariableOrValueDataType ChangePlan
        {
            get { return _changePlan; }
            set { _changePlan = value; }
        }

        [PropertyIndex(1)]
        [VariableType(typeof(CmAssignment))]
        [DisplayName("Task Assignment to Complete")]
        [Category("Input")]
        public VariableOrValueDataType Assignment
        {
            get { return _assignment; }
            set { _assignment = value; }
        }

        [DisplayName("Completed By")]
        [Category("Input")]
        [PropertyIndex(2)]
        [VariableType(typeof(string))]
        public VariableOrValueDataType CompletedBy
        {
            get { return _completedBy; }
            set { _completedBy = value; }
        }

        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            var changeTicket = ChangePlan.GetValue<ChangeTicket>(data);
            var assignment = Assignment.GetValue<CmAssignment>(data);

            // CompletedBy is optional. When it is not filled in, or it resolves to null or an
            // empty string, the assignment's Assignee is used instead. For example, an input
            // variable holding "" falls through to Assignee.
            string completedBy = null;
            if (CompletedBy.IsFilledIn())
            {
                completedBy = CompletedBy.GetString(data);
                
            }
            if (string.IsNullOrEmpty(completedBy))
            {
                completedBy = assignment.Assignee;
            }
            
            cmDataService.CompleteCmAssignment(changeTicket, assignment, completedBy);
            CloseWorkflowTask(assignment, completedBy, data);
        }

        #region Input/Output Serialization
        public override void WriteToStream(LogicBase.Framework.ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("ChangePlan", ChangePlan);
            info.AddValue("Assignment", Assignment);
            info.AddValue("CompletedBy", CompletedBy);
        }


        public override void ReadFromStream(LogicBase.Framework.ObjectReadStream info)
        {
            base.ReadFromStream(info);
            ChangePlan = info.GetValue<VariableOrValueDataType>("ChangePlan");
            Assignment = info.GetValue<VariableOrValueDataType>("Assignment");
            // CompletedBy is read only if the key is present, so streams written without it still
            // load and keep the newly constructed string input.
            if (info.ContainsValue("CompletedBy"))
            {
                CompletedBy = info.GetValue<VariableOrValueDataType>("CompletedBy");
            }
        }
        #endregion
        /// <summary>
        /// Closes the workflow task whose ID is stored on the assignment, passing the assignment's
        /// last comments and the resolved user to CompleteTaskByUser.
        /// </summary>
        private void CloseWorkflowTask(CmAssignment assignment, string completedBy, IData data)
        {
            GetProxy<LogicBase.Core.Ensemble.WorkflowTasks.WorkflowTasks>(data).CompleteTaskByUser(GetSessionID(data), assignment.TaskId, assignment.LastComments, completedBy);
        }
    }
}
