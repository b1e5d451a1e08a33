/*
 * Undoes a link between a change ticket and a related process. DoRun first deletes the matching
 * relationship from reporting storage, then asks the change management data service to remove the
 * related process from the ticket's record. This reverses the two stores that
 * RelateProcessToChangeTicketComponent writes. The ticket and the relationship are given as
 * variables or values and are persisted through the stream methods.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble.ReportingStorageGateway;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
	[ComponentName("Remove Related Process")]
	public class RemoveRelatedProcessComponent : SimpleChangeProcessComponent
	{
		/// <summary>
		/// Resolved twice per run in DoRun, once for the reporting parent id and once for the data
		/// service call.
		/// </summary>
		VariableOrValueDataType _changeTicket = new VariableOrValueDataType(typeof(ChangeTicket));

		[PropertyIndex(0)]
		[DisplayName("Change Ticket")]
		[VariableType(typeof(ChangeTicket))]
		[Category("Input")]
		public VariableOrValueDataType ChangeTicket
		{
			get { return _changeTicket; }
			set { _changeTicket = value; }
		}



		VariableOrValueDataType _relationshipToRemove = new VariableOrValueDataType(typeof(CmRelatedProcess));

		/// <summary>
		/// The relationship to remove
		/// </summary>
		[PropertyIndex(1)]
		[DisplayName("Relationship to Remove")]
		[VariableType(typeof(CmRelatedProcess))]
		[Category("Input")]
		public VariableOrValueDataType RelationshipToRemove
		{
			get { return _relationshipToRemove; }
			set { _relationshipToRemove = value; }
		}

		  /// <summary>
		/// do the work
		/// </summary>
		public override void DoRun(Alvovio.ServiceDesk.Cm.Core.ChangeManagementDataService cmDataService, LogicBase.Core.Data.IData data)
		{
			// Only the parent and child ids are filled in; the relationship id, name and join flag
			// stay at their defaults.
			var relationship = new ReportProcessRelationship();
			// The parent id is the change ticket's session id, as RelateProcessToChangeTicketComponent
			// stored it, and the child is the related process's workflow tracking id; the delete
			// matches on this pair, not on a relationship id.
			relationship.ParentProcessID = ChangeTicket.GetValue<ChangeTicket>(data).SessionId;
			relationship.ChildProcessID = RelationshipToRemove.GetValue<CmRelatedProcess>(data).WorkflowTrackingId;
			var reportingStorageGateway = new ProcessReportingServiceFacade(GetProxy<ReportingStorageGatewayService>(data));
			reportingStorageGateway.DeleteProcessRelationship(GetSessionID(data), relationship);
            // If the reporting delete throws, this call is never reached and the ticket's record
            // still lists the process.
            cmDataService.RemoveRelatedProcessFromChangeTicket(ChangeTicket.GetValue<ChangeTicket>(data), RelationshipToRemove.GetValue<CmRelatedProcess>(data));
		}

		public override void WriteToStream(ObjectWriteStream info)
		{
			base.WriteToStream(info);
			info.AddValue("ChangeTicket", ChangeTicket);
			info.AddValue("RelationshipToRemove", RelationshipToRemove);
		}

		/// <summary>
		/// Keys must match those used in WriteToStream.
		/// </summary>
		public override void ReadFromStream(ObjectReadStream info)
		{
			base.ReadFromStream(info);
			ChangeTicket = info.GetValue<VariableOrValueDataType>("ChangeTicket");
			RelationshipToRemove = info.GetValue<VariableOrValueDataType>("RelationshipToRemove");
		}
	}
}
