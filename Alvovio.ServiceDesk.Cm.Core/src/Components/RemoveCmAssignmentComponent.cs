/*
 * Deletes a change management task assignment from a change ticket. DoRun resolves the ticket and
 * assignment from their variables or values and asks the change management data service to drop
 * the assignment. Only then does it remove the matching workflow task by the assignment's task id.
 * A failure in the data service call propagates and leaves the workflow task in place, while any
 * failure removing the task is swallowed.
 */
using System;
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble.WorkflowTasks;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
	[ComponentName("Remove Change Management Task")]
	public class RemoveCmAssignmentComponent : SimpleChangeProcessComponent
	{
		VariableOrValueDataType _changePlan = new VariableOrValueDataType(typeof(ChangeTicket));

		/// <summary>
		/// The ChangePlan to be modified
		/// </summary>
		[PropertyIndex(0)]
		[DisplayName("Change Plan to Modify")]
		[VariableType(typeof(ChangeTicket))]
		[Category("Input")]
		public VariableOrValueDataType ChangePlan
		{
			get { return _changePlan; }
			set { _changePlan = value; }
		}



		VariableOrValueDataType _assignment = new VariableOrValueDataType(typeof(CmAssignment));

		/// <summary>
		/// The assignment to be removed
		/// </summary>
		[PropertyIndex(1)]
		[DisplayName("Task Assignment to Remove")]
		[VariableType(typeof(CmAssignment))]
		[Category("Input")]
		public VariableOrValueDataType Assignment
		{
			get { return _assignment; }
			set { _assignment = value; }
		}

		  /// <summary>
		/// do the work
		/// </summary>
		public override void DoRun(Alvovio.ServiceDesk.Cm.Core.ChangeManagementDataService cmDataService, LogicBase.Core.Data.IData data)
		{
			// Both values are resolved once and shared by the data service call and the task
			// removal, so the same assignment object drives both.
			ChangeTicket changeTicket = ChangePlan.GetValue<ChangeTicket>(data);
			CmAssignment assignment = Assignment.GetValue<CmAssignment>(data);
			cmDataService.RemoveCmAssignment(changeTicket, assignment);
			RemoveWorkflowTask(assignment, data);
		}

		public override void WriteToStream(ObjectWriteStream info)
		{
			base.WriteToStream(info);
			info.AddValue("ChangePlan", ChangePlan);
			info.AddValue("Assignment", Assignment);
		}

		/// <summary>
		/// Restores the two settings under the same keys WriteToStream used.
		/// </summary>
		public override void ReadFromStream(ObjectReadStream info)
		{
			base.ReadFromStream(info);
			ChangePlan = info.GetValue<VariableOrValueDataType>("ChangePlan");
			Assignment = info.GetValue<VariableOrValueDataType>("Assignment");
		}

		/// <summary>
		/// Removes the workflow task of the assignment
		/// </summary>
		private void RemoveWorkflowTask(CmAssignment assignment, LogicBase.Core.Data.IData data)
		{
		    // Any exception from getting the proxy or removing the task is discarded, not only one
		    // for a missing task, so DoRun completes either way.
		    try
		    {
		        var workflowTasks = GetProxy<WorkflowTasks>(data);
		        workflowTasks.RemoveTask(GetSessionID(data), assignment.TaskId, string.Empty);
		    }
		    catch (Exception)
		    {
		        //ignore Missing Task
		    }
		}
	}
}
