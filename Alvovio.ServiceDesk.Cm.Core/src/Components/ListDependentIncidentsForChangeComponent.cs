/*
 * Finds the incidents a change ticket depends on. It reads the ticket's process relationships from
 * the reporting storage gateway and keeps only those whose name marks the ticket as raised from an
 * incident. The ticket's tracking id comes from a literal value or a workflow variable. The kept
 * relationships are written as an array into the workflow variable named by
 * RelatedProcessListVariable, which GetAddedData adds to the component's declared data.
 * WriteToStream saves both settings and ReadFromStream restores them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.Services;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble.ReportingStorageGateway;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
	/// <summary>
	/// Retrieves a list of Dependent incindents for a change ticket
	/// </summary>
	[ComponentName("List Dependent Incidents For Change")]
	public class ListDependentIncidentsForChangeComponent : SimpleChangeProcessComponent
	{
		VariableOrValueDataType _changeTicketTrackingId = new VariableOrValueDataType(typeof(string));

		/// <summary>
		/// Session ID of the Change ticket
		/// </summary>
		[PropertyIndex(0)]
		[DisplayName("Session (Tracking) Id of Change Ticket")]
		[VariableType(typeof(string))]
		[Category("Input")]
		public VariableOrValueDataType ChangeTicketTrackingId
		{
			get { return _changeTicketTrackingId; }
			set { _changeTicketTrackingId = value; }
		}


		/// <summary>
		/// Names the output variable. Changing it at design time changes both where DoRun writes
		/// and what GetAddedData declares.
		/// </summary>
		string _relatedProcessListVariable = "DependentIncidentList";

		/// <summary>
		/// List of Dependent Incidents 
		/// </summary>
		[PropertyIndex(0)]
		[VariableType(typeof(ReportProcessRelationship), true, true)]
		[Category("Output")]
		public string RelatedProcessListVariable
		{
			get { return _relatedProcessListVariable; }
			set { _relatedProcessListVariable = value; }
		}


		  /// <summary>
		/// do the work
		/// </summary>
		public override void DoRun(Alvovio.ServiceDesk.Cm.Core.ChangeManagementDataService cmDataService, LogicBase.Core.Data.IData data)
		{
		    var reportingStorageGateway = new ProcessReportingServiceFacade(GetProxy<ReportingStorageGatewayService>(data));
		    var relationships = reportingStorageGateway.ListProcessRelationshipsForTrackingId(GetSessionID(data),
		                                                                                      ChangeTicketTrackingId.GetString(data));
		    // Both sides are lowercased and trimmed before comparing, so " RFC WAS CREATED FROM
		    // THIS INCIDENT: " matches. A null or empty name is skipped before the comparison is
		    // reached.
		    var incidents=(from relationship in relationships where !string.IsNullOrEmpty(relationship.Name) && "RFC was created from this incident:".ToLower().Trim().Equals(relationship.Name.ToLower().Trim()) select relationship).ToList();
            // With no matching relationship, an empty array rather than null is stored, so the
            // variable is set after every completed run.
            data[RelatedProcessListVariable] = incidents.ToArray();
		}


        public override LogicBase.Core.Data.DataDefinition[] GetAddedData()
        {
            return new List<DataDefinition>(base.GetAddedData()){new DataDefinition(RelatedProcessListVariable, typeof (ReportProcessRelationship), true)}.ToArray();
        }

        /// <summary>
        /// These keys must stay identical to those read in ReadFromStream, since the two methods
        /// pair each setting by its name.
        /// </summary>
        public override void WriteToStream(ObjectWriteStream info)
        {
			base.WriteToStream(info);
            info.AddValue("ChangeTicketTrackingId", ChangeTicketTrackingId);
            info.AddValue("RelatedProcessListVariable", RelatedProcessListVariable);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
			base.ReadFromStream(info);
            ChangeTicketTrackingId = info.GetValue<VariableOrValueDataType>("ChangeTicketTrackingId");
            RelatedProcessListVariable = info.GetString("RelatedProcessListVariable");
        }
	}
}
