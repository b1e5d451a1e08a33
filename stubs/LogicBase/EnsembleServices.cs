// Stand-in for the LogicBase workflow platform's Process Manager web-service proxies
// (Userman, WorkflowTasks, Profile, ReportingStorageGateway, RulesDataService) and execution
// engine, so the project's components build and run outside the workflow server. The services
// do the server's work in process, against one shared ProcessManagerServer state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using Alvovio.ProcessManager.WebServiceProxies.RulesDataService;
using LogicBase.Core.Ensemble.ReportingStorageGateway;
using LogicBase.Core.Ensemble.WorkflowTasks;

namespace LogicBase.Core.Ensemble
{
	/// <summary>
	/// The Process Manager server the service stand-ins share: users, groups, time zones and rule
	/// mappings from the embedded ProcessManager.xml, and the tasks and reports the services keep.
	/// </summary>
	public static class ProcessManagerServer
	{
		/// <summary>A task as the server keeps it, with its assignments, completion and removal.</summary>
		public class TaskRecord
		{
			public Task Task { get; set; }
			public List<TaskAssignment> Assignments { get; } = new List<TaskAssignment>();
			public bool Completed { get; set; }
			public string CompletedBy { get; set; }
			public string Comments { get; set; }
			public bool Removed { get; set; }
		}

		internal class User
		{
			public string Email, Password;
			public TimeZoneInfo TimeZone;
		}

		internal static readonly object Lock = new object();
		internal static readonly Dictionary<string, User> Users = new Dictionary<string, User>();
		internal static readonly Dictionary<string, string[]> Groups = new Dictionary<string, string[]>();
		internal static readonly Dictionary<string, RuleActionMappingValues[]> Mappings = new Dictionary<string, RuleActionMappingValues[]>();
		internal static readonly TimeZoneInfo ServerTimeZone;

		public static readonly Dictionary<string, TaskRecord> Tasks = new Dictionary<string, TaskRecord>();
		/// <summary>The report objects stored through PerformContainerAction.</summary>
		public static readonly List<BaseReport> Reports = new List<BaseReport>();

		static ProcessManagerServer()
		{
			var document = new XmlDocument();
			using (Stream file = typeof(ProcessManagerServer).Assembly.GetManifestResourceStream("ProcessManager.xml"))
				document.Load(file);
			ServerTimeZone = TimeZoneInfo.FindSystemTimeZoneById(document.DocumentElement.GetAttribute("serverTimeZone"));
			foreach (XmlElement user in document.SelectNodes("/processManager/user"))
				Users.Add(user.GetAttribute("id"), new User
				{
					Email = user.GetAttribute("email"),
					Password = user.GetAttribute("password"),
					TimeZone = TimeZoneInfo.FindSystemTimeZoneById(user.GetAttribute("timeZone")),
				});
			foreach (XmlElement group in document.SelectNodes("/processManager/group"))
				Groups.Add(group.GetAttribute("id"), group.SelectNodes("member").Cast<XmlElement>().Select(m => m.GetAttribute("user")).ToArray());
			foreach (XmlElement mapping in document.SelectNodes("/processManager/mapping"))
				Mappings.Add(mapping.GetAttribute("id"), mapping.SelectNodes("row").Cast<XmlElement>().Select(r => new RuleActionMappingValues
				{
					Key1 = r.GetAttribute("key1"),
					Key2 = r.GetAttribute("key2"),
					Value = r.GetAttribute("value"),
				}).ToArray());
		}

		/// <summary>A copy made through XML, as a SOAP call passes an object.</summary>
		internal static T Copy<T>(T value)
		{
			if (value == null) return value;
			var serializer = new XmlSerializer(typeof(T));
			using (var buffer = new MemoryStream())
			{
				serializer.Serialize(buffer, value);
				buffer.Position = 0;
				return (T)serializer.Deserialize(buffer);
			}
		}

		internal static SoapException Fault(string message) { return new SoapException(message, SoapException.ServerFaultCode); }

		internal static User FindUser(string userId)
		{
			User user;
			if (userId == null || !Users.TryGetValue(userId, out user)) throw Fault("Unknown user: " + userId);
			return user;
		}

		internal static TaskRecord FindTask(string taskId)
		{
			TaskRecord record;
			if (taskId == null || !Tasks.TryGetValue(taskId, out record)) throw Fault("Unknown task: " + taskId);
			return record;
		}
	}
}

