/*
 * Deletes the message rows tied to one session from a SQL Server database: those whose MessageId
 * is a TaskID of the session's tasks, and those whose MessageId is the session identifier itself.
 * Run resolves the session identifier from the process data and gets a connection through
 * GetConnection. It builds a parameterized command through GetCommand, picks a shared, own or
 * absent transaction, runs the script once, and then disposes only what it owns. The configuration
 * fields are persisted by WriteToStream and restored by ReadFromStream under matching keys, and
 * each property setter except the transaction one reruns validation.
 */
namespace CleanProcess.SqlQuery {
	using LogicBase.Core;
	using LogicBase.Core.Generators.ProcessArtifacts;
	using LogicBase.Core.Utilities;
	using LogicBase.Core.Unions;
	using LogicBase.Core.Unions.Interface;
	using LogicBase.Core.Data;
	using LogicBase.Core.Data.DataTypes;
	using LogicBase.Core.Generators.Utilities;
	using LogicBase.Core.Generators.Resources;
	using LogicBase.Core.PropertySheets;
	using LogicBase.Core.Utilities.PropertySheets;
	using LogicBase.Framework;
	using LogicBase.Components.Default.Security;
	

	using System;
	using System.Collections;
	using System.Data;
	using System.Data.SqlTypes;
	using System.Data.Common;
	using System.Data.SqlClient;
	

	using System.Security.Permissions;
	using System.ComponentModel.Design;
	using System.Web.Services;
	using System.Web.Services.Description;
	using System.Web.Services.Discovery;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;
	

	using System.Reflection;
	using System.Linq;
	using System.Threading.Tasks;
	

	using Exception = System.Exception;
	using Convert = System.Convert;
	using DataRow = System.Data.DataRow;
	using DataTable = System.Data.DataTable;
	using LogicBase.Core.Utilities.DynamicType;
	using System.ComponentModel;

	/// <summary>
	/// Deletes the messages of a session and of its tasks from a sql database
	/// </summary>
	[VirtuosoComponentDescription( "Deletes the messages of a session and of its tasks from a sql database", "SQL Exec : Clean Process" )]
	[DatabaseDriverDeployment("LogicBase.Core.Generators.SQL.DriverInfos.SQLDriverInfo")]
	[PropertyPageJoin("Params Usage", new string[] {"input params", "output params"})]
	public class CleanProcess : AbstractSinglePathProcessComponent, ISinglePathDataAdded{
		#region Properties

		/// <summary>
		/// Defines what security to use when connecting to the database.
		/// </summary>
		[Category("Security")] [VariableType(typeof(LogicBase.Components.Default.Security.ProxySecurityToken))]
		public VariableOrValueDataType AuthenticationToken {
			get {
				return authenticationToken;
			}
			set {
				authenticationToken = value;
				// Reruns validation so the component's validity reflects the new token right after
				// assignment.
				IsValid();
			}
		}
		private bool _specifyTimeOut = false;
		/// <summary>
		/// If true, a command timeout will be specified when executing the command.  If false, system default will be used for timeout
		/// </summary>
		[DisplayName("Specify TimeOut")] [Category("inputs")]
		public bool SpecifyTimeOut {
			get { return _specifyTimeOut; }
			set {
				_specifyTimeOut = value;
				IsValid();
			}
		}
		// Used only when _specifyTimeOut is true; otherwise GetCommand leaves the provider's
		// default command timeout in place.
		private int _timeOut = 30;
		/// <summary>
		/// Specifies the command timeout period for the database command when it executes.  Defaults to 30 seconds
		/// </summary>
		[DisplayName("TimeOut (in seconds)")] [Category("inputs")] [BoolConditionalHide("SpecifyTimeOut", BoolConditionalHideType.Hidden)]
		public int TimeOut {
			get { return _timeOut; }
			set {
				_timeOut = value;
				IsValid();
			}
		}
		// Resolved against the process data in Run; a null result is sent to SQL as DBNull.
		private VariableOrValueDataType _SessionID = new VariableOrValueDataType(typeof(string));
		/// <summary>
		/// SessionID(SessionID)
		/// </summary>
		[Category("inputs")] [ VariableType(typeof(string))] [VariableOrValueNotEmptyRule()]
		public VariableOrValueDataType SessionID {
			get { return _SessionID; }
			set {
				_SessionID = value;
				IsValid();
			}
		}private TransactionParticipation transactionConfiguration = TransactionParticipation.NotSupported;
		/// <summary>
		/// Indicated if this component should  use a shared transaction
		/// </summary>
		[Category("Connection Configuration")]
		public TransactionParticipation TransactionConfiguration {
			get {
				return transactionConfiguration;
			}
			// Unlike the other setters, this one does not rerun IsValid.
			set {
				transactionConfiguration = value;
			}
		}
		
