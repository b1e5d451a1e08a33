/*
 * Saves a change approval board. DoRun resolves the board from its variable or literal value and
 * passes it unchanged to CreateOrUpdateChangeApprovalBoard on the change management data service.
 * The single setting is written and read under the CabToSave key.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
	[ComponentName("Save CAB")]
	public class SaveCabComponent : SimpleChangeProcessComponent
	{
		VariableOrValueDataType _cabToSave = new VariableOrValueDataType(typeof(ChangeApprovalBoard));

		/// <summary>
		/// The Change approval board to save
		/// </summary>
		[VariableType(typeof(ChangeApprovalBoard))]
		[Category("Input")]
		public VariableOrValueDataType CabToSave
		{
			get { return _cabToSave; }
			set { _cabToSave = value; }
		}

		  /// <summary>
		/// do the work
		/// </summary>
		public override void DoRun(Alvovio.ServiceDesk.Cm.Core.ChangeManagementDataService cmDataService, LogicBase.Core.Data.IData data)
		{
			ChangeApprovalBoard changeApprovalBoard = CabToSave.GetValue<ChangeApprovalBoard>(data);
            cmDataService.CreateOrUpdateChangeApprovalBoard(changeApprovalBoard);
		}

		public override void WriteToStream(ObjectWriteStream info)
		{
			base.WriteToStream(info);
			info.AddValue("CabToSave", CabToSave);
		}

		/// <summary>
		/// Reads the board setting back under the same key WriteToStream writes, after the base
		/// state.
		/// </summary>
		public override void ReadFromStream(ObjectReadStream info)
		{
			base.ReadFromStream(info);
			CabToSave = info.GetValue<VariableOrValueDataType>("CabToSave");
		}
	}
}