namespace LogicBase.Core.Ensemble.WorkflowTasks
{
	public enum TaskPriority { Normal, SHIGH }

	public enum PermissionType
	{
		USER = 0,
		User = 0,
		Member = 1,
		Person = 2,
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

	/// <summary>
	/// Like every proxy class in this file, it never calls SoapHttpClientProtocol.Invoke, so any
	/// Url, credentials or timeout a caller sets on it have no effect. A generated proxy would send
	/// each call to the web service at its Url.
	/// </summary>
	[WebServiceBinding(Name = "WorkflowTasksSoap", Namespace = "http://transparentlogic.com/ensemble")]
	public class WorkflowTasks : SoapHttpClientProtocol
	{
		public void AddTask(string sessionId, Task task, string responseUrl, string responseLinkText,
			object arg5, object arg6, object arg7, object arg8, object arg9)
		{
			lock (ProcessManagerServer.Lock)
				ProcessManagerServer.Tasks[task.TaskID] = new ProcessManagerServer.TaskRecord
				{
					Task = ProcessManagerServer.Copy(task),
				};
		}

		public void AddTaskAssigment(string sessionId, TaskAssignment assignment)
		{
			lock (ProcessManagerServer.Lock)
				ProcessManagerServer.FindTask(assignment.TaskID).Assignments.Add(ProcessManagerServer.Copy(assignment));
		}

		/// <summary>Completes the task as the user; a task sent without CanBeCompleted cannot be completed.</summary>
		public void CompleteTaskByUser(string sessionId, string taskId, string comments, string userName)
		{
			lock (ProcessManagerServer.Lock)
			{
				ProcessManagerServer.TaskRecord record = ProcessManagerServer.FindTask(taskId);
				if (!record.Task.CanBeCompleted) throw ProcessManagerServer.Fault("Task cannot be completed: " + taskId);
				record.Completed = true;
				record.CompletedBy = userName;
				record.Comments = comments;
			}
		}

		public void RemoveTask(string sessionId, string taskId, string reason)
		{
			lock (ProcessManagerServer.Lock)
			{
				ProcessManagerServer.TaskRecord record = ProcessManagerServer.FindTask(taskId);
				record.Removed = true;
			}
		}
	}
}

namespace LogicBase.Core.Ensemble.UserMan
{
	[WebServiceBinding(Name = "UsermanSoap", Namespace = "http://transparentlogic.com/ensemble")]
	public class Userman : SoapHttpClientProtocol
	{
		/// <summary>A new session id for the user with this email and password; a fault otherwise.</summary>
		public string LoginUser(string email, string password)
		{
			if (!ProcessManagerServer.Users.Values.Any(u => u.Email == email && u.Password == password))
				throw ProcessManagerServer.Fault("Login failed for " + email);
			return Guid.NewGuid().ToString();
		}

		public string[] GetUsersInGroup(string sessionId, string groupId)
		{
			string[] members;
			if (groupId == null || !ProcessManagerServer.Groups.TryGetValue(groupId, out members)) throw ProcessManagerServer.Fault("Unknown group: " + groupId);
			return (string[])members.Clone();
		}

		/// <summary>The user's local time as server time.</summary>
		public DateTime GetServerDateTime(string sessionId, string userId, DateTime userTime)
		{
			return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(userTime, DateTimeKind.Unspecified), ProcessManagerServer.FindUser(userId).TimeZone, ProcessManagerServer.ServerTimeZone);
		}

		/// <summary>The server time as the user's local time.</summary>
		public DateTime GetUserDateTime(string sessionId, string userId, DateTime serverTime)
		{
			return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(serverTime, DateTimeKind.Unspecified), ProcessManagerServer.ServerTimeZone, ProcessManagerServer.FindUser(userId).TimeZone);
		}
	}
}

namespace LogicBase.Core.Ensemble.Profile
{
	[WebServiceBinding(Name = "ProfileServiceSoap", Namespace = "http://transparentlogic.com/ensemble")]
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

