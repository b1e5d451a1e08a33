/*
 * Records a CAB member's vote. DoRun resolves the vote and, unless its status is still
 * HasNotVoted, completes its workflow task in the member's name with the vote comments. It then
 * stores the vote through the change management data service. Because the task is completed first,
 * an exception from CompleteTaskByUser stops the run before the vote is saved.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble.WorkflowTasks;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{    
    [ComponentName("Save CAB Vote")]
	public class SaveCabVoteComponent : SimpleChangeProcessComponent
	{
		VariableOrValueDataType _cabVoteToSave = new VariableOrValueDataType(typeof(CabVote));

		/// <summary>
		/// The Change approval vote to save
		/// </summary>
		[VariableType(typeof(CabVote))]
		[Category("Input")]
		public VariableOrValueDataType CabVoteToSave
		{
			get { return _cabVoteToSave; }
			set { _cabVoteToSave = value; }
		}

		  /// <summary>
		/// do the work
		/// </summary>
		public override void DoRun(Alvovio.ServiceDesk.Cm.Core.ChangeManagementDataService cmDataService, LogicBase.Core.Data.IData data)
		{
			CabVote cabVote = CabVoteToSave.GetValue<CabVote>(data);
		    // A vote still at HasNotVoted is saved without touching its task, so the task stays
		    // open until a later save carries any other status.
		    if (cabVote.VoteStatus != CabVoteStatus.HasNotVoted)
			{
				CloseWorkflowTask(cabVote, data);
			}
		    cmDataService.CreateOrUpdateCabVote(cabVote);
		}

		public override void WriteToStream(ObjectWriteStream info)
		{
			base.WriteToStream(info);
			info.AddValue("CabVoteToSave", CabVoteToSave);
		}

		public override void ReadFromStream(ObjectReadStream info)
		{
			base.ReadFromStream(info);
			CabVoteToSave = info.GetValue<VariableOrValueDataType>("CabVoteToSave");
		}

		/// <summary>
		/// CLoses the workflow task associated with the CAB vote
		/// </summary>
		private void CloseWorkflowTask(CabVote vote, LogicBase.Core.Data.IData data)
		{
		    var workflowTasks = GetProxy<WorkflowTasks>(data);
		    workflowTasks.CompleteTaskByUser(GetSessionID(data), vote.TaskId,
		                                     vote.VoteComments, vote.CabMemberUserId);
		}
	}
}
