/*
 * Saves a change ticket. DoRun resolves the ticket from the configured variable or literal value
 * and passes it to CreateOrUpdateChangeRequest on the change management data service, making no
 * changes to it here. The input is stored under the ChangeRequest key by WriteToStream and read
 * back by ReadFromStream.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
	[ComponentName("Save Change Ticket")]
	public class SaveChangeTicketComponent : SimpleChangeProcessComponent
	{
		VariableOrValueDataType _changeRequest = new VariableOrValueDataType(typeof(ChangeTicket));

		/// <summary>
		/// The changeTicket to save
		/// </summary>
		[VariableType(typeof(ChangeTicket))]
		[Category("Input")]
		public VariableOrValueDataType ChangeRequest
		{
			get { return _changeRequest; }
			set { _changeRequest = value; }
		}

		  /// <summary>
		/// do the work
		/// </summary>
		public override void DoRun(ChangeManagementDataService cmDataService, IData data)
		{
			ChangeTicket changeRequest = ChangeRequest.GetValue<ChangeTicket>(data);
            cmDataService.CreateOrUpdateChangeRequest(changeRequest);
		}

		public override void WriteToStream(ObjectWriteStream info)
		{
			base.WriteToStream(info);
			info.AddValue("ChangeRequest", ChangeRequest);
		}

		/// <summary>
		/// Calls the base first, matching the order in WriteToStream, then restores the ticket
		/// setting.
		/// </summary>
		public override void ReadFromStream(ObjectReadStream info)
		{
			base.ReadFromStream(info);
			ChangeRequest = info.GetValue<VariableOrValueDataType>("ChangeRequest");
		}
	}
}
