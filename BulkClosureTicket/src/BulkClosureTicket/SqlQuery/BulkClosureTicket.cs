using System;
using System.Reflection;
using LogicBase.Framework;

namespace BulkClosureTicket.SqlQuery
{
	/// <summary>
	/// Bulk closure ticket domain class.
	/// </summary>
	[Serializable]
	[CustomToString]
	[CustomEquals]
	public class BulkClosureTicket
	{
		private string _processID;
		private string _title;
		private string _result;
		private int _tasks;
		private string _status;
		private string _sessionID;
		
		/// <summary>
		/// ToString is built only when CustomToString is on the type, here or inherited; otherwise
		/// the default type name is returned.
		/// </summary>
		public override string ToString()
		{
			Type type = this.GetType();
			object[] attrs = type.GetCustomAttributes(typeof(CustomToStringAttribute), true);
			if(attrs.Length > 0)
			{
				string result = "Type: " + type.Name;
				// Properties appear in the order reflection returns them, which is not guaranteed
				// to match ReturnedColumn order.
				foreach(PropertyInfo pi in type.GetProperties())
				{
					object[] attrs1 = pi.GetCustomAttributes(typeof(IncludeInToStringAttribute), true);
					if(attrs1.Length > 0)
					{
						// A null property value adds an empty text after the colon rather than
						// failing.
						result = result + Environment.NewLine + pi.Name + ": " + pi.GetValue(this, null);
					}
				}
				return result;
			}
			else
			{
				return base.ToString();
			}
		}
		
		///<summary>
		///Gets or sets ProcessID.
		///</summary>
		[IncludeInToString]
		[ReturnedColumn(0)]
		[IncludeInEquals]
		public string ProcessID 
		{
			get { return _processID; }
			set { _processID = value; }
		}
		///<summary>
		///Gets or sets Title.
		///</summary>
		[IncludeInToString]
		[ReturnedColumn(1)]
[IncludeInEquals]
		public string Title 
		{
			get { return _title; }
			set { _title = value; }
		}
		///<summary>
		///Gets or sets Result.
		///</summary>
		[IncludeInEquals]
		[IncludeInToString]
[ReturnedColumn(2)]
		public string Result 
		{
			get { return _result; }
			set { _result = value; }
		}
		///<summary>
		///Gets or sets Tasks.
		///</summary>
		[IncludeInToString]
		[ReturnedColumn(3)]
[IncludeInEquals]
		public int Tasks 
		{
			get { return _tasks; }
			set { _tasks = value; }
		}
		///<summary>
		///Gets or sets Status.
		///</summary>
		[IncludeInEquals]
		[IncludeInToString]
[ReturnedColumn(4)]
		public string Status 
		{
			get { return _status; }
			set { _status = value; }
		}
		///<summary>
		///Gets or sets SessionID.
		///</summary>
		[IncludeInEquals]
		[IncludeInToString]
[ReturnedColumn(5)]
		public string SessionID 
		{
			get { return _sessionID; }
			set { _sessionID = value; }
		}
	}
}
