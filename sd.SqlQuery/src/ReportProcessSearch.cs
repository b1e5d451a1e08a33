/*
 * Runs a fixed T-SQL search over the ReportProcess table as a workflow component and stores each
 * matching row as an sdResult in an output variable. Run gathers the two query inputs into a
 * Hashtable, and GetCommand turns them into SQL parameters. It then takes its connection and
 * transaction from GetConnection and GetTransaction, which share per-thread state through
 * ThreadDataHolder. Rows are read by column name into sdResult objects, and the resulting array is
 * written to the variable named by ResultVariableName. sdResultDataHandler tells the data layer
 * how to create sdResult values and arrays.
 */
#region Using directives

using System;
using System.Reflection;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Utilities.DynamicType;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Utilities.PropertySheets;
using LogicBase.Core.PropertySheets;
using LogicBase.Core.Utilities;

using System.Data;
using LogicBase.Framework;
using LogicBase.Components.Default.Security;
using LogicBase.Core.Generators;
using LogicBase.Core.Generators.SQL;

using System.Data.SqlClient;

#endregion

namespace sd.SqlQuery
{
	#region Complex Class
	
	/// <summary>
	/// Row type for one search hit. The ReturnedColumn indexes 0 to 5 follow the column order of
	/// the SELECT in Run, which reads the columns by name rather than by these indexes.
	/// </summary>
	[Serializable]
	[CustomToString]
	[CustomEquals]
	public class sdResult
	{
		private string _processID;
		[ReturnedColumn(0)]
		[IncludeInToString]
		[IncludeInEquals]
		public string ProcessID
		{
			get { return _processID; }
			set { _processID = value; }
		}
		
		private string _title;
		[ReturnedColumn(1)]
		[IncludeInToString]
		[IncludeInEquals]
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}
		
		private string _result;
		[ReturnedColumn(2)]
		[IncludeInToString]
		[IncludeInEquals]
		public string Result
		{
			get { return _result; }
			set { _result = value; }
		}
		
		/// <summary>
		/// Tasks is an int, so a row whose Tasks column is NULL keeps 0 here. The string properties
		/// stay null in that case.
		/// </summary>
		private int _tasks;
		[ReturnedColumn(3)]
		[IncludeInToString]
		[IncludeInEquals]
		public int Tasks
		{
			get { return _tasks; }
			set { _tasks = value; }
		}
		
		private string _status;
		[ReturnedColumn(4)]
		[IncludeInToString]
		[IncludeInEquals]
		public string Status
		{
			get { return _status; }
			set { _status = value; }
		}
		