		// Returns a connection that may not be open yet, so Run opens it when needed. A shared
		// connection is looked up per thread under CONNECTION_PREFIX plus the resolved connection
		// string, and it is reused only when transaction participation is not NotSupported.
		private System.Data.IDbConnection GetConnection(IData data) {
			string cs = (string)ConnectionString.GetValue(data);
			System.Data.IDbConnection con = ThreadDataHolder.GetInstance()[Constants.CONNECTION_PREFIX + cs] as IDbConnection;
			// For example, with NotSupported a new SqlConnection is built even when a shared one
			// is stored for the same string. That new connection is later disposed in Run's
			// finally block.
			if (con == null || TransactionConfiguration == TransactionParticipation.NotSupported) {
				con = new System.Data.SqlClient.SqlConnection(cs);
				#region AuthenticationToken
				// The token is applied only to newly created connections; a shared connection is
				// returned exactly as stored.
				if (AuthenticationToken.IsFilledIn()) {
					ProxySecurityToken authenticationTokenInflatedValue = 
	((ProxySecurityToken)AuthenticationToken.GetValue(data));
					authenticationTokenInflatedValue.SecurityProvider.SetAuthentication(con);
				}
				#endregion
			}
			return con;
		}		private IDbTransaction GetTransaction(IData data) {
			// Uses the same resolved connection string as GetConnection, so a shared transaction
			// pairs with the shared connection under the matching prefix. Returns null when
			// nothing is stored or the stored object is not an IDbTransaction.
			string cs = (string)ConnectionString.GetValue(data);
			System.Data.IDbTransaction trans = ThreadDataHolder.GetInstance()[Constants.TRANSACTION_PREFIX + cs] as IDbTransaction;
			return trans;
		}

		/// <summary>
		/// ConnectionString(ConnectionString)
		/// </summary>
		[Category("Connection Configuration")] [VariableOrValueNotEmptyRule()] [VariableType(typeof(string))] 
		public VariableOrValueDataType ConnectionString {
			get { return _ConnectionString; }
			set {
				_ConnectionString = value;
				IsValid();
			}
		}
		#endregion

		#region Constructors
		public CleanProcess() : base() {
			// Only in the designer does the connection string get an example default value to
			// edit.
			if( DesignMode.IsInDesignMode ) {
				ConnectionString.DefaultValue = 
				"Data Source=sqlserver.example;Initial Catalog=ExampleDatabase;User ID=sa;Password=<password>;";
			}
		} 
		#endregion

		#region IProcessArtifact Members

		/// <summary>
		/// Determines wether the configuration is legal
		/// </summary>
		protected override InvalidReason[] RunValidation() {
			// No reasons are added here.
			InvalidReasonsList list = new InvalidReasonsList();
				
			return list.GetInvalidReasons();
		} 
		#endregion
		

		#region ISinglePathDataAdded Members
		
		// Declares no added process data, since the component only deletes rows and returns
		// nothing.
		public DataDefinition[] GetAddedData() {
			DataDefinitionCollection defCollection = new DataDefinitionCollection();
			return defCollection.Definitions;
		} 
		#endregion

		#region WriteToStreamReadFromStream
		// Key names must match those read in ReadFromStream. Note that transactionConfiguration is
		// stored under "transactionParticipation".
		public override void WriteToStream(ObjectWriteStream stream) {
			base.WriteToStream(stream);
			stream.AddValue("authenticationToken", authenticationToken);
			stream.AddValue("_ConnectionString", _ConnectionString);
			stream.AddValue("transactionParticipation", transactionConfiguration);
			stream.AddValue("_SessionID", _SessionID);
			stream.AddValue("_specifyTimeOut", _specifyTimeOut);
			stream.AddValue("_timeOut", _timeOut);
		}

		// Missing keys leave the field initializers in effect: no timeout override, 30 seconds,
		// and NotSupported.
		public override void ReadFromStream(ObjectReadStream stream) {
			base.ReadFromStream(stream);
			if (stream.ContainsValue("authenticationToken")) {
				authenticationToken = 
					stream.GetValue("authenticationToken", 
					typeof(VariableOrValueDataType)) as VariableOrValueDataType;
			}
			// Read without a ContainsValue check, unlike the other fields.
			_ConnectionString = 
				(VariableOrValueDataType)stream.GetValue("_ConnectionString", 
				typeof(VariableOrValueDataType));
			if (stream.ContainsValue("transactionParticipation")) {
				transactionConfiguration = 
					(TransactionParticipation)stream.GetValue("transactionParticipation", 
					typeof(TransactionParticipation));
			}
			if (stream.ContainsValue("_SessionID")) {
				_SessionID = 
					(VariableOrValueDataType)stream.GetValue("_SessionID", 
					typeof(VariableOrValueDataType));
			}
			if (stream.ContainsValue("_specifyTimeOut")) {
				_specifyTimeOut = stream.GetBoolean("_specifyTimeOut");
			}
			if (stream.ContainsValue("_timeOut")) {
				_timeOut = stream.GetInt32("_timeOut");
			}
		} 
		#endregion

