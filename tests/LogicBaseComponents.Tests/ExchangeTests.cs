/*
 * The Orm helpers give the tests the shared local.orm exchange and build step inputs, and the
 * tests check how that relational exchange behaves. A save writes back a ticket's child arrays,
 * while an owned reference is stored only as its key. The tests also cover null handling in
 * not-equal conditions, case-insensitive substring matching, result limits, and steps that name an
 * exchange the host does not list.
 */
using System;
using System.Linq;
using Alvovio.ServiceDesk.Cm.Core;
using Alvovio.ServiceDesk.Cm.Core.Components;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using Alvovio.ServiceDesk.Im.Core;
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Messaging;
using LogicBase.Core.Messaging.Implementations;
using Xunit;

namespace LogicBaseComponents.Tests
{
	/// <summary>The local.orm exchange the tests share with the steps, and inputs for the steps.</summary>
	internal static class Orm
	{
		/// <summary>
		/// The exchange is looked up by name on each access. The cast throws if "local.orm" is
		/// registered with some other exchange type.
		/// </summary>
		public static RelationalMapperExchange Exchange { get { return (RelationalMapperExchange)MessageExchangeFactory.GetExchange("local.orm"); } }
		/// <summary>
		/// Var takes its value at run time from the workflow variable named here, typed as T. Text
		/// instead carries a literal string.
		/// </summary>
		public static VariableOrValueDataType Var<T>(string name) { return new VariableOrValueDataType(typeof(T)) { VariableName = name }; }
		public static VariableOrValueDataType Text(string value) { return new VariableOrValueDataType(typeof(string)) { Value = value }; }
		/// <summary>
		/// With the "N" format the GUID is 32 hex digits without hyphens, so Unique("s") gives "s-"
		/// followed by those 32 characters.
		/// </summary>
		public static string Unique(string prefix) { return prefix + "-" + Guid.NewGuid().ToString("N"); }

		public static WorkflowData Data(string name, object value)
		{
			var data = new WorkflowData();
			data[name] = value;
			return data;
		}

		/// <summary>
		/// The cast needs the exchange to return an array whose runtime element type is T.
		/// </summary>
		public static T[] Where<T>(params WhereCondition[] conditions) { return (T[])Exchange.GetObjectsWhere(typeof(T), conditions); }
	}

	public class ExchangeTests
	{
		[Fact]
		public void ATicketSaveWritesBackTheChildrenItCarriesAndALoadReadsThemByKey()
		{
			var ticket = new ChangeTicket
			{
				SessionId = Orm.Unique("s"),
				Votes = new[] { new CabVote { TaskId = "v1" }, new CabVote { TaskId = "v2" } },
				RelatedProcesses = new[] { new CmRelatedProcess { TicketNumber = "INC-1" }, new CmRelatedProcess { TicketNumber = "INC-2" } },
			};
			Host.Run(new SaveChangeTicketComponent { ChangeRequest = Orm.Var<ChangeTicket>("t") }, Orm.Data("t", ticket));

			var loaded = (ChangeTicket)Orm.Exchange.GetObject(typeof(ChangeTicket), ticket.PrimaryKeyID);
			Assert.Equal(new[] { "v1", "v2" }, loaded.Votes.Select(v => v.TaskId));
			// The load builds new child objects rather than handing back the ones that were saved.
			Assert.NotSame(ticket.Votes[0], loaded.Votes[0]);

			// Dropping INC-1 and saving again deletes its row. The query by CmChangeTicketId then
			// finds one row, while the two votes, left unchanged, stay.
			loaded.RelatedProcesses = loaded.RelatedProcesses.Where(p => p.TicketNumber == "INC-2").ToArray();
			Host.Run(new SaveChangeTicketComponent { ChangeRequest = Orm.Var<ChangeTicket>("t") }, Orm.Data("t", loaded));

			var reloaded = (ChangeTicket)Orm.Exchange.GetObject(typeof(ChangeTicket), ticket.PrimaryKeyID);
			Assert.Equal(new[] { "INC-2" }, reloaded.RelatedProcesses.Select(p => p.TicketNumber));
			Assert.Equal(2, reloaded.Votes.Length);
			Assert.Single(Orm.Where<CmRelatedProcess>(new FieldWhereCondition("CmChangeTicketId", MessageQueryAttributeQueryType.EQUALS, ticket.PrimaryKeyID)));
		}