		private string _sessionID;
		[ReturnedColumn(5)]
		[IncludeInToString]
		[IncludeInEquals]
		public string SessionID
		{
			get { return _sessionID; }
			set { _sessionID = value; }
		}
		
		
		/// <summary>
		/// Builds the text by reflection and only when the class carries CustomToString, as it does
		/// here. Each public property marked IncludeInToString is added on its own line after a
		/// "Type: sdResult" header, for example "ProcessID: 42". The property order comes from
		/// GetProperties, not from ReturnedColumn. Run logs this text after each column is read.
		/// </summary>
		public override string ToString()
		{
			Type t = GetType();
			object[] customToStringAttributes = t.GetCustomAttributes(typeof(CustomToStringAttribute), true);
			if (customToStringAttributes.Length > 0)
			{
				string toReturn = "Type: " + t.Name;
				
				foreach (PropertyInfo field in t.GetProperties())
				{
					if (field.GetCustomAttributes(typeof(IncludeInToStringAttribute), true).Length > 0)
					{
						toReturn += Environment.NewLine + field.Name + ": " + field.GetValue(this, null);
					}
				}
				
				return toReturn;
			}
			return base.ToString();
		}
	}
	#endregion
	
	
	#region sdResult DataHandler
	
	/// <summary>
	/// Lets the data layer create sdResult values. CreateNew(true) returns an empty sdResult[] of
	/// length 0, and CreateNew(false) returns a fresh instance with every property at its default.
	/// </summary>
	public class sdResultDataHandler : AbstractDataHandler, IMultipleValueDataHandler
	{
		public sdResultDataHandler()
		{
		}
		
		public override Type DataType
		{
			get
			{
				return typeof(sdResult);
			}
		}


		public override Object CreateNew(bool array)
		{
			if (array)
			{
				return Array.CreateInstance(DataType, 0);
			}
			else
			{
				return Activator.CreateInstance(DataType);
			}
		}

		/// <summary>
		/// Returns false whatever the type, so this handler accepts no conversion from another type
		/// into sdResult.
		/// </summary>
		protected override bool CanConvertFrom(Type t)
        {
            return false;
        }
	}
	#endregion

	#region ReportProcessSearch Component
	[DatabaseDriverDeployment("LogicBase.Core.Generators.SQL.DriverInfos.SQLDriverInfo")]
	[PropertyPageJoin("Params Usage", new String[]{"input params",
		"output params"})]
	[VirtuosoComponentDescription]
	public class ReportProcessSearch : AbstractSinglePathProcessComponent,
		ISinglePathDataAdded,
		ISinglePathComponent
	{
		
		// When filled in, its ProxySecurityToken applies authentication to every connection
		// GetConnection creates itself. A connection reused from thread storage does not pass
		// through it.
		private VariableOrValueDataType authenticationToken = new VariableOrValueDataType(typeof(ProxySecurityToken));
		[VariableType(typeof(ProxySecurityToken), false, false)]
		[System.ComponentModel.Category("Security")]
		public VariableOrValueDataType AuthenticationToken
		{
			get { return authenticationToken; }
			set 
			{ 
				authenticationToken = value; 
				IsValid(true);
			}
		}

		// When this is false, GetCommand leaves CommandTimeout at the provider default and TimeOut
		// is ignored.
		private bool _specifyTimeOut = false;
		[System.ComponentModel.Category("inputs")]
		[System.ComponentModel.DisplayName("Specify TimeOut")]
		public bool SpecifyTimeOut
		{
			get { return _specifyTimeOut; }
			set { _specifyTimeOut = value; IsValid(true); }
		}

		private int _timeOut = 30;
		[System.ComponentModel.Category("inputs")]
		[System.ComponentModel.DisplayName("TimeOut (in seconds)")]
		[BoolConditionalHide("SpecifyTimeOut", BoolConditionalHideType.VISIBLE_WHEN_TRUE)]
		public int TimeOut
		{
			get { return _timeOut; }
			set { _timeOut = value; IsValid(true); }
		}

		// Selects the IF branch of the query. A null value is sent as DBNull, so the T-SQL test
		// @IncludeDesc = 1 is not true and the ELSE branch runs, leaving Description out of the
		// search.
		private VariableOrValueDataType _IncludeDesc = new VariableOrValueDataType(typeof(bool));
		[System.ComponentModel.Category("inputs")]
		[VariableType(typeof(bool), false, false)]
		[VariableOrValueNotEmptyRule]
		public VariableOrValueDataType IncludeDesc
		{
			get { return _IncludeDesc; }
			set { _IncludeDesc = value; IsValid(true); }
		}

		// Used as a substring in LIKE '%' + @SearchCriteria + '%'. For example, "abc" becomes the
		// pattern '%abc%'. A null is sent as DBNull, and under SQL Server's default NULL
		// concatenation the pattern is then NULL and matches no row.
		private VariableOrValueDataType _SearchCriteria = new VariableOrValueDataType(typeof(string));
		[System.ComponentModel.Category("inputs")]
		[VariableType(typeof(string), false, false)]
		[VariableOrValueNotEmptyRule]
		public VariableOrValueDataType SearchCriteria
		{
			get { return _SearchCriteria; }
			set { _SearchCriteria = value; IsValid(true); }
		}
		
		// Controls the transaction logic in Run. NOT_REQUIRED always opens a fresh connection and
		// runs with no transaction. REQUIRED fails unless a transaction is stored for this thread.
		// Any other value uses a stored transaction if there is one and otherwise begins its own.
		private TransactionParticipation transactionConfiguration = TransactionParticipation.NOT_REQUIRED;
		[System.ComponentModel.Category("Connection Configuration")]
		public TransactionParticipation TransactionConfiguration
		{
			get { return transactionConfiguration; }
			set { transactionConfiguration = value; }
		}
		
		// Looks for a connection stored for this thread under CONNECTION_PREFIX plus the
		// connection string. It creates a new SqlConnection, with the token's authentication
		// applied, when none is stored or when transactions are not required. A returned
		// connection may still be closed, so Run opens it when needed.
		private IDbConnection GetConnection(IData data)
		{
			String connectionStringValue = (String) ConnectionString.GetValue(data);
			IDbConnection conn = ThreadDataHolder.GetInstance()[Constants.CONNECTION_PREFIX+connectionStringValue] as IDbConnection;
			if (conn == null || TransactionConfiguration == TransactionParticipation.NOT_REQUIRED)
			{
				conn = new SqlConnection(connectionStringValue);
				if (AuthenticationToken.IsFilledIn())
				{
					ProxySecurityToken token = (ProxySecurityToken)AuthenticationToken.GetValue(data);
					token.SecurityProvider.SetAuthentication(conn);
				}
			}
			return conn;
		}
			
		// Returns the transaction stored for this thread under TRANSACTION_PREFIX plus the same
		// connection string, or null. The pairing by connection string is what ties a stored
		// transaction to the stored connection GetConnection returns.
		private IDbTransaction GetTransaction(IData data)
		{
			String connectionStringValue = (String) ConnectionString.GetValue(data);
			IDbTransaction transaction = ThreadDataHolder.GetInstance()[Constants.TRANSACTION_PREFIX + connectionStringValue] as IDbTransaction;
			return transaction;
		}
		
		private VariableOrValueDataType _ConnectionString = new VariableOrValueDataType(typeof(String));
		[System.ComponentModel.Category("Connection Configuration")]
		[VariableType(typeof(String), false, false)]
		[VariableOrValueNotEmptyRule]
		public VariableOrValueDataType ConnectionString
		{
			get { return _ConnectionString; }
			set { _ConnectionString = value; IsValid(true);}
		}
		
		// Type of the output variable declared in GetAddedData. Run always writes an sdResult[],
		// whatever this is set to.
		private Type _DataType = typeof(sdResult);
		[System.ComponentModel.Category("setup")]
		[System.ComponentModel.TypeConverter(typeof(LogicBase.Core.Data.TypeEditors.ComplexTypeListTypeConverter))]
		[NullValueRule]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		public Type DataType
		{
			get { return _DataType; }
			set { _DataType = value; IsValid(true);}
		}

		// Name of the workflow variable that Run fills with the sdResult[] of all rows read.
		private string _ResultVariableName = "sdResult";
		[System.ComponentModel.Category("output")]
		[System.ComponentModel.Editor(typeof(LogicBase.Core.Data.TypeEditors.VariableTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[VariableType("DataType", true, true)]
		[StringNotEmptyRule()]
		public string ResultVariableName
		{
			get { return _ResultVariableName; }
			set { _ResultVariableName = value; IsValid(true);}
		}



		// In design mode only, gives the connection string a default that points at a local
		// ProcessManager database with integrated security.
		public ReportProcessSearch() : base()
		{
			if (LogicBase.Core.Utilities.DesignMode.IsInDesignMode)
			{
				ConnectionString.DefaultValue = "Data Source=(local);Initial Catalog=ProcessManager;Integrated Security=SSPI;";
			}
		}

		// Adds no invalid reasons of its own, so any checks come from the rule attributes on the
		// properties.
		protected override InvalidReason[] RunValidation()
		{
			InvalidReasonsList l = new InvalidReasonsList();
			return l.GetInvalidReasons();
		}
	
		// Declares the output variable only when the name is non-empty and DataType is set.
		// Otherwise it returns an empty set of definitions.
		public DataDefinition[] GetAddedData()
		{
			DataDefinitionCollection ddc = new DataDefinitionCollection();
			if(this.ResultVariableName != null && ResultVariableName.Length > 0 && DataType != null)
			{
				ddc.Add(new DataDefinition(this.ResultVariableName, this.DataType, true));
			}
			
			return ddc.Definitions;
		}

		// The keys written here must match those read in ReadFromStream. DataType is not among the
		// stored values.
		public override void WriteToStream(ObjectWriteStream stream)
		{
			base.WriteToStream (stream);
			stream.AddValue("authenticationToken", authenticationToken);
			stream.AddValue("_ConnectionString", _ConnectionString);
			stream.AddValue("transactionParticipation", transactionConfiguration);
			stream.AddValue("_ResultVariableName", this._ResultVariableName);
			stream.AddValue("_IncludeDesc", _IncludeDesc);
			stream.AddValue("_SearchCriteria", _SearchCriteria);
			stream.AddValue("_specifyTimeOut", _specifyTimeOut);
			stream.AddValue("_timeOut", _timeOut);
		}

		// Reads the optional keys only when present, so older stored data keeps the field
		// defaults, such as a timeout of 30 seconds. _ConnectionString and _ResultVariableName are
		// read without that check.
		public override void ReadFromStream(ObjectReadStream stream)
		{
			base.ReadFromStream (stream);
			if (stream.ContainsValue("authenticationToken"))
			{
			    this.authenticationToken = stream.GetValue("authenticationToken", typeof(VariableOrValueDataType)) as VariableOrValueDataType;
			}
			_ConnectionString = (VariableOrValueDataType) stream.GetValue("_ConnectionString", typeof(VariableOrValueDataType));
			if (stream.ContainsValue("transactionParticipation"))
			{
				transactionConfiguration = (TransactionParticipation) stream.GetValue("transactionParticipation", typeof(TransactionParticipation));
			}
			_ResultVariableName = (string) stream.GetValue ("_ResultVariableName", typeof (string));
			if(stream.ContainsValue("_IncludeDesc"))
			{
			     _IncludeDesc = (VariableOrValueDataType) stream.GetValue ("_IncludeDesc", typeof (VariableOrValueDataType));
			}
			if(stream.ContainsValue("_SearchCriteria"))
			{
			     _SearchCriteria = (VariableOrValueDataType) stream.GetValue ("_SearchCriteria", typeof (VariableOrValueDataType));
			}
			if(stream.ContainsValue("_specifyTimeOut"))
			{
			     _specifyTimeOut = stream.GetBoolean("_specifyTimeOut");
			}
			if(stream.ContainsValue("_timeOut"))
			{
			     _timeOut = stream.GetInt32("_timeOut");
			}
		}


		// The Hashtable keys "__IncludeDesc" and "__SearchCriteria" must match the ones Run fills.
		// Both values reach the SQL as parameters, not as text in the statement. The command is
		// created on the given connection but gets no transaction here; Run attaches one later.
		private IDbCommand GetCommand(string sql, IData data, System.Collections.Hashtable values, IDbConnection con)
		{
			IDbCommand cmd = con.CreateCommand();
			IDbDataParameter param = new SqlParameter();
			param.ParameterName = "@IncludeDesc";
			param.Direction = ParameterDirection.Input;
			param.DbType = DbType.Boolean;
			param.Value = values["__IncludeDesc"];
			cmd.Parameters.Add(param);
			param = new SqlParameter();
			param.ParameterName = "@SearchCriteria";
			param.Direction = ParameterDirection.Input;
			param.DbType = DbType.String;
			param.Value = values["__SearchCriteria"];
			cmd.Parameters.Add(param);
			if(IsDebugEnabled)
			{
				base.LogDebug(data, "sql script to execute: " + sql);
			}
			cmd.CommandType = CommandType.Text;
			if(SpecifyTimeOut)
			{
				cmd.CommandTimeout = this.TimeOut;
				if(IsDebugEnabled)
				{
					base.LogDebug(data, "Command Time Out: " + cmd.CommandTimeout.ToString());
				}
			}
			cmd.CommandText = sql ;        
			return cmd;
		}


		// Returns the ReturnedColumn index of a property, or -1 when the attribute is absent. Only
		// the attribute declared directly on the property is checked.
		private int GetColumnOrder(PropertyInfo property)
		{
			object[] attributes = property.GetCustomAttributes(typeof(ReturnedColumnAttribute), false);
			if (attributes.Length > 0)
			{
				return ((ReturnedColumnAttribute) attributes[0]).ColumnOrder;
			}
			return -1;
		}
	
		// Performs the whole search: collect inputs, get a connection, build the command, settle
		// the transaction, read and map the rows, store them, then commit and dispose. Any failure
		// after the REQUIRED check closes the reader, rolls back a transaction this call began,
		// logs the error and rethrows.
		public override void Run(IData data)
		{
			// Nulls become DBNull.Value because a parameter with a null Value is not sent to the
			// server as SQL NULL.
			System.Collections.Hashtable values = new System.Collections.Hashtable();
			object includeDesc = IncludeDesc.GetValue (data);
			if (includeDesc == null)
				values["__IncludeDesc"] = DBNull.Value;
			else
				values["__IncludeDesc"] = (Boolean) includeDesc;
			object searchCriteria = SearchCriteria.GetValue (data);
			if (searchCriteria == null)
				values["__SearchCriteria"] = DBNull.Value;
			else
				values["__SearchCriteria"] = (String) searchCriteria;
			IDbConnection con = GetConnection(data);
			if (con.State != System.Data.ConnectionState.Open)
				con.Open();
			IDbCommand cmd=null;
			IDbTransaction trans = null;
			Boolean manualTransactionCreated = false;
			SqlDataReader dataReader = null;
			// Both branches return the same six columns in the same order. Tasks is always 0 and
			// Status always an empty string. The IncludeDesc branch also matches on Description.
			// Rows are ordered by ReportProcessID.
			cmd = GetCommand("IF (@IncludeDesc =1)\r\nBEGIN \r\n     SELECT ReportProcessID AS ProcessID, ProcessTitle AS Title, Result, 0 AS Tasks,  '' AS Status, SessionID  FROM ReportProcess \r\n     WHERE ReportProcessID LIKE '%' + @SearchCriteria + '%' \r\n          OR Description LIKE '%' + @SearchCriteria + '%' \r\n          OR ProcessTitle LIKE '%' + @SearchCriteria + '%' \r\n     ORDER BY ReportProcessID\r\nEND\r\nELSE\r\nBEGIN \r\n     SELECT ReportProcessID AS ProcessID, ProcessTitle AS Title, Result, 0 AS Tasks,  '' AS Status, SessionID  FROM ReportProcess \r\n     WHERE ReportProcessID LIKE '%' + @SearchCriteria + '%' \r\n          OR ProcessTitle LIKE '%' + @SearchCriteria + '%' \r\n     ORDER BY ReportProcessID\r\nEND", data, values, con);
			// With NOT_REQUIRED, a stored transaction is ignored even if one exists.
			trans = (TransactionConfiguration == TransactionParticipation.NOT_REQUIRED ? null : GetTransaction(data));

			

			// REQUIRED with no stored transaction fails here, before any query runs. The command
			// and a connection created for this call are disposed first.
			if(trans == null && TransactionConfiguration == TransactionParticipation.REQUIRED)
			{
				cmd.Dispose();
				// Only a connection created by GetConnection for this call is disposed here. The
				// thread's stored connection is left for its owner.
				if (con != ThreadDataHolder.GetInstance()[Constants.CONNECTION_PREFIX + (String) ConnectionString.GetValue(data)])
					con.Dispose();
				throw new System.Exception("Transaction is required per the configuration of this component, cannot execute statement because there is no transaction");
			}
			manualTransactionCreated = false;
			try
			{
				// Reached with no stored transaction under any setting other than NOT_REQUIRED and
				// REQUIRED. The flag is set before BeginTransaction, so it stays true even if that
				// call fails. That keeps the connection disposed in finally.
				if(trans == null && TransactionConfiguration != TransactionParticipation.NOT_REQUIRED)
				{
					manualTransactionCreated = true;
					try
					{
						// A failure here is only logged, and the query then runs without a
						// transaction.
						trans = con.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
					}
					catch (Exception ex)
					{
						if(IsDebugEnabled)
						{
							base.LogDebug(data,string.Format("Error starting own transaction : {0}",ex));
						}
					}
					
				}	
				if (trans != null)
				{
					if(IsDebugEnabled)
					{
						base.LogDebug(data,"Using transaction");
					}
					cmd.Transaction = trans;
				}
				if(IsDebugEnabled)
				{
					base.LogDebug(data,"ExecuteReader query " + cmd.CommandText);
				}
				dataReader = (SqlDataReader) cmd.ExecuteReader();
				// The column count check runs before the by-name lookups, so a result with extra
				// or missing columns fails even when all six names are present.
				if(dataReader.FieldCount != 6)
				{
					Exception e = new Exception(string.Format("Readed Fields Count ({0}) is different from Expected Fields Count (6)",dataReader.FieldCount));
					if(IsErrorEnabled)
						base.LogError(data, e);
					throw e;
				}
				System.Collections.Generic.Dictionary<string,int> columnOrders = new System.Collections.Generic.Dictionary<string, int>();
				try
				{
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Finding column 'ProcessID'");
					}
					// GetOrdinal throws IndexOutOfRangeException for an unknown name. Each lookup
					// turns that into an exception naming the missing column, which the outer
					// catch logs and rethrows.
					columnOrders.Add("ProcessID", dataReader.GetOrdinal("ProcessID"));
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Column 'ProcessID' found at position " + columnOrders["ProcessID"]);
					}
				}
				catch(System.IndexOutOfRangeException)
				{
					Exception e = new Exception("Column 'ProcessID' was not found.");
					if(IsErrorEnabled)
						base.LogError(data, e);
					throw e;
				}			
				try
				{
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Finding column 'Title'");
					}
					columnOrders.Add("Title", dataReader.GetOrdinal("Title"));
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Column 'Title' found at position " + columnOrders["Title"]);
					}
				}
				catch(System.IndexOutOfRangeException)
				{
					Exception e = new Exception("Column 'Title' was not found.");
					if(IsErrorEnabled)
						base.LogError(data, e);
					throw e;
				}			
				try
				{
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Finding column 'Result'");
					}
					columnOrders.Add("Result", dataReader.GetOrdinal("Result"));
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Column 'Result' found at position " + columnOrders["Result"]);
					}
				}
				catch(System.IndexOutOfRangeException)
				{
					Exception e = new Exception("Column 'Result' was not found.");
					if(IsErrorEnabled)
						base.LogError(data, e);
					throw e;
				}			
				try
				{
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Finding column 'Tasks'");
					}
					columnOrders.Add("Tasks", dataReader.GetOrdinal("Tasks"));
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Column 'Tasks' found at position " + columnOrders["Tasks"]);
					}
				}
				catch(System.IndexOutOfRangeException)
				{
					Exception e = new Exception("Column 'Tasks' was not found.");
					if(IsErrorEnabled)
						base.LogError(data, e);
					throw e;
				}			
				try
				{
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Finding column 'Status'");
					}
					columnOrders.Add("Status", dataReader.GetOrdinal("Status"));
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Column 'Status' found at position " + columnOrders["Status"]);
					}
				}
				catch(System.IndexOutOfRangeException)
				{
					Exception e = new Exception("Column 'Status' was not found.");
					if(IsErrorEnabled)
						base.LogError(data, e);
					throw e;
				}			
				try
				{
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Finding column 'SessionID'");
					}
					columnOrders.Add("SessionID", dataReader.GetOrdinal("SessionID"));
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Column 'SessionID' found at position " + columnOrders["SessionID"]);
					}
				}
				catch(System.IndexOutOfRangeException)
				{
					Exception e = new Exception("Column 'SessionID' was not found.");
					if(IsErrorEnabled)
						base.LogError(data, e);
					throw e;
				}			
				// Collects one sdResult per row. With no matching rows, the output variable still
				// receives an empty sdResult[].
				var resultKeeper = new System.Collections.ArrayList();
				while (dataReader.Read())
				{
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "reading in data row");
					}
					sdResult toInstantiate = new sdResult();
					
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Reading column 'ProcessID'");
					}
					int columnOrder0 = columnOrders["ProcessID"];
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "columnorder = " + columnOrder0);
					}
					// A NULL column is skipped, so the property keeps its default. A conversion
					// error is rethrown and aborts the whole read.
					if (!dataReader.IsDBNull(columnOrder0))
					{
						try
					  {
							toInstantiate.ProcessID = (string)Convert.ChangeType(dataReader[columnOrder0], typeof(string));
						}
						catch(Exception icex)
						{
							if(IsDebugEnabled)
							{
								base.LogError(data, icex, "Error converting type for Column 'ProcessID'");
							}
							throw icex;
						}
						if(IsDebugEnabled)
						{
							base.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "ProcessID", "System.String", toInstantiate.ProcessID));
						}
					}
					else
					{
						if(IsDebugEnabled)
						{
							base.LogDebug(data, "column ProcessID is null");
						}
					}
					if(IsDebugEnabled)
					{
						base.LogDebug(data, toInstantiate.ToString());
					}
					
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Reading column 'Title'");
					}
					int columnOrder1 = columnOrders["Title"];
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "columnorder = " + columnOrder1);
					}
					if (!dataReader.IsDBNull(columnOrder1))
					{
						try
					  {
							toInstantiate.Title = (string)Convert.ChangeType(dataReader[columnOrder1], typeof(string));
						}
						catch(Exception icex)
						{
							if(IsDebugEnabled)
							{
								base.LogError(data, icex, "Error converting type for Column 'Title'");
							}
							throw icex;
						}
						if(IsDebugEnabled)
						{
							base.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Title", "System.String", toInstantiate.Title));
						}
					}
					else
					{
						if(IsDebugEnabled)
						{
							base.LogDebug(data, "column Title is null");
						}
					}
					if(IsDebugEnabled)
					{
						base.LogDebug(data, toInstantiate.ToString());
					}
					
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Reading column 'Result'");
					}
					int columnOrder2 = columnOrders["Result"];
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "columnorder = " + columnOrder2);
					}
					if (!dataReader.IsDBNull(columnOrder2))
					{
						try
					  {
							toInstantiate.Result = (string)Convert.ChangeType(dataReader[columnOrder2], typeof(string));
						}
						catch(Exception icex)
						{
							if(IsDebugEnabled)
							{
								base.LogError(data, icex, "Error converting type for Column 'Result'");
							}
							throw icex;
						}
						if(IsDebugEnabled)
						{
							base.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Result", "System.String", toInstantiate.Result));
						}
					}
					else
					{
						if(IsDebugEnabled)
						{
							base.LogDebug(data, "column Result is null");
						}
					}
					if(IsDebugEnabled)
					{
						base.LogDebug(data, toInstantiate.ToString());
					}
					
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Reading column 'Tasks'");
					}
					int columnOrder3 = columnOrders["Tasks"];
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "columnorder = " + columnOrder3);
					}
					if (!dataReader.IsDBNull(columnOrder3))
					{
						try
					  {
							// Convert.ChangeType must yield an int, so a value outside the Int32
							// range or a non-numeric value throws here.
							toInstantiate.Tasks = (int)Convert.ChangeType(dataReader[columnOrder3], typeof(int));
						}
						catch(Exception icex)
						{
							if(IsDebugEnabled)
							{
								base.LogError(data, icex, "Error converting type for Column 'Tasks'");
							}
							throw icex;
						}
						if(IsDebugEnabled)
						{
							base.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Tasks", "System.Int32", toInstantiate.Tasks));
						}
					}
					else
					{
						if(IsDebugEnabled)
						{
							base.LogDebug(data, "column Tasks is null");
						}
					}
					if(IsDebugEnabled)
					{
						base.LogDebug(data, toInstantiate.ToString());
					}
					
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Reading column 'Status'");
					}
					int columnOrder4 = columnOrders["Status"];
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "columnorder = " + columnOrder4);
					}
					if (!dataReader.IsDBNull(columnOrder4))
					{
						try
					  {
							toInstantiate.Status = (string)Convert.ChangeType(dataReader[columnOrder4], typeof(string));
						}
						catch(Exception icex)
						{
							if(IsDebugEnabled)
							{
								base.LogError(data, icex, "Error converting type for Column 'Status'");
							}
							throw icex;
						}
						if(IsDebugEnabled)
						{
							base.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "Status", "System.String", toInstantiate.Status));
						}
					}
					else
					{
						if(IsDebugEnabled)
						{
							base.LogDebug(data, "column Status is null");
						}
					}
					if(IsDebugEnabled)
					{
						base.LogDebug(data, toInstantiate.ToString());
					}
					
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "Reading column 'SessionID'");
					}
					int columnOrder5 = columnOrders["SessionID"];
					if(IsDebugEnabled)
					{
						base.LogDebug(data, "columnorder = " + columnOrder5);
					}
					if (!dataReader.IsDBNull(columnOrder5))
					{
						try
					  {
							toInstantiate.SessionID = (string)Convert.ChangeType(dataReader[columnOrder5], typeof(string));
						}
						catch(Exception icex)
						{
							if(IsDebugEnabled)
							{
								base.LogError(data, icex, "Error converting type for Column 'SessionID'");
							}
							throw icex;
						}
						if(IsDebugEnabled)
						{
							base.LogDebug(data, string.Format("column {0} has type = {1} and value = {2}", "SessionID", "System.String", toInstantiate.SessionID));
						}
					}
					else
					{
						if(IsDebugEnabled)
						{
							base.LogDebug(data, "column SessionID is null");
						}
					}
					if(IsDebugEnabled)
					{
						base.LogDebug(data, toInstantiate.ToString());
					}

					resultKeeper.Add(toInstantiate);
				}
				if(IsDebugEnabled)
				{
					base.LogDebug(data, "done reading in data row");
				}
				// The variable is assigned before the commit. If the commit then throws, the catch
				// rethrows, but the variable already holds the rows.
				data[ResultVariableName] = resultKeeper.ToArray(typeof(sdResult));
				// The reader must be closed before Commit, since a connection with an open reader
				// cannot commit.
				dataReader.Close();
				if(trans != null)
				{
					// Only a transaction this call began is committed. A stored transaction is
					// left for its owner to finish.
					if(manualTransactionCreated)
					{
						if(IsDebugEnabled)
						{
							base.LogDebug(data,"Commiting transaction");
						}
						trans.Commit();
					}
				}

				if(IsDebugEnabled)
				{
					base.LogDebug(data, "Parameters after query execution:");
					foreach (IDataParameter paramet in cmd.Parameters)
					{
						base.LogDebug(data, string.Format("Name : {0}, Direction : {1}, DbType : {2}, Value : {3}", paramet.ParameterName, paramet.Direction, paramet.DbType, paramet.Value));
					}
				}
			}
			catch(Exception ex)
			{
				// An open reader would block the rollback and every later command on the connection.
				if (dataReader != null)
					dataReader.Close();
				// Rollback errors are only logged, so the original exception is still the one
				// rethrown.
				if(trans != null)
				{
					if(manualTransactionCreated)
					{
						try
						{
							trans.Rollback();
						}
						catch(Exception exx)
						{
							if(IsDebugEnabled)
							{
								base.LogDebug(data,string.Format("Error trying to rollback transaction : {0}",exx));
							}
						}
					} 
				}
				if(IsErrorEnabled)
				{
					base.LogError(data, ex);
				}
				throw ex;
			}
			
			finally
			{
				// Disposes only a transaction this call began. The stored transaction and its
				// connection stay open for later steps on the same thread.
				if(trans != null)
				{
					if(manualTransactionCreated)
					{
						try
						{
							trans.Dispose();

						}
						catch(Exception ex)
						{
							if(IsDebugEnabled)
							{
								base.LogDebug(data, string.Format("Error disposing transaction : {0}",ex));
							}
	
						}
					}
				}
				if (cmd != null)
				cmd.Dispose();
				// Disposes the connection when it was created for this call: always under
				// NOT_REQUIRED, and when this call began its own transaction. A reused stored
				// connection stays open.
				if(manualTransactionCreated || TransactionConfiguration == TransactionParticipation.NOT_REQUIRED)
					con.Dispose();
			}
		}
	}
	#endregion
}
