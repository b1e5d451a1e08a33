/*
 * Records a link between a workflow tracking id and ticket and another process, stored as a row of
 * the CmRelatedProcess table through relational mapping attributes. The six-argument constructor
 * fills every column. The parameterless constructor leaves the strings null and CascadeClose
 * false. Every property is a direct read and write of its field.
 */
namespace Alvovio.ServiceDesk.Cm.Core.DataTypes
{
	using System;

	using LogicBase.Core.Messaging.Implementations;
	using LogicBase.Framework;

	[Serializable]
	[RelationalMappingTable("CmRelatedProcess")]
	public class CmRelatedProcess : AbstractRelationalMappingObject
	{
		#region Instance Members

		/// <summary>
		/// Workflow tracking id comes before ticket number here, which is the reverse of the
		/// CmAssignment constructor. Both are strings, so swapped arguments compile without error.
		/// </summary>
		public CmRelatedProcess( string workflowTrackingId, string ticketNumber,
			string processRelationshipId, string ticketTitle, string ticketType, bool cascadeClose )
		{

			_workflowTrackingId = workflowTrackingId;
			_ticketNumber = ticketNumber;
			_processRelationshipId = processRelationshipId;
			_ticketTitle = ticketTitle;
			_ticketType = ticketType;
			_cascadeClose = cascadeClose;
		}

		public CmRelatedProcess()
		{
		}

		#region Fields

		private string _workflowTrackingId;

		/// <summary>
		/// Associated workflow tracking id.
		/// </summary>
		[RelationalMappingField("WorkflowTrackingId")]
		public string WorkflowTrackingId
		{
			get
			{
				return _workflowTrackingId;
			}
			set
			{
				_workflowTrackingId = value;
			}
		}

		private string _ticketNumber;

		/// <summary>
		/// Associated ticket number.
		/// </summary>
		[RelationalMappingField("TicketNumber")]
		public string TicketNumber
		{
			get
			{
				return _ticketNumber;
			}
			set
			{
				_ticketNumber = value;
			}
		}

		private string _processRelationshipId;

		/// <summary>
		/// Associated process relationship ID.
		/// </summary>
		[RelationalMappingField("ProcessRelationshipId")]
		public string ProcessRelationshipId
		{
			get
			{
				return _processRelationshipId;
			}
			set
			{
				_processRelationshipId = value;
			}
		}

		/// <summary>
		/// This is the only column in this type whose attribute gives an explicit column type,
		/// nvarchar(1024).
		/// </summary>
		private string _ticketTitle;

		/// <summary>
		/// Associated ticket title
		/// </summary>
		[RelationalMappingField("TicketTitle", "nvarchar(1024)")]
		public string TicketTitle
		{
			get
			{
				return _ticketTitle;
			}
			set
			{
				_ticketTitle = value;
			}
		}

		private string _ticketType;

		/// <summary>
		/// Associated ticket type
		/// </summary>
		[RelationalMappingField("TicketType")]
		public string TicketType
		{
			get
			{
				return _ticketType;
			}
			set
			{
				_ticketType = value;
			}
		}

		/// <summary>
		/// The initializer only restates the bool default. The second constructor overwrites it.
		/// </summary>
		private bool _cascadeClose = false;

		[RelationalMappingField("CascadeClose")]
		public bool CascadeClose
		{
			get
			{
				return _cascadeClose;
			}
			set
			{
				_cascadeClose = value;
			}
		}
		#endregion

		#endregion

		#region Overrides of AbstractRelationalMappingObject

		/// <summary>
		/// Always returns an empty array, so no related-process record is reported invalid by this
		/// check.
		/// </summary>
		protected override InvalidReason[] RunValidation()
		{
			return new InvalidReason[0];
		}

		#endregion
	}
}