		[Fact]
		public void AnOwnedReferenceIsStoredAsItsKeyAndLoadedFromItsOwnRow()
		{
			var queue = new ServiceQueue { QueueName = Orm.Unique("queue") };
			Orm.Exchange.SaveObject(queue);
			var ticket = new IncidentTicket { SessionId = Orm.Unique("s"), CurrentlyAssignedQueue = queue };
			// The queue is renamed after its own save but before the ticket's save, so the stored
			// name shows the ticket save wrote only the queue's key and did not rewrite the queue.
			queue.QueueName = "renamed, never saved";
			Orm.Exchange.SaveObject(ticket);

			var byKey = new IncidentManagementDataService("local.orm").ListIncidentsInServiceQueue(queue.PrimaryKeyID).Single();
			Assert.Equal(ticket.PrimaryKeyID, byKey.PrimaryKeyID);
			Assert.Equal(queue.PrimaryKeyID, byKey.CurrentlyAssignedQueue.PrimaryKeyID);
			Assert.NotEqual("renamed, never saved", byKey.CurrentlyAssignedQueue.QueueName);

			var unsavedCab = new ChangeApprovalBoard { CabName = Orm.Unique("cab") };
			var change = new ChangeTicket { AssignedCab = unsavedCab };
			Orm.Exchange.SaveObject(change);
			Assert.Empty(Orm.Where<ChangeApprovalBoard>(new FieldWhereCondition("CabName", MessageQueryAttributeQueryType.EQUALS, unsavedCab.CabName)));
			// A referenced board that was never saved is not written by the ticket save, and it
			// loads back as null.
			Assert.Null(((ChangeTicket)Orm.Exchange.GetObject(typeof(ChangeTicket), change.PrimaryKeyID)).AssignedCab);
		}

		[Fact]
		public void NotEqualLeavesOutANullColumnWhereTheNullSafeFormKeepsItAndEqualsNullMatchesNothing()
		{
			var session = Orm.Unique("s");
			Orm.Exchange.SaveObject(new IncidentTicket { SessionId = session, TicketStatus = null });
			var ofSession = new FieldWhereCondition("SessionId", MessageQueryAttributeQueryType.Equals, session);

			// TicketStatus is null. A plain not-equal drops the row, the null-safe form keeps it,
			// and comparing the null-safe form or equality with null matches nothing.
			Assert.Empty(Orm.Where<IncidentTicket>(ofSession, new FieldWhereCondition("TicketStatus", MessageQueryAttributeQueryType.NotEqual, "Closed")));
			Assert.Single(Orm.Where<IncidentTicket>(ofSession, new FieldWhereCondition("TicketStatus", MessageQueryAttributeQueryType.NOT_EQUALS_NULL_SAFE, "Closed")));
			Assert.Empty(Orm.Where<IncidentTicket>(ofSession, new FieldWhereCondition("TicketStatus", MessageQueryAttributeQueryType.EQUALS, null)));
			Assert.Empty(Orm.Where<IncidentTicket>(ofSession, new FieldWhereCondition("TicketStatus", MessageQueryAttributeQueryType.NOT_EQUALS_NULL_SAFE, null)));
		}

		[Fact]
		public void LikeAndContainsMatchASubstringIgnoringCase()
		{
			var token = Orm.Unique("Token");
			Orm.Exchange.SaveObject(new IncidentTicket { IncidentName = "printer " + token + " jams" });

			// The stored name has a lower-case hex suffix, so the upper-cased token only matches
			// when case is ignored. Substring(3) drops "Tok" to test a match inside the word, and
			// the trailing "x" makes sure partial overlap is not enough.
			Assert.Single(Orm.Where<IncidentTicket>(new FieldWhereCondition("IncidentName", MessageQueryAttributeQueryType.Like, token.ToUpperInvariant())));
			Assert.Single(Orm.Where<IncidentTicket>(new FieldWhereCondition("IncidentName", MessageQueryAttributeQueryType.CONTAINS, token.Substring(3))));
			Assert.Empty(Orm.Where<IncidentTicket>(new FieldWhereCondition("IncidentName", MessageQueryAttributeQueryType.Like, token + "x")));
		}

		[Fact]
		public void ALimitCapsTheObjectsReturned()
		{
			var grouping = Orm.Unique("g");
			for (int i = 0; i < 3; i++) Orm.Exchange.SaveObject(new IncidentTicket { IncidentGrouping = grouping });
			var conditions = new WhereCondition[] { new FieldWhereCondition("IncidentGrouping", MessageQueryAttributeQueryType.EQUALS, grouping) };

			// The unique grouping makes exactly three rows match, so a limit of 2 returns two of
			// them.
			Assert.Equal(2, Orm.Exchange.GetObjectsWhere(typeof(IncidentTicket), conditions, 2).Length);
			Assert.Equal(3, Orm.Exchange.GetObjectsWhere(typeof(IncidentTicket), conditions).Length);
		}

		[Fact]
		public void AStepOnAnExchangeNameTheHostDoesNotListThrowsArgumentException()
		{
			var step = new GetCabVoteByTaskIdComponent { ExchangeName = "no.such.orm", TaskId = Orm.Text("t") };
			Assert.Throws<ArgumentException>(() => Host.Run(step));
			// The failed run does not register the unknown name; the factory still returns null
			// for it.
			Assert.Null(MessageExchangeFactory.GetExchange("no.such.orm"));
		}
	}
}
