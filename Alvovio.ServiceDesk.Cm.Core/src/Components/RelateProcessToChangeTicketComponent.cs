/*
 * Links another process to a change ticket in two stores. First it saves a session-join
 * relationship in reporting storage, with the ticket's session id as parent and the given tracking
 * id as child. It then looks up the child process's report to get its report id, title and service
 * id. These, together with the auto-close flag, are passed to the change management data service.
 * The relationship name set here differs from the names the dependent-incident and
 * dependent-problem listings filter on, so links made here do not appear in those lists.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble.ReportingStorageGateway;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using LogicBase.Framework.Utilities;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
	[ComponentName("Relate Process to Change Ticket")]
	public class RelateProcessToChangeTicketComponent : SimpleChangeProcessComponent
	{
		VariableOrValueDataType _changeTicket = new VariableOrValueDataType(typeof(ChangeTicket));

		/// <summary>
		/// The changeTicket to be related
		/// </summary>
		[PropertyIndex(0)]
		[DisplayName("Change Ticket")]
		[VariableType(typeof(ChangeTicket))]
		[Category("Input")]
		public VariableOrValueDataType ChangeTicket
		{
			get { return _changeTicket; }
			set { _changeTicket = value; }
		}



		VariableOrValueDataType _relatedProcessTrackingId = new VariableOrValueDataType(typeof(string));

		/// <summary>
		/// Session ID of the process to relate to changeTicket
		/// </summary>
		[PropertyIndex(1)]
		[DisplayName("Session (Tracking) Id of Related Process")]
		[VariableType(typeof(string))]
		[Category("Input")]
		public VariableOrValueDataType RelatedProcessTrackingId
		{
			get { return _relatedProcessTrackingId; }
			set { _relatedProcessTrackingId = value; }
		}

        /// <summary>
        /// Resolved as a bool in DoRun and carried into the CmRelatedProcess; nothing else in this
        /// component acts on it.
        /// </summary>
        VariableOrValueDataType _cascadeClose = new VariableOrValueDataType(typeof(bool));

        
        /// <summary>
        /// whether the related process is to be closed automatically
        /// </summary>
        [PropertyIndex(2)]
        [DisplayName("Auto-close This Process?")]
        [VariableType(typeof(bool))]
        [Category("Input")]
        public VariableOrValueDataType CascadeClose
        {
            get { return _cascadeClose; }
            set { _cascadeClose = value; }
        }



		/// <summary>
		/// do the work
		/// </summary>
		public override void DoRun(Alvovio.ServiceDesk.Cm.Core.ChangeManagementDataService cmDataService, LogicBase.Core.Data.IData data)
		{
			var relationship = new ReportProcessRelationship();
			// A sequential GUID is generated here so the same id can be handed to the change
			// management record built below.
			relationship.ReportProcessRelationshipID = GuidUtil.SequentialGuid().ToString();
			relationship.ParentProcessID = ChangeTicket.GetValue<ChangeTicket>(data).SessionId;
			relationship.ChildProcessID = RelatedProcessTrackingId.GetString(data);
			relationship.Name = "Related Ticket";
			relationship.IsSessionJoin = true;
			var reportingStorageGateway = new ProcessReportingServiceFacade(GetProxy<ReportingStorageGatewayService>(data));
			reportingStorageGateway.SaveProcessRelationship(GetSessionID(data), relationship);

			// The tracking id is used as the execution context id for this lookup. If the lookup
			// or the later data service call fails, the relationship saved above stays in
			// reporting storage.
			var relatedProcessReport = GetProxy<ReportingStorageGatewayService>(data).GetProcessByExecutionContextID(GetSessionID(data), RelatedProcessTrackingId.GetString(data));
			var relatedProcess = new CmRelatedProcess(relationship.ChildProcessID, relatedProcessReport.ReportProcessID, relationship.ReportProcessRelationshipID, relatedProcessReport.ProcessTitle, relatedProcessReport.ServiceID,CascadeClose.GetValue<bool>(data));
            cmDataService.RelateProcessToChangeTicket(ChangeTicket.GetValue<ChangeTicket>(data), relatedProcess);
		}

		/// <summary>
		/// These key names pair with those read back in ReadFromStream.
		/// </summary>
		public override void WriteToStream(ObjectWriteStream info)
		{
			base.WriteToStream(info);
			info.AddValue("ChangeTicket", ChangeTicket);
			info.AddValue("RelatedProcessTrackingId", RelatedProcessTrackingId);
            info.AddValue("CascadeClose", CascadeClose);
		}

		public override void ReadFromStream(ObjectReadStream info)
		{
			base.ReadFromStream(info);
			ChangeTicket = info.GetValue<VariableOrValueDataType>("ChangeTicket");
			RelatedProcessTrackingId = info.GetValue<VariableOrValueDataType>("RelatedProcessTrackingId");
            CascadeClose = info.GetValue<VariableOrValueDataType>("CascadeClose");
		}
	
	}
}