		#region IDbCommand GetCommand
		// Binds values["__SessionID"], which Run fills, to @SessionID, the name the script
		// references twice. The parameter is a SqlParameter, so the connection passed in must be a
		// SqlClient one.
		private System.Data.IDbCommand GetCommand(string sql, IData data, Hashtable values, System.Data.IDbConnection con) {
			System.Data.IDbCommand cmnd = con.CreateCommand();
			
			System.Data.IDbDataParameter param = new System.Data.SqlClient.SqlParameter();
			param.ParameterName = "@SessionID";
			param.Direction = ParameterDirection.Input;
			param.DbType = DbType.String;
			param.Value = values["__SessionID"];
			
			cmnd.Parameters.Add(param);
			
			if (IsDebugEnabled) LogDebug(data, "sql script to execute: " + sql);
			cmnd.CommandType = CommandType.Text;
			// With SpecifyTimeOut false, CommandTimeout keeps the provider's default.
			if (SpecifyTimeOut) {
				cmnd.CommandTimeout = TimeOut;
				if (IsDebugEnabled) LogDebug(data, "Command Time Out: " + cmnd.CommandTimeout);
			}
			cmnd.CommandText = sql;
			return cmnd;
		}
		#endregion

		#region GetColumnOrder
		// Returns the ColumnOrder of the first ReturnedColumnAttribute declared directly on the
		// property, or -1 when there is none.
		private int GetColumnOrder(System.Reflection.PropertyInfo property) {
			object[] attributes = property.GetCustomAttributes( typeof( ReturnedColumnAttribute ), false );

			// Should only have 1
			if( attributes.Length > 0 ) {
				return ( ( ReturnedColumnAttribute ) attributes[ 0 ] ).ColumnOrder;
			} else {
				return -1;
			}
		}
		#endregion

