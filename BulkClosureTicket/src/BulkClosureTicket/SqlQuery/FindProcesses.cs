/*
 * Searches ReportProcess rows whose ID, title and optionally description contain a search text,
 * skipping listed results, and stores them as an array of BulkClosureTicket in a workflow
 * variable. Designer properties hold each input as a variable-or-value, and WriteToStream and
 * ReadFromStream persist them under fixed keys. At run time Run resolves the inputs into a
 * parameter table, and GetConnection and GetTransaction pick a connection and any ambient
 * transaction. GetCommand binds the parameters, then the reader's six columns are mapped row by
 * row onto tickets. Connection, command and any transaction this call opened itself are disposed
 * in Run's finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Text.RegularExpressions;

using LogicBase.Components.Default.Security;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Data.TypeEditors;
using LogicBase.Core.Generators.SQL;
using LogicBase.Core.PropertySheets;
using LogicBase.Core.Utilities;
using LogicBase.Core.Utilities.DynamicType;
using LogicBase.Core.Utilities.PropertySheets;
using LogicBase.Framework;
using LogicBase.Framework.DataChanges;
using LogicBase.Framework.Versioning;

namespace BulkClosureTicket.SqlQuery
{
	/// <summary>
	/// This is a SQL Query Component built using the SQL Query Component wizard
	///  It allows you to extend the SQL Query Component and add custom input
	///  validation and output validation.  You may also override Run()
	///  to perform more complicated type mapping or setup database
	///  connections.
	/// </summary>
	[PropertyPageJoin("Params Usage", new string[]{ "input params", "output params"}), DatabaseDriverDeployment("LogicBase.Core.Generators.SQL.DriverInfos.SQLDriverInfo"), VirtuosoComponentDescription]
	public class FindProcesses : AbstractSinglePathProcessComponent, ISinglePathDataAdded
	{
		#region variable declarations
		// When false, GetCommand leaves the command timeout at the provider default and _timeOut
		// is ignored.
		private bool _specifyTimeOut = false;
		// Optional proxy credential; GetConnection applies it only to connections it creates, not
		// to ones reused from the thread.
		private VariableOrValueDataType authenticationToken = new VariableOrValueDataType(typeof(ProxySecurityToken));
		// Seconds; applied as CommandTimeout only when _specifyTimeOut is true.
		private int _timeOut = 30;
		// Resolved to the text placed inside the query's NOT IN (...) list; Run checks it against
		// ExclusionListPattern first.
		private LogicBase.Core.Data.DataTypes.VariableOrValueDataType _Exclusions = new VariableOrValueDataType(typeof(System.String));
		// Chooses the query branch; true also searches Description, while false or NULL search
		// only ID and title.
		private LogicBase.Core.Data.DataTypes.VariableOrValueDataType _IncludeDesc = new VariableOrValueDataType(typeof(System.Boolean));
		private LogicBase.Core.Data.DataTypes.VariableOrValueDataType _SearchCriteria = new VariableOrValueDataType(typeof(System.String));
		private TransactionParticipation transactionConfiguration = TransactionParticipation.NEVER;
		private LogicBase.Core.Data.DataTypes.VariableOrValueDataType _ConnectionString = new VariableOrValueDataType(typeof(System.String));
		// Type declared for the result variable by GetAddedData.
		private System.Type _DataType = typeof(BulkClosureTicket);
		// Name of the workflow variable Run fills with the ticket array.
		private System.String _ResultVariableName = "FindProcessesResult";
		// Whole-string match for one or more comma-separated items, each an optionally N-prefixed
		// single-quoted string with inner quotes doubled, or an optionally negative integer or
		// decimal, with whitespace allowed around commas and at the ends. For example "'Closed',
		// N'it''s', -2.5" matches, while "Closed", "'a','b'," and an empty string fail.
		private static readonly Regex ExclusionListPattern = new Regex(
			@"^\s*(?:[Nn]?'(?:[^']|'')*'|-?[0-9]+(?:\.[0-9]+)?)(?:\s*,\s*(?:[Nn]?'(?:[^']|'')*'|-?[0-9]+(?:\.[0-9]+)?))*\s*$",
			RegexOptions.CultureInvariant);
		#endregion
		public FindProcesses()
		{
			// Only in the designer is a default connection string seeded; at run time the value
			// comes from the configured property.
			if (DesignMode.IsInDesignMode)
			{
				ConnectionString.DefaultValue = "Data Source=sqlserver.example;Initial Catalog=PM_Kickback;User ID=sa;Password=<password>;";
			}
		}
		#region normal properties
		/// <summary>
		/// Security token for running as a different connection
		/// </summary>
		[System.ComponentModel.Category("Security"), LogicBase.Core.VariableTypeAttribute(typeof(ProxySecurityToken), false, false)]
		public VariableOrValueDataType AuthenticationToken
		{
			get
			{
				return authenticationToken;
			}
			set
			{
				authenticationToken = value;
				// Each input setter calls IsValid(true) so the component's validity is rechecked
				// after the change.
				IsValid(true);
			}
		}
		[System.ComponentModel.Category("inputs"), System.ComponentModel.DisplayName("Specify TimeOut")]
		public bool SpecifyTimeOut
		{
			get
			{
				return _specifyTimeOut;
			}
			set
			{
				_specifyTimeOut = value;
				IsValid(true);
			}
		}
		[System.ComponentModel.Category("inputs"), BoolConditionalHide("SpecifyTimeOut", BoolConditionalHideType.HideWhenFalse), System.ComponentModel.DisplayName("TimeOut (in seconds)")]
		public int TimeOut
		{
			get
			{
				return _timeOut;
			}
			set
			{
				_timeOut = value;
				IsValid(true);
			}
		}
		[System.ComponentModel.Category("inputs"), LogicBase.Core.VariableTypeAttribute(typeof(System.String), false, false), VariableOrValueNotEmptyRule]
		public LogicBase.Core.Data.DataTypes.VariableOrValueDataType Exclusions
		{
			get
			{
				return _Exclusions;
			}
			set
			{
				_Exclusions = value;

				IsValid(true);
			}
		}
		[System.ComponentModel.Category("inputs"), LogicBase.Core.VariableTypeAttribute(typeof(System.Boolean), false, false), VariableOrValueNotEmptyRule]
		public LogicBase.Core.Data.DataTypes.VariableOrValueDataType IncludeDesc
		{
			get
			{
				return _IncludeDesc;
			}
			set
			{
				_IncludeDesc = value;

				IsValid(true);
			}
		}
		[System.ComponentModel.Category("inputs"), LogicBase.Core.VariableTypeAttribute(typeof(System.String), false, false), VariableOrValueNotEmptyRule]
		public LogicBase.Core.Data.DataTypes.VariableOrValueDataType SearchCriteria
		{
			get
			{
				return _SearchCriteria;
			}
			set
			{
				_SearchCriteria = value;

				IsValid(true);
			}
		}
		/// <summary>
		/// In order to have the component participate in a transaction, you must surround it
		/// with the VIRTUOSO TransactionBegin and TransactionEnd components.  When components
		/// are surrounded by a transaction, they will automatically join the transaction.  To
		/// optionally join a transaction, select SUPPORTED on this component.  If you select
		/// REQUIRED, SUPPORTED, or MANDATORY, you must explicitly include a TransactionBegin 
		/// and TransactionEnd around your component.  
		/// </summary>
		[System.ComponentModel.Category("Connection Configuration")]
		public TransactionParticipation TransactionConfiguration
		{
			get
			{
				return transactionConfiguration;
			}
			set
			{
				// Unlike the other setters, this one does not call IsValid.
				transactionConfiguration = value;
			}
		}
		/// <summary>
		/// helper method to get connection
		/// will try to get connection from the threadDataHolder
		/// if connection is not found there and is not
		/// there in threadDataHolder, a new one is created
		/// </summary>
		private System.Data.IDbConnection GetConnection(LogicBase.Core.Data.IData data)
		{
			// The connection string is also the lookup key, so only a thread-held connection
			// opened with the exact same string is reused.
			string cs = (string) ConnectionString.GetValue(data);

			IDbConnection con = ThreadDataHolder.GetInstance()[LogicBase.Core.Utilities.Constants.CONNECTION_PREFIX + cs] as IDbConnection;
			// NEVER always gets a fresh connection even if one is held on the thread; Run then
			// disposes it in its finally block.
			if (con==null || TransactionConfiguration==TransactionParticipation.NEVER)
			{
				con = new System.Data.SqlClient.SqlConnection(cs);
				if (AuthenticationToken.IsFilledIn() )
				{
					ProxySecurityToken token = (ProxySecurityToken ) AuthenticationToken.GetValue( data );
					// The token's security provider sets credentials on the new connection before
					// Run opens it.
					token.SecurityProvider.SetAuthentication(con);
				}
			}
			return con;
		}
		private System.Data.IDbTransaction GetTransaction(LogicBase.Core.Data.IData data)
		{
			string cs = (string) ConnectionString.GetValue(data);

			// Returns null when no transaction was stored on the thread under this connection
			// string; Run then decides whether to fail, start its own or run without one.
			IDbTransaction trans = ThreadDataHolder.GetInstance()[LogicBase.Core.Utilities.Constants.TRANSACTION_PREFIX + cs] as IDbTransaction;
			return trans;
		}
		[LogicBase.Core.VariableTypeAttribute(typeof(System.String), false, false), VariableOrValueNotEmptyRule, System.ComponentModel.Category("Connection Configuration")]
		public LogicBase.Core.Data.DataTypes.VariableOrValueDataType ConnectionString
		{
			get
			{
				return _ConnectionString;
			}
			set
			{
				_ConnectionString = value;
				IsValid(true);
			}
		}
		/// <summary>
		/// Manually selected return data type.
		/// </summary>
		[System.ComponentModel.Category("setup"), System.ComponentModel.RefreshProperties(RefreshProperties.All), System.ComponentModel.TypeConverter(typeof(ComplexTypeListTypeConverter)), NullValueRule]
		public System.Type DataType
		{
			get
			{
				return _DataType;
			}
			set
			{
				_DataType = value;
				IsValid(true);
			}
		}
		#region Results

		/// <summary>
		/// Variable created to store results
		/// </summary>
		[System.ComponentModel.Category("output"), VariableTypeAttribute("DataType", true, true), System.ComponentModel.Editor(typeof(VariableTypeEditor), typeof(System.Drawing.Design.UITypeEditor)), StringNotEmptyRule]
		public System.String ResultVariableName
		{
			get
			{
				return _ResultVariableName;
			}
			set
			{
				_ResultVariableName = value;

				IsValid(true);
			}
		}

		#endregion

		#region Params Usage

		#endregion Params

		#endregion

		protected override InvalidReason[] RunValidation()
		{
			InvalidReasonsList tmpInvalidReasons = new InvalidReasonsList();
			
			// Adds no reasons of its own, so the result is always an empty set.
			return tmpInvalidReasons.GetInvalidReasons();
		}
		public LogicBase.Core.Data.DataDefinition[] GetAddedData()
		{
			DataDefinitionCollection addedDataDefinitions = new DataDefinitionCollection();
			// The result variable is declared only when both a name and a type are set; otherwise
			// no added data is reported.
			if (ResultVariableName != null && ResultVariableName.Length > 0 && DataType != null)
			{
				addedDataDefinitions.Add(new DataDefinition(ResultVariableName, DataType, true));
			}

			return addedDataDefinitions.Definitions;
		}

		public override void WriteToStream(LogicBase.Framework.ObjectWriteStream stream)
		{
			base.WriteToStream (stream);
			
			// Keys here must match those read in ReadFromStream; the transaction setting is stored
			// under "transactionParticipation", not the field name.
			stream.AddValue("authenticationToken", authenticationToken);
			stream.AddValue("_ConnectionString", _ConnectionString);
			stream.AddValue("transactionParticipation", transactionConfiguration);
			stream.AddValue("_ResultVariableName", _ResultVariableName);
			stream.AddValue("_Exclusions", _Exclusions);
			stream.AddValue("_IncludeDesc", _IncludeDesc);
			stream.AddValue("_SearchCriteria", _SearchCriteria);
			stream.AddValue("_specifyTimeOut", _specifyTimeOut);
			stream.AddValue("_timeOut", _timeOut);
		}

		public override void ReadFromStream(LogicBase.Framework.ObjectReadStream stream)
		{
			base.ReadFromStream (stream);
			
			if (stream.ContainsValue("authenticationToken")) 
			{
				authenticationToken = stream.GetValue("authenticationToken", typeof(VariableOrValueDataType)) as VariableOrValueDataType;
			}
			// Connection string and result name are read without a ContainsValue check, unlike the
			// other keys.
			_ConnectionString = (LogicBase.Core.Data.DataTypes.VariableOrValueDataType) stream.GetValue("_ConnectionString", typeof(LogicBase.Core.Data.DataTypes.VariableOrValueDataType));
			if (stream.ContainsValue("transactionParticipation")) 
			{
				transactionConfiguration = (TransactionParticipation) stream.GetValue("transactionParticipation", typeof(TransactionParticipation));
			}
			_ResultVariableName = (System.String) stream.GetValue("_ResultVariableName", typeof(System.String));
			// Keys missing from the stream leave the field at its initializer default, e.g.
			// _timeOut stays 30.
			if (stream.ContainsValue("_Exclusions")) 
			{
				_Exclusions = (LogicBase.Core.Data.DataTypes.VariableOrValueDataType) stream.GetValue("_Exclusions", typeof(LogicBase.Core.Data.DataTypes.VariableOrValueDataType));
			}
			if (stream.ContainsValue("_IncludeDesc")) 
			{
				_IncludeDesc = (LogicBase.Core.Data.DataTypes.VariableOrValueDataType) stream.GetValue("_IncludeDesc", typeof(LogicBase.Core.Data.DataTypes.VariableOrValueDataType));
			}
			if (stream.ContainsValue("_SearchCriteria")) 
			{
				_SearchCriteria = (LogicBase.Core.Data.DataTypes.VariableOrValueDataType) stream.GetValue("_SearchCriteria", typeof(LogicBase.Core.Data.DataTypes.VariableOrValueDataType));
			}
			if (stream.ContainsValue("_specifyTimeOut")) 
			{
				_specifyTimeOut = stream.GetBoolean("_specifyTimeOut");
			}
			if (stream.ContainsValue("_timeOut")) 
			{
				_timeOut = stream.GetInt32("_timeOut");
			}
		}
		#region sql utility methods
		private IDbCommand GetCommand(string sql, LogicBase.Core.Data.IData data, Hashtable values, IDbConnection con)
		{
			IDbCommand cmd = con.CreateCommand();
#pragma warning disable RCS1213
			// Parameter values come from the keys Run put in the hashtable, holding either the
			// resolved input or DBNull.Value.
			IDbDataParameter parameter = new SqlParameter();
			parameter.ParameterName  = "@Exclusions";
			parameter.Direction = ParameterDirection.Input;
			parameter.DbType = System.Data.DbType.String;
			parameter.Value = values["__Exclusions"];
			cmd.Parameters.Add( parameter);
			parameter = new SqlParameter();
			parameter.ParameterName  = "@IncludeDesc";
			parameter.Direction = ParameterDirection.Input;
			parameter.DbType = System.Data.DbType.Boolean;
			parameter.Value = values["__IncludeDesc"];
			cmd.Parameters.Add( parameter);
			parameter = new SqlParameter();
			parameter.ParameterName  = "@SearchCriteria";
			parameter.Direction = ParameterDirection.Input;
			parameter.DbType = System.Data.DbType.String;
			parameter.Value = values["__SearchCriteria"];
			cmd.Parameters.Add( parameter);
#pragma warning restore RCS1213
			if (IsDebugEnabled)
				LogDebug(data, "sql script to execute: " + sql);

			cmd.CommandType = System.Data.CommandType.Text;
			// Without SpecifyTimeOut the command keeps the provider's default timeout.
			if (SpecifyTimeOut == true)
			{
				cmd.CommandTimeout = TimeOut;
				if (IsDebugEnabled)
					LogDebug(data, "Command Time Out: " + cmd.CommandTimeout);
			}
			cmd.CommandText = sql;


			return cmd;
		}
		/// <summary>
		/// utility method for get correct PropertyInfo dtoColumnAttribute.ColumnOrder
		/// </summary>
		/// <param name="property">PropertyInfo</param>
		/// <returns>ColumnOrder attribute value</returns>
		private int GetColumnOrder( PropertyInfo property )
		{
			// Only attributes declared directly on the property are considered (inherit is false),
			// and the first one found wins.
			object[] atts = property.GetCustomAttributes( typeof( ReturnedColumnAttribute ) , false );
			if ( atts.Length > 0 )
			{
				return ( atts[ 0 ] as ReturnedColumnAttribute ).ColumnOrder;
			}
			else
			{
				// A property with no ReturnedColumnAttribute yields -1.
				return -1;
			}
		}
		#endregion
		public override void Run(LogicBase.Core.Data.IData data)
		{			
			
			Hashtable values = new System.Collections.Hashtable();

#pragma warning disable RCS1213
			// Each input resolves against the current data; null becomes DBNull.Value so the SQL
			// parameter is sent as NULL.
			object __Exclusions = Exclusions.GetValue( data ); 
			if(__Exclusions == null)
			{
				values["__Exclusions"] = System.DBNull.Value;
			}
			else
			{
				// The exclusion text is spliced into the dynamic SQL's NOT IN list rather than
				// passed as a parameter, so it must match the literal-list pattern; a non-matching
				// value stops the run before any connection is opened.
				if (!ExclusionListPattern.IsMatch((System.String) __Exclusions))
				{
					throw new ArgumentException("Exclusions must be a comma-separated list of SQL string or numeric literals.");
				}
				values["__Exclusions"] = __Exclusions;
			}
			object __IncludeDesc = IncludeDesc.GetValue( data ); 
			if(__IncludeDesc == null)
			{
				values["__IncludeDesc"] = System.DBNull.Value;
			}
			else
			{
				// A non-Boolean value here throws InvalidCastException from the cast.
				values["__IncludeDesc"] = (System.Boolean) __IncludeDesc;
			}
			object __SearchCriteria = SearchCriteria.GetValue( data ); 
			if(__SearchCriteria == null)
			{
				values["__SearchCriteria"] = System.DBNull.Value;
			}
			else
			{
				values["__SearchCriteria"] = (System.String) __SearchCriteria;
			}
#pragma warning restore RCS1213
			// A connection reused from the thread may already be open, so it is opened only when
			// its state says otherwise.
			IDbConnection con = GetConnection(data);
			if (con.State != System.Data.ConnectionState.Open)
				con.Open();
			IDbCommand cmd = null;
			IDbTransaction trans = null;
			bool ownTransaction = false;
			SqlDataReader reader = null;

#pragma warning disable RCS1213
			// The batch builds a query string and runs it with sp_executesql, passing
			// @SearchCriteria as a parameter and inlining @Exclusions. The doubled quotes around
			// Status leave an empty string literal as that column, so it is never NULL. The
			// subquery counts incomplete tasks per session, and ISNULL turns sessions with none
			// into 0; for example a session with 3 open tasks gives Tasks = 3, one with none gives
			// 0.
			cmd = GetCommand(
@"DECLARE @Query NVARCHAR(4000)

IF (@IncludeDesc = 1)
BEGIN 

	SET @Query = 'SELECT rp.ReportProcessID AS ProcessID, rp.ProcessTitle AS Title, rp.Result, ISNULL(t.Tasks,0) AS Tasks, ''' + '''' +  'AS Status, rp.SessionID  
	FROM ReportProcess rp WITH (NOLOCK)
	LEFT JOIN (
			SELECT DISTINCT SessionID, COUNT(*) AS Tasks
			FROM Task 
			WHERE IsCompleted = 0
			GROUP BY SessionID	
		) t ON
		t.SessionID = rp.SessionID
	WHERE (rp.ReportProcessID LIKE ''%'' + @SearchCriteria + ''%''
		OR rp.Description LIKE ''%'' + @SearchCriteria + ''%''
		OR rp.ProcessTitle LIKE ''%'' + @SearchCriteria + ''%'')
		AND rp.Result NOT IN (' + @Exclusions + ')
	ORDER BY ReportProcessID'

	EXEC sp_executesql @Query, N'@SearchCriteria NVARCHAR(4000)', @SearchCriteria = @SearchCriteria
END
ELSE
BEGIN
	SET @Query = 'SELECT rp.ReportProcessID AS ProcessID, rp.ProcessTitle AS Title, rp.Result, ISNULL(t.Tasks,0) AS Tasks, ''' + '''' +  'AS Status, rp.SessionID  
	FROM ReportProcess rp WITH (NOLOCK)
	LEFT JOIN (
			SELECT DISTINCT SessionID, COUNT(*) AS Tasks
			FROM Task 
			WHERE IsCompleted = 0
			GROUP BY SessionID	
		) t ON
		t.SessionID = rp.SessionID
	WHERE (rp.ReportProcessID LIKE ''%'' + @SearchCriteria + ''%''
			OR rp.ProcessTitle LIKE ''%'' + @SearchCriteria + ''%'')
		AND rp.Result NOT IN (' + @Exclusions + ')
	ORDER BY ReportProcessID'

	EXEC sp_executesql @Query, N'@SearchCriteria NVARCHAR(4000)', @SearchCriteria = @SearchCriteria
END"
				,
				data,
				values,
				con
			);
#pragma warning restore RCS1213
			// NEVER ignores any transaction held on the thread; other settings look it up by
			// connection string.
			if (TransactionConfiguration == TransactionParticipation.NEVER)
				trans = null;
			else
				trans = GetTransaction(data);
			// REQUIRED with no transaction on the thread fails before anything runs, after disposing
			// the command and a connection created for this call. The other non-NEVER settings
			// fall through and start a transaction of their own below.
			if (trans == null && 
				TransactionConfiguration == TransactionParticipation.REQUIRED) 
			{
				cmd.Dispose();
				// A connection taken from the thread belongs to that holder and is left open; only
				// one created for this call is disposed.
				if (con != ThreadDataHolder.GetInstance()[LogicBase.Core.Utilities.Constants.CONNECTION_PREFIX + (string) ConnectionString.GetValue(data)])
					con.Dispose();
				throw new System.Exception("Transaction is required per the configuration of this component, cannot execute statement because there is no transaction");
			}
			ownTransaction = false;
			#region query execution
			try
			{
				try 
				{
					#region check for transaction needs
					// Reached with no ambient transaction only for non-NEVER settings other than
					// REQUIRED, which already failed above.
					if (trans ==null && TransactionConfiguration!=TransactionParticipation.NEVER)
					{
						// Set before BeginTransaction, so even if starting the transaction fails
						// the finally block still disposes the connection.
						ownTransaction = true;
						try
						{
							// A failure here is only logged, and the query then runs with no
							// transaction.
							trans =  con.BeginTransaction(IsolationLevel.ReadCommitted); 
						}
						catch (Exception e)
						{
							if(IsDebugEnabled) 
							{ 
								LogDebug(data, 
									String.Format("Error starting own transaction : {0}", e));
							} 
						}
					}
					if (trans != null)
					{
						if (IsDebugEnabled) 
						{
							LogDebug(data, "Using transaction");
						}
						// An ambient transaction must be attached to the command on its
						// connection; without it SqlClient rejects the command.
						cmd.Transaction = trans;
					}
					#endregion
					if (IsDebugEnabled)
							LogDebug(data, "ExecuteReader query " + cmd.CommandText);
										
					reader = (SqlDataReader) cmd.ExecuteReader();
					int readerFieldCount = reader.FieldCount;
					// The query returns exactly six columns, so any other count stops the run
					// before rows are read.
					if (readerFieldCount!=6)
					{
						Exception exc = new Exception(String.Format("Readed Fields Count ({0}) is different from Expected Fields Count (6)", readerFieldCount));
						if (IsErrorEnabled)
							LogError(data, exc);
						throw exc;
					}
					#region find column ordinals
					// Ordinals are looked up by alias once, so row reading below does not depend
					// on column position.
					Dictionary<string, System.Int32> columnOrders = new Dictionary<string, System.Int32>();
					#region find ProcessID
					try 
					{
						if (IsDebugEnabled)
							LogDebug(data, "Finding column 'ProcessID'");
						// GetOrdinal throws IndexOutOfRangeException for a missing name, which is
						// turned into a named error.
						columnOrders.Add("ProcessID", reader.GetOrdinal("ProcessID"));
			
						if (IsDebugEnabled)
							LogDebug(data, "Column 'ProcessID' found at position " + columnOrders["ProcessID"]);
					}
					catch (IndexOutOfRangeException)
					{
						Exception exc  = new Exception("Column 'ProcessID' was not found.");
						if (IsErrorEnabled)
							LogError( data, exc);
						throw exc;
					}
					#endregion
	
					#region find Title
					try 
					{
						if (IsDebugEnabled)
							LogDebug(data, "Finding column 'Title'");
						columnOrders.Add("Title", reader.GetOrdinal("Title"));
			
						if (IsDebugEnabled)
							LogDebug(data, "Column 'Title' found at position " + columnOrders["Title"]);
					}
					catch (IndexOutOfRangeException)
					{
						Exception exc  = new Exception("Column 'Title' was not found.");
						if (IsErrorEnabled)
							LogError( data, exc);
						throw exc;
					}
					#endregion
	
					#region find Result
					try 
					{
						if (IsDebugEnabled)
							LogDebug(data, "Finding column 'Result'");
						columnOrders.Add("Result", reader.GetOrdinal("Result"));
			
						if (IsDebugEnabled)
							LogDebug(data, "Column 'Result' found at position " + columnOrders["Result"]);
					}
					catch (IndexOutOfRangeException)
					{
						Exception exc  = new Exception("Column 'Result' was not found.");
						if (IsErrorEnabled)
							LogError( data, exc);
						throw exc;
					}
					#endregion
	
					#region find Tasks
					try 
					{
						if (IsDebugEnabled)
							LogDebug(data, "Finding column 'Tasks'");
						columnOrders.Add("Tasks", reader.GetOrdinal("Tasks"));
			
						if (IsDebugEnabled)
							LogDebug(data, "Column 'Tasks' found at position " + columnOrders["Tasks"]);
					}
					catch (IndexOutOfRangeException)
					{
						Exception exc  = new Exception("Column 'Tasks' was not found.");
						if (IsErrorEnabled)
							LogError( data, exc);
						throw exc;
					}
					#endregion
	
					#region find Status
					try 
					{
						if (IsDebugEnabled)
							LogDebug(data, "Finding column 'Status'");
						columnOrders.Add("Status", reader.GetOrdinal("Status"));
			
						if (IsDebugEnabled)
							LogDebug(data, "Column 'Status' found at position " + columnOrders["Status"]);
					}
					catch (IndexOutOfRangeException)
					{
						Exception exc  = new Exception("Column 'Status' was not found.");
						if (IsErrorEnabled)
							LogError( data, exc);
						throw exc;
					}
					#endregion
	
					#region find SessionID
					try 
					{
						if (IsDebugEnabled)
							LogDebug(data, "Finding column 'SessionID'");
						columnOrders.Add("SessionID", reader.GetOrdinal("SessionID"));
			
						if (IsDebugEnabled)
							LogDebug(data, "Column 'SessionID' found at position " + columnOrders["SessionID"]);
					}
					catch (IndexOutOfRangeException)
					{
						Exception exc  = new Exception("Column 'SessionID' was not found.");
						if (IsErrorEnabled)
							LogError( data, exc);
						throw exc;
					}
					#endregion
	
					#endregion
					#region load AddedData

					// Filled one ticket per row in query order, which is by ReportProcessID.
					ArrayList tickets = new ArrayList();
					#region load results
					while (reader.Read())
					{
						if (IsDebugEnabled) 
							LogDebug(data, "reading in data row");
						BulkClosureTicket ticket = new BulkClosureTicket();

						if (IsDebugEnabled) 
							LogDebug(data, "Reading column 'ProcessID'");
						int columnorder0 = columnOrders["ProcessID"];
						if (IsDebugEnabled) 
							LogDebug(data, "columnorder = " + columnorder0);
						// A NULL column leaves the ticket property at whatever value
						// BulkClosureTicket's constructor gives it.
						if ( !reader.IsDBNull( columnorder0 ) )
						{
							try
							{
								// Convert.ChangeType turns the column into a string; a conversion
								// failure stops the whole read.
								ticket.ProcessID = (System.String) System.Convert.ChangeType(reader[columnorder0], typeof(System.String));
							}
							catch (Exception e)
							{
								if (IsDebugEnabled)
								{
									LogError (data, e, "Error converting type for Column 'ProcessID'");
								}
								throw e;
							}
							if (IsDebugEnabled)
								LogDebug(data, "column " +"ProcessID"+ " has type = " + "System.String" + " and value = " +ticket.ProcessID);
						}
						else
						{
							if (IsDebugEnabled)
								LogDebug(data, "column ProcessID is null");
						}
						
						if (IsDebugEnabled)
							LogDebug(data, ticket.ToString());

						if (IsDebugEnabled) 
							LogDebug(data, "Reading column 'Title'");
						int columnorder1 = columnOrders["Title"];
						if (IsDebugEnabled) 
							LogDebug(data, "columnorder = " + columnorder1);
						if ( !reader.IsDBNull( columnorder1 ) )
						{
							try
							{
								ticket.Title = (System.String) System.Convert.ChangeType(reader[columnorder1], typeof(System.String));
							}
							catch (Exception e)
							{
								if (IsDebugEnabled)
								{
									LogError (data, e, "Error converting type for Column 'Title'");
								}
								throw e;
							}
							if (IsDebugEnabled)
								LogDebug(data, "column " +"Title"+ " has type = " + "System.String" + " and value = " +ticket.Title);
						}
						else
						{
							if (IsDebugEnabled)
								LogDebug(data, "column Title is null");
						}
						
						if (IsDebugEnabled)
							LogDebug(data, ticket.ToString());

						if (IsDebugEnabled) 
							LogDebug(data, "Reading column 'Result'");
						int columnorder2 = columnOrders["Result"];
						if (IsDebugEnabled) 
							LogDebug(data, "columnorder = " + columnorder2);
						if ( !reader.IsDBNull( columnorder2 ) )
						{
							try
							{
								ticket.Result = (System.String) System.Convert.ChangeType(reader[columnorder2], typeof(System.String));
							}
							catch (Exception e)
							{
								if (IsDebugEnabled)
								{
									LogError (data, e, "Error converting type for Column 'Result'");
								}
								throw e;
							}
							if (IsDebugEnabled)
								LogDebug(data, "column " +"Result"+ " has type = " + "System.String" + " and value = " +ticket.Result);
						}
						else
						{
							if (IsDebugEnabled)
								LogDebug(data, "column Result is null");
						}
						
						if (IsDebugEnabled)
							LogDebug(data, ticket.ToString());

						if (IsDebugEnabled) 
							LogDebug(data, "Reading column 'Tasks'");
						int columnorder3 = columnOrders["Tasks"];
						if (IsDebugEnabled) 
							LogDebug(data, "columnorder = " + columnorder3);
						if ( !reader.IsDBNull( columnorder3 ) )
						{
							try
							{
								// COUNT and ISNULL make this an integer, so the conversion to
								// Int32 normally succeeds.
								ticket.Tasks = (System.Int32) System.Convert.ChangeType(reader[columnorder3], typeof(System.Int32));
							}
							catch (Exception e)
							{
								if (IsDebugEnabled)
								{
									LogError (data, e, "Error converting type for Column 'Tasks'");
								}
								throw e;
							}
							if (IsDebugEnabled)
								LogDebug(data, "column " +"Tasks"+ " has type = " + "System.Int32" + " and value = " +ticket.Tasks);
						}
						else
						{
							if (IsDebugEnabled)
								LogDebug(data, "column Tasks is null");
						}
						
						if (IsDebugEnabled)
							LogDebug(data, ticket.ToString());

						if (IsDebugEnabled) 
							LogDebug(data, "Reading column 'Status'");
						int columnorder4 = columnOrders["Status"];
						if (IsDebugEnabled) 
							LogDebug(data, "columnorder = " + columnorder4);
						if ( !reader.IsDBNull( columnorder4 ) )
						{
							try
							{
								ticket.Status = (System.String) System.Convert.ChangeType(reader[columnorder4], typeof(System.String));
							}
							catch (Exception e)
							{
								if (IsDebugEnabled)
								{
									LogError (data, e, "Error converting type for Column 'Status'");
								}
								throw e;
							}
							if (IsDebugEnabled)
								LogDebug(data, "column " +"Status"+ " has type = " + "System.String" + " and value = " +ticket.Status);
						}
						else
						{
							if (IsDebugEnabled)
								LogDebug(data, "column Status is null");
						}
						
						if (IsDebugEnabled)
							LogDebug(data, ticket.ToString());

						if (IsDebugEnabled) 
							LogDebug(data, "Reading column 'SessionID'");
						int columnorder5 = columnOrders["SessionID"];
						if (IsDebugEnabled) 
							LogDebug(data, "columnorder = " + columnorder5);
						if ( !reader.IsDBNull( columnorder5 ) )
						{
							try
							{
								ticket.SessionID = (System.String) System.Convert.ChangeType(reader[columnorder5], typeof(System.String));
							}
							catch (Exception e)
							{
								if (IsDebugEnabled)
								{
									LogError (data, e, "Error converting type for Column 'SessionID'");
								}
								throw e;
							}
							if (IsDebugEnabled)
								LogDebug(data, "column " +"SessionID"+ " has type = " + "System.String" + " and value = " +ticket.SessionID);
						}
						else
						{
							if (IsDebugEnabled)
								LogDebug(data, "column SessionID is null");
						}
						
						if (IsDebugEnabled)
							LogDebug(data, ticket.ToString());

						tickets.Add(ticket);
					}
					#endregion
					if (IsDebugEnabled) 
						LogDebug(data, "done reading in data row");
					// An empty result still stores an empty array, not null, in the result
					// variable.
					data[ResultVariableName] = tickets.ToArray(typeof(BulkClosureTicket));

					#endregion
					// The reader must be closed before Commit, since an open reader keeps the
					// connection busy.
					reader.Close();
					if (trans!=null) 
					{
						// An ambient transaction is left uncommitted here; whoever stored it on
						// the thread commits or rolls it back.
						if (ownTransaction) 
						{
							if (IsDebugEnabled) 
								LogDebug(data, "Commiting transaction");
							trans.Commit();
						}
					}
					
					// params used
					if (IsDebugEnabled) 
					{
						LogDebug(data, "Parameters after query execution:");
						// All three parameters are input-only, so this logs the values that were
						// sent.
						foreach (IDataParameter param in cmd.Parameters)
						{
							LogDebug(data, String.Format("Name : {0}, Direction : {1}, DbType : {2}, Value : {3}", param.ParameterName, param.Direction, param.DbType, param.Value));
						}
					}
				}
				catch(Exception e)
				{
					// An open reader would block the rollback and every later command on the connection.
					if (reader != null)
						reader.Close();
					// Only a transaction this call started is rolled back; an ambient one is left
					// to its owner.
					if(trans != null)
					{
						if(ownTransaction) 
						{
							try 
							{
								trans.Rollback(); 
							}
							catch(Exception ex) 
							{ 
								// Rollback errors are logged at debug level and swallowed so the
								// original exception is the one rethrown.
								if(IsDebugEnabled) 
								{ 
									LogDebug(data, 
										String.Format("Error trying to rollback transaction : {0}", ex)); 
								} 
							} 
						}
					}
				
					if (IsErrorEnabled)
					{
						LogError (data , e);
					}
					throw e;
				}
			}
			finally
			{
				if (trans != null)
				{
					if (ownTransaction)
					{
						try
						{
							// Dispose errors are swallowed so they cannot replace an exception
							// already propagating.
							trans.Dispose();
						}
						catch ( Exception ex )
						{
							if(IsDebugEnabled)
								LogDebug( data , String.Format( "Error disposing transaction : {0}" , ex ) );
						}
					}
				}
				if (cmd!=null) 
					cmd.Dispose();
				// Connections created for this call are disposed (NEVER, or a self-started
				// transaction); a connection reused together with an ambient transaction stays
				// with its holder.
				if (ownTransaction || TransactionConfiguration == TransactionParticipation.NEVER)
					con.Dispose();
			}
			#endregion
		}
	}
}