	[XmlInclude(typeof(ReportProcessRelationship)), XmlInclude(typeof(ReportProcess))]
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
		/// <summary>The tracking id of the process's run.</summary>
		public string ExecutionContextID { get; set; }
	}

	[WebServiceBinding(Name = "ReportingStorageGatewayServiceSoap", Namespace = "http://transparentlogic.com/ensemble")]
	public class ReportingStorageGatewayService : SoapHttpClientProtocol
	{
		private const string Namespace = "http://transparentlogic.com/ensemble";

		/// <summary>
		/// Applies the "Action" attribute to the report object serialized in the PayLoad: Delete
		/// removes the stored one, every other action stores it in place of the one with the same
		/// key. A relationship sent without an id is matched by its parent and child.
		/// </summary>
		public void PerformContainerAction(string sessionId, Message message)
		{
			var action = (ContainerAction)Enum.Parse(typeof(ContainerAction), message.Attributes.First(a => a.Key == "Action").Value.ToString());
			lock (ProcessManagerServer.Lock)
				foreach (BaseReport report in Unbox((byte[])message.PayLoad))
				{
					ProcessManagerServer.Reports.RemoveAll(stored => Matches(stored, report));
					if (action != ContainerAction.Delete) ProcessManagerServer.Reports.Add(report);
				}
		}

		public ReportProcessRelationship[] GetProcessRelationships(string sessionId, string trackingId)
		{
			lock (ProcessManagerServer.Lock)
				return ProcessManagerServer.Reports.OfType<ReportProcessRelationship>()
					.Where(r => r.ParentProcessID == trackingId || r.ChildProcessID == trackingId)
					.Select(ProcessManagerServer.Copy).ToArray();
		}

		/// <summary>The process that reported itself with this tracking id, or null.</summary>
		public ReportProcess GetProcessByExecutionContextID(string sessionId, string trackingId)
		{
			lock (ProcessManagerServer.Lock)
				return ProcessManagerServer.Copy(ProcessManagerServer.Reports.OfType<ReportProcess>().FirstOrDefault(p => p.ExecutionContextID == trackingId));
		}

		private static IEnumerable<BaseReport> Unbox(byte[] payload)
		{
			foreach (var serializer in new[] { new XmlSerializer(typeof(BaseReport), Namespace) })
				using (XmlReader reader = XmlReader.Create(new MemoryStream(payload)))
					if (serializer.CanDeserialize(reader))
					{
						object value = serializer.Deserialize(reader);
						return new[] { (BaseReport)value };
					}
			throw ProcessManagerServer.Fault("Unknown report object");
		}

		private static bool Matches(BaseReport stored, BaseReport sent)
		{
			if (stored.GetType() != sent.GetType()) return false;
			var relationship = sent as ReportProcessRelationship;
			var storedRelationship = stored as ReportProcessRelationship;
			if (relationship != null)
				return relationship.ReportProcessRelationshipID != null
					? relationship.ReportProcessRelationshipID == storedRelationship.ReportProcessRelationshipID
					: relationship.ParentProcessID == storedRelationship.ParentProcessID && relationship.ChildProcessID == storedRelationship.ChildProcessID;
			var process = sent as ReportProcess;
			return process.ExecutionContextID == ((ReportProcess)stored).ExecutionContextID;
		}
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

	[WebServiceBinding(Name = "RulesDataServiceSoap", Namespace = "http://transparentlogic.com/ensemble")]
	public class RulesDataService : SoapHttpClientProtocol
	{
		public RuleActionMappingValues[] GetRuleActionMappingValues(string sessionId, string mappingId)
		{
			RuleActionMappingValues[] rows;
			if (mappingId == null || !LogicBase.Core.Ensemble.ProcessManagerServer.Mappings.TryGetValue(mappingId, out rows))
				throw LogicBase.Core.Ensemble.ProcessManagerServer.Fault("Unknown mapping: " + mappingId);
			return rows.Select(LogicBase.Core.Ensemble.ProcessManagerServer.Copy).ToArray();
		}
	}
}

namespace LogicBase.Core.ExecutionEngine
{
	public class TLExecutionContext
	{
		public string ID { get; }
	}

	public abstract class AbstractExecutionEngine
	{
		/// <summary>
		/// This stub throws NotImplementedException, whereas the engine returns the context of the
		/// workflow running on the current thread, so any code that calls it fails outside the
		/// server.
		/// </summary>
		public static TLExecutionContext GetTopLevelContextFromThread() { throw new NotImplementedException(); }
	}
}
