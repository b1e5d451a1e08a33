/*
 * Tells the data layer that its values are BulkClosureTicket objects, creates a new instance or an
 * empty array of them, and accepts conversion from no other type.
 */
using System;
using System.Data.SqlClient;
using LogicBase.Core.Data;
using LogicBase.Framework;

namespace BulkClosureTicket.SqlQuery
{
		public class BulkClosureTicketDataHandler : AbstractDataHandler, IMultipleValueDataHandler, IDataHandler
	{
		public override Type DataType
		{
			get { return typeof(BulkClosureTicket); }
		}
		
		public override object CreateNew(bool array)
		{
			if (array) 
			{
				return Array.CreateInstance(this.DataType, 0);
			} 
			else 
			{
				// Relies on BulkClosureTicket having a public parameterless constructor.
				return Activator.CreateInstance(this.DataType);
			}
		}
		
		protected override bool CanConvertFrom(Type t) 
		{
			return false;
		}
	}
}
