namespace Alvovio.ServiceDesk.Cm.Core.DataTypes
{
	using System;

	using LogicBase.Framework;

	/// <summary>
	/// Defines data for the ServiceDeskProcessType enum
	/// </summary>
	[Serializable]
	public class ServiceDeskProcessData
	{
		#region Fields

		/// <summary>
		/// Not mapped to a table; carries one process entry for a ticket between components and
		/// relies on the serializable attribute.
		/// </summary>
		private string _ticketNumber;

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

		private string _serviceId;

		/// <summary>
		/// Id for the ServiceDesk data type defining this ServiceDeskProcessData instance
		/// </summary>
		public string ServiceId
		{
			get
			{
				return _serviceId;
			}
			set
			{
				_serviceId = value;
			}
		}

		private ServiceDeskProcessType _processType;

		/// <summary>
		/// The ServiceDeskProcessType member for this enum value
		/// </summary>
		public ServiceDeskProcessType ProcessType
		{
			get
			{
				return _processType;
			}
			set
			{
				_processType = value;
			}
		}

		private string _processTitle;

		/// <summary>
		/// The title for this enum value
		/// </summary>
		public string ProcessTitle
		{
			get
			{
				return _processTitle;
			}
			set
			{
				_processTitle = value;
			}
		}

		private string _workflowTrackingId;

		/// <summary>
		/// The tracking id of some process associated for this enum value
		/// </summary>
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

		#endregion

		/// <summary>
		/// Parameters are stored as given with no null or format checks, so any of them may be null
		/// afterwards.
		/// </summary>
		public ServiceDeskProcessData(string ticketNumber, string serviceId, ServiceDeskProcessType processType, string processTitle, string workflowTrackingId)
		{
			_ticketNumber = ticketNumber;
			_serviceId = serviceId;
			_processType = processType;
			_processTitle = processTitle;
			_workflowTrackingId = workflowTrackingId;
		}

		/// <summary>
		/// Needed for serialization and data handlers, which build the object empty and then fill
		/// its properties.
		/// </summary>
		public ServiceDeskProcessData()
		{
		}
	}
}
