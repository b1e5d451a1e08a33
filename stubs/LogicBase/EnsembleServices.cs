// Stand-in for the LogicBase workflow platform's Process Manager web-service proxies
// (Userman, WorkflowTasks, Profile, ReportingStorageGateway, RulesDataService) and execution
// engine, so the project's components build and run outside the workflow server.
using System;
using System.Web.Services.Protocols;

namespace LogicBase.Core.Ensemble.WorkflowTasks
{
	public enum TaskPriority { Low, Normal, High, SHIGH }

	public enum PermissionType
	{
		USER = 0,
		User = 0,
		Person = 0,
		Member = 1,
		Group = 1,
	}

	[Serializable]
	public class Task
	{
		public DateTime AssignedDate { get; set; }
		public DateTime DueDate { get; set; }
		public string TaskID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string UrlOfProcess { get; set; }
		public string UrlOfResponseService { get; set; }
		public string TrackingID { get; set; }
		public string Originator { get; set; }
		public string TaskTypeId { get; set; }
		public string RespondDisplayFormat { get; set; }
		public string CreatedBy { get; set; }
		public string SessionID { get; set; }
		public string WFTaskNumberPrefix { get; set; }
		public string WFTaskNumber { get; set; }
		public TaskPriority Priority { get; set; }
		public int FormHeight { get; set; }
		public int FormWidth { get; set; }
		public bool CanBeCompleted { get; set; }
	}

	[Serializable]
	public class TaskAssignment
	{
		public string ReferenceName { get; set; }
		public PermissionType ReferenceType { get; set; }
		public string TaskID { get; set; }
		public string TaskAssignmentID { get; set; }
		public DateTime AssignedDate { get; set; }
	}

	public class WorkflowTasks : SoapHttpClientProtocol
	{
		public void AddTask(string sessionId, Task task, string responseUrl, string responseLinkText,
			object arg5, object arg6, object arg7, object arg8, object arg9) { throw new NotImplementedException(); }
		public void AddTaskAssigment(string sessionId, TaskAssignment assignment) { throw new NotImplementedException(); }
		public void CompleteTaskByUser(string sessionId, string taskId, string comments, string userName) { throw new NotImplementedException(); }
		public void RemoveTask(string sessionId, string taskId, string reason) { throw new NotImplementedException(); }
	}
}

namespace LogicBase.Core.Ensemble.UserMan
{
	public class Userman : SoapHttpClientProtocol
	{
		public string LoginUser(string email, string password) { throw new NotImplementedException(); }
		public string[] GetUsersInGroup(string sessionId, string groupId) { throw new NotImplementedException(); }
		public DateTime GetServerDateTime(string sessionId, string userId, DateTime userTime) { throw new NotImplementedException(); }
		public DateTime GetUserDateTime(string sessionId, string userId, DateTime serverTime) { throw new NotImplementedException(); }
	}
}

namespace LogicBase.Core.Ensemble.Profile
{
	public class ProfileService : SoapHttpClientProtocol { }
}

namespace LogicBase.Core.Ensemble.ReportingStorageGateway
{
	public enum ContainerAction { CreateUpdate, Save, Create, Delete, Reconcile }

	public class ExchangeAttribute
	{
		public string Key { get; set; }
		public object Value { get; set; }
	}

	public class Message
	{
		public ExchangeAttribute[] Attributes { get; set; }
		public object PayLoad { get; set; }
	}

	public class BaseReport { }

	public class ReportProcessRelationship : BaseReport
	{
		public string ReportProcessRelationshipID { get; set; }
		public string ParentProcessID { get; set; }
		public string ChildProcessID { get; set; }
		public string Name { get; set; }
		public bool IsSessionJoin { get; set; }
	}

	public class ReportLogProcessPermission : BaseReport { }

	public class ReportProcessContact { }

	public class ReportProcessReference { }

	/// <summary>A process as the reporting database holds it.</summary>
	public class ReportProcess : BaseReport
	{
		public string ReportProcessID { get; set; }
		public string ProcessTitle { get; set; }
		public string ServiceID { get; set; }
	}

	public class ReportingStorageGatewayService : SoapHttpClientProtocol
	{
		public void PerformContainerAction(string sessionId, Message message) { throw new NotImplementedException(); }
		public ReportProcessRelationship[] GetProcessRelationships(string sessionId, string trackingId) { throw new NotImplementedException(); }
		public ReportProcess GetProcessByExecutionContextID(string sessionId, string trackingId) { throw new NotImplementedException(); }
	}
}

namespace Alvovio.ProcessManager.WebServiceProxies.RulesDataService
{
	public class RuleActionMappingValues
	{
		public string Key1 { get; set; }
		public string Key2 { get; set; }
		public string Value { get; set; }
	}

	public class RulesDataService : SoapHttpClientProtocol
	{
		public RuleActionMappingValues[] GetRuleActionMappingValues(string sessionId, string mappingId) { throw new NotImplementedException(); }
	}
}

namespace LogicBase.Core.ExecutionEngine
{
	public class TLExecutionContext
	{
		public string ID { get; set; }
	}

	public abstract class AbstractExecutionEngine
	{
		public static TLExecutionContext GetTopLevelContextFromThread() { throw new NotImplementedException(); }
	}
}
