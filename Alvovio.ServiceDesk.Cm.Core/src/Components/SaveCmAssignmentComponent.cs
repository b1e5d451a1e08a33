/*
 * Saves a change management task assignment by resolving it from its variable or literal value and
 * passing it to CreateOrUpdateCmAssignment on the change management data service. Unlike the
 * removal component, nothing here touches the workflow task tied to the assignment.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
	[ComponentName("Save Change Management Task")]
	public class SaveCmAssignmentComponent : SimpleChangeProcessComponent
	{
		VariableOrValueDataType _assignmentToSave = new VariableOrValueDataType(typeof(CmAssignment));

		/// <summary>
		/// The CM assignment to save
		/// </summary>
		[PropertyIndex(0)]
		[DisplayName("Task Assignment to Save")]
		[VariableType(typeof(CmAssignment))]
		[Category("Input")]
		public VariableOrValueDataType AssignmentToSave
		{
			get { return _assignmentToSave; }
			set { _assignmentToSave = value; }
		}

		  /// <summary>
		/// do the work
		/// </summary>
		public override void DoRun(Alvovio.ServiceDesk.Cm.Core.ChangeManagementDataService cmDataService, LogicBase.Core.Data.IData data)
		{
			cmDataService.CreateOrUpdateCmAssignment(AssignmentToSave.GetValue<CmAssignment>(data));
		}

		public override void WriteToStream(ObjectWriteStream info)
		{
			base.WriteToStream(info);
			info.AddValue("AssignmentToSave", AssignmentToSave);
		}

		/// <summary>
		/// Restores the assignment setting under the AssignmentToSave key that WriteToStream
		/// writes, after reading the base state.
		/// </summary>
		public override void ReadFromStream(ObjectReadStream info)
		{
			base.ReadFromStream(info);
			AssignmentToSave = info.GetValue<VariableOrValueDataType>("AssignmentToSave");
		}
	}
}