		#region Run
		/// <summary>
		/// Run this component.
		/// </summary>
		public override void Run(IData data) {
			// The "__SessionID" key links this table to the parameter lookup in GetCommand.
			Hashtable hashValues = new Hashtable();
			object sessionId = SessionID.GetValue(data);
			// A null value becomes DBNull.Value because a null parameter value would not be sent
			// as SQL NULL.
			if (sessionId == null) {
				hashValues["__SessionID"] = DBNull.Value;
			} else {
				hashValues["__SessionID"] = ((string)sessionId);
			}
			
			System.Data.IDbConnection con = GetConnection(data);
			
			// A shared connection may already be open; opening it again would throw.
			if (con.State !=System.Data.ConnectionState.Open) {
				con.Open();
			}
			System.Data.IDbCommand cmnd = null;

			IDbTransaction sqlTrans = null;
			bool isOwnTransaction = false;
			// The script collects the session's TaskIDs into a temporary table. For the task IDs
			// and then for the session ID, it deletes MessageProperties rows before Messages rows.
			// COLLATE DATABASE_DEFAULT on both sides of every comparison avoids collation
			// conflicts between the temp table, the parameter and the columns, and SET NOCOUNT ON
			// suppresses row-count messages.
			cmnd = GetCommand(@"CREATE TABLE #Tasks (TaskID NVARCHAR(36) NOT NULL)

SET NOCOUNT ON
		
INSERT INTO #Tasks
SELECT TaskID 
FROM Task
WHERE SessionID COLLATE DATABASE_DEFAULT = @SessionID COLLATE DATABASE_DEFAULT
	
DELETE FROM dbo.MessageProperties
WHERE  MessageId COLLATE DATABASE_DEFAULT in
(SELECT TaskID COLLATE DATABASE_DEFAULT FROM #Tasks)
		
DELETE FROM dbo.[Messages]
WHERE  MessageId COLLATE DATABASE_DEFAULT in
(SELECT TaskID COLLATE DATABASE_DEFAULT FROM #Tasks)
		
DELETE FROM dbo.MessageProperties
WHERE  MessageId COLLATE DATABASE_DEFAULT = @SessionID COLLATE DATABASE_DEFAULT
				
DELETE FROM dbo.[Messages]
WHERE  MessageId COLLATE DATABASE_DEFAULT = @SessionID COLLATE DATABASE_DEFAULT
", data, hashValues, con);
			
			// NotSupported ignores any shared transaction even if one exists for this connection
			// string.
			if (TransactionConfiguration == TransactionParticipation.NotSupported) {
				sqlTrans = null;
			} else {
				sqlTrans = GetTransaction(data);
			}
			// Required with no shared transaction fails before any statement is executed, after
			// disposing the command and a connection created for this call.
			if (sqlTrans == null && TransactionConfiguration == TransactionParticipation.Required) {
				cmnd.Dispose();
				if (con != ThreadDataHolder.GetInstance()[Constants.CONNECTION_PREFIX + (string)ConnectionString.GetValue(data)]) con.Dispose();
				throw new Exception("Transaction is required per the configuration of this component, cannot execute statement because there is no transaction");
			}
			isOwnTransaction = false;
			try {
				// Participation is enabled but no transaction is shared, so the component starts
				// its own ReadCommitted transaction. If BeginTransaction fails, the error is only
				// logged and the script runs without a transaction, yet isOwnTransaction stays
				// true.
				if (sqlTrans == null && TransactionConfiguration != TransactionParticipation.NotSupported) {
					isOwnTransaction = true;
					try {
						sqlTrans = con.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
					} catch (Exception tex) {
						if (IsDebugEnabled) LogDebug(data, string.Format("Error starting own transaction : {0}", tex));
					}
				}
				// The command must be enlisted in the connection's active transaction, or
				// SqlClient refuses to execute it.
				if (sqlTrans != null) {
					if (IsDebugEnabled) LogDebug(data, "Using transaction");
					cmnd.Transaction = sqlTrans;
				}
				if (IsDebugEnabled) {
					LogDebug(data, "Parameters before query execution:");
					foreach (System.Data.IDataParameter p in cmnd.Parameters) {
						LogDebug(data, string.Format("Name : {0}, Direction :{1}, DbType :{2}, Value :{3}", p.ParameterName, p.Direction, p.DbType, p.Value));
					}
				}
				if (IsDebugEnabled) LogDebug(data, "ExecuteNonQuery query : " + cmnd.CommandText);
				cmnd.ExecuteNonQuery();
							
				// Only an own transaction is committed here; a shared one is left open for whoever
				// stored it.
				if (sqlTrans != null) {
					if (isOwnTransaction) {
						if (IsDebugEnabled) LogDebug(data, "Commiting transaction");
						sqlTrans.Commit();
					}
				}
				if (IsDebugEnabled) {
					LogDebug(data, "Parameters after query execution:");
					foreach (System.Data.IDataParameter p in cmnd.Parameters) {
						LogDebug(data, string.Format("Name : {0}, Direction : {1}, DbType : {2}, Value : {3}", p.ParameterName, p.Direction, p.DbType, p.Value));
					}
				}
			} catch (Exception ex) {
				// Some error occured while executing the query
				if (sqlTrans != null) {
					if (isOwnTransaction) {
						try {
							sqlTrans.Rollback();
						} catch (Exception tex) {
							if (IsDebugEnabled) LogDebug(data, string.Format("Error trying to rollback transaction : {0}", tex));
						}
					}
				}
				if (IsErrorEnabled) LogError(data, ex);
				throw ex;
			} finally {
				// Disposal mirrors ownership: the transaction only if this call began it, and the
				// command always.
				if (sqlTrans != null) {
					if (isOwnTransaction) {
						try {
							sqlTrans.Dispose();
						} catch (Exception tex) {
							if (IsDebugEnabled) LogDebug(data, string.Format("Error disposing transaction : {0}", tex));
						}
					}
				}
				if (cmnd != null) {
					cmnd.Dispose();
				}
				// The connection is disposed when the call created it (NotSupported) or began its
				// own transaction. For example, with a shared transaction present,
				// isOwnTransaction is false and the shared connection stays open for later
				// components.
				if (isOwnTransaction || TransactionConfiguration == TransactionParticipation.NotSupported) {
					con.Dispose();
				}
			}
		} private VariableOrValueDataType authenticationToken = new VariableOrValueDataType(typeof(LogicBase.Components.Default.Security.ProxySecurityToken));

		
		// Resolved to a string in GetConnection, GetTransaction and the Required check in Run.
		// These must resolve to the same text so the thread-held lookups use matching keys.
		private VariableOrValueDataType _ConnectionString = new VariableOrValueDataType(typeof(string));
		#endregion
	}
} 
