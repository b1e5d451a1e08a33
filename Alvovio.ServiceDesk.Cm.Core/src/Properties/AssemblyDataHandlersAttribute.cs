/*
 * Applies the attribute to the assembly itself. Any instance of it exposes a fixed list of data
 * handlers covering this assembly's types. Types that hold several values are wrapped in
 * MultipleValueDataHandler, and enum types such as AssignmentType and AssignmentCloseCode are
 * wrapped in EnumValueDataHandler. The list is built once in the static constructor and shared by
 * every instance.
 */
[assembly: Alvovio.ServiceDesk.Cm.Core.Properties.AssemblyDataHandlersAttribute]

namespace Alvovio.ServiceDesk.Cm.Core.Properties
{
	using DataHandlersAttribute = LogicBase.Core.Data.DataHandlersAttribute;
	using IDataHandler = LogicBase.Core.Data.IDataHandler;
	using MultipleValueDataHandler = LogicBase.Core.Data.DataHandlersAttribute.MultipleValueDataHandler;
	using EnumValueDataHandler = LogicBase.Core.Data.DataHandlersAttribute.EnumValueDataHandler;

	internal sealed class AssemblyDataHandlersAttribute : DataHandlersAttribute
	{
		public AssemblyDataHandlersAttribute()
			: base()
		{

		}

		/// <summary>
		/// Runs once per application domain, before the first instance is created or the field is
		/// read, so dataHandlers is assigned before DataHandlers can return it. A type added to
		/// this assembly is covered by the list only if an entry is added here.
		/// </summary>
		static AssemblyDataHandlersAttribute()
		{
			dataHandlers = new IDataHandler[]
				{
					new MultipleValueDataHandler( typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.ChangeTicket) ),
					new MultipleValueDataHandler( typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.ChangeApprovalBoard) ),
					new MultipleValueDataHandler( typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.ChangePlanTemplate) ),
					new MultipleValueDataHandler( typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.CmAssignment) ),
					new MultipleValueDataHandler( typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.CabVote) ),
					new MultipleValueDataHandler( typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.CmRelatedProcess) ),
					new MultipleValueDataHandler( typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.CmRelatedAsset) ),
					new MultipleValueDataHandler( typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.ServiceDeskProcessData) ),
					new EnumValueDataHandler(typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.SimpleChangeType)),
					new EnumValueDataHandler(typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.PlanElementStatus)),
					new EnumValueDataHandler(typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.AssignmentType)),
					new EnumValueDataHandler(typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.AssignmentCloseCode)),
					new EnumValueDataHandler(typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.ChangeRequestChannel)),
					new EnumValueDataHandler(typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.CabApprovalSubStatus)),
					new EnumValueDataHandler(typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.ChangeCloseCode)),
					new EnumValueDataHandler(typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.CabVoteStatus)),
					new EnumValueDataHandler(typeof(Alvovio.ServiceDesk.Cm.Core.DataTypes.ServiceDeskProcessType)),
				};
		}

		/// <summary>
		/// There is no initializer, so the static constructor is the only place this field is
		/// assigned.
		/// </summary>
		private static readonly IDataHandler[] dataHandlers;
		/// <summary>
		/// Each call returns the same array reference, so a change a caller makes to its elements
		/// is seen through every instance.
		/// </summary>
		public override IDataHandler[] DataHandlers
		{
			get
			{
				return dataHandlers;
			}
		}
	}
}
