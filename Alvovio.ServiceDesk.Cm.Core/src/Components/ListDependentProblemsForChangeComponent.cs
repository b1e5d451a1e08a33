/*
 * Lists the problems a change ticket is set to resolve. It fetches the process relationships
 * recorded for the ticket's tracking id through the reporting storage gateway and keeps those
 * named as problem-resolution links. The tracking id is taken from a fixed value or a workflow
 * variable. The kept relationships go, as an array, into the variable whose name
 * RelatedProcessListVariable holds. GetAddedData publishes that variable's definition, and the
 * stream methods save and reload both settings.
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
	/// Retrieves a list of Dependent problems for a change ticket
	/// </summary>
	[ComponentName("List Dependent Problems For Change")]
	public class ListDependentProblemsForChangeComponent : SimpleChangeProcessComponent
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
        /// This default output name differs from the incident listing's default, so the two lists
        /// land in separate variables unless someone renames one of them.
        /// </summary>
        private string _relatedProcessListVariable = "DependentProblemList";

		/// <summary>
		/// List of Dependent problems 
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
		    // Matching ignores case and surrounding whitespace on both sides. A relationship named
		    // "will resolve problem:" is kept, but one named "Will Resolve Problem" without the
		    // colon is not.
		    var problems=(from relationship in relationships where !string.IsNullOrEmpty(relationship.Name) && "Will Resolve Problem:".ToLower().Trim().Equals(relationship.Name.ToLower().Trim()) select relationship).ToList();
            data[RelatedProcessListVariable] = problems.ToArray();
		}


        public override LogicBase.Core.Data.DataDefinition[] GetAddedData()
        {
            // Copies the base definitions and appends the output variable under its current name,
            // so a renamed output is declared under the new name.
            return new List<DataDefinition>(base.GetAddedData()){new DataDefinition(RelatedProcessListVariable, typeof (ReportProcessRelationship), true)}.ToArray();
        }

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
