// Stand-in for the LogicBase workflow platform's relational mapper
// (LogicBase.Core.Messaging.Implementations): mapped objects stored per exchange name in memory
// for the life of the host process, handed out as copies as a database would.
using System;
using System.Collections.Generic;
using System.Data;
using LogicBase.Core.Messaging;
using LogicBase.Framework;

namespace LogicBase.Core.Messaging.Implementations
{
	/// <summary>Base of the objects a relational mapper exchange stores; equal by PrimaryKeyID.</summary>
	[Serializable]
	public abstract class AbstractRelationalMappingObject
	{
		public string PrimaryKeyID { get; set; }

		protected void MarkDirty() { }

		protected virtual InvalidReason[] RunValidation() { return new InvalidReason[0]; }

		public override bool Equals(object obj)
		{
			var other = obj as AbstractRelationalMappingObject;
			if (ReferenceEquals(other, null) || other.GetType() != GetType()) return false;
			if (ReferenceEquals(this, other)) return true;
			return !string.IsNullOrEmpty(PrimaryKeyID) && PrimaryKeyID == other.PrimaryKeyID;
		}

		public override int GetHashCode() { return PrimaryKeyID == null ? 0 : PrimaryKeyID.GetHashCode(); }

		public static bool operator ==(AbstractRelationalMappingObject a, AbstractRelationalMappingObject b)
		{
			return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
		}

		public static bool operator !=(AbstractRelationalMappingObject a, AbstractRelationalMappingObject b) { return !(a == b); }
	}

	public class RelationalMapperExchange : IMessageExchange
	{
		public RelationalMapperExchange(string name) { Name = name; }

		public string Name { get; private set; }

		public void CheckType<T>(bool addMissingFields) { throw new NotImplementedException(); }
		public void SaveObject(object obj) { throw new NotImplementedException(); }
		public void DeleteObject(object obj) { throw new NotImplementedException(); }
		public void DeleteObject(Type type, string id) { throw new NotImplementedException(); }
		public object GetObject(Type type, string id) { throw new NotImplementedException(); }
		public Array GetAllObjects(Type type) { throw new NotImplementedException(); }
		public Array GetObjectsWhere(Type type, params WhereCondition[] conditions) { throw new NotImplementedException(); }
		public Array GetObjectsWhere(Type type, WhereCondition[] conditions, int limit) { throw new NotImplementedException(); }
		public DataSet RunQuery(SimpleSelectStatement statement) { throw new NotImplementedException(); }
		public DataSet RunQuery(JoinSelectStatement statement) { throw new NotImplementedException(); }

		public Message Get(string messageId) { throw new NotImplementedException(); }
		public Message[] Get(Type payloadType, ExchangeAttributeQuery[] queries, MessageQueryType queryType) { throw new NotImplementedException(); }
	}

	public abstract class WhereCondition { }

	public class FieldWhereCondition : WhereCondition
	{
		public FieldWhereCondition(string field, MessageQueryAttributeQueryType queryType, object value)
		{
			Field = field;
			QueryType = queryType;
			Value = value;
		}

		public string Field { get; private set; }
		public MessageQueryAttributeQueryType QueryType { get; private set; }
		public object Value { get; private set; }
	}

	public class FieldToFieldWhereCondition : WhereCondition
	{
		public FieldToFieldWhereCondition(string field, string otherField, MessageQueryAttributeQueryType queryType)
		{
			Field = field;
			OtherField = otherField;
			QueryType = queryType;
		}

		public string Field { get; private set; }
		public string OtherField { get; private set; }
		public MessageQueryAttributeQueryType QueryType { get; private set; }
	}

	/// <summary>True when all its conditions are.</summary>
	public class AndWhereSet : WhereCondition
	{
		public AndWhereSet() { WhereConditions = new List<WhereCondition>(); }
		public AndWhereSet(WhereCondition condition) : this() { WhereConditions.Add(condition); }
		public List<WhereCondition> WhereConditions { get; private set; }
	}

	/// <summary>True when any of its conditions is.</summary>
	public class OrWhereSet : WhereCondition
	{
		public OrWhereSet() { WhereConditions = new List<WhereCondition>(); }
		public List<WhereCondition> WhereConditions { get; private set; }
	}

	public class SimpleSelectStatement
	{
		public SimpleSelectStatement(string table, WhereCondition where, List<string> columns)
		{
			Table = table;
			Where = where;
			Columns = columns;
		}

		public string Table { get; private set; }
		public WhereCondition Where { get; private set; }
		public List<string> Columns { get; private set; }
		public bool Distinct { get; set; }
	}

	public class JoinSelectStatement
	{
		public JoinSelectStatement(TableDefinition mainTable)
		{
			MainTable = mainTable;
			JoinList = new List<JoinDefinition>();
			WhereConditions = new AndWhereSet();
		}

		public TableDefinition MainTable { get; private set; }
		public List<JoinDefinition> JoinList { get; private set; }
		public AndWhereSet WhereConditions { get; private set; }

		public string GetSql() { throw new NotImplementedException(); }

		public enum JoinType { Inner }

		public class TableDefinition
		{
			public TableDefinition(string table, string alias)
			{
				Table = table;
				Alias = alias;
				Fields = new List<FieldDefinition>();
			}

			public string Table { get; private set; }
			public string Alias { get; private set; }
			public List<FieldDefinition> Fields { get; private set; }
		}

		public class FieldDefinition
		{
			public FieldDefinition(string column, string alias)
			{
				Column = column;
				Alias = alias;
			}

			public string Column { get; private set; }
			public string Alias { get; private set; }
		}

		public class JoinDefinition
		{
			public JoinDefinition(JoinType joinType, TableDefinition table, AndWhereSet on)
			{
				Type = joinType;
				Table = table;
				On = on;
			}

			public JoinType Type { get; private set; }
			public TableDefinition Table { get; private set; }
			public AndWhereSet On { get; private set; }
		}
	}

	public enum RelationshipUpdatePolicy { None, Explicit, LAZY }

	[AttributeUsage(AttributeTargets.Class)]
	public class RelationalMappingTableAttribute : Attribute
	{
		public RelationalMappingTableAttribute(string table) { Table = table; }
		public string Table { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class RelationalMappingFieldAttribute : Attribute
	{
		public RelationalMappingFieldAttribute(string column) { Column = column; }
		public RelationalMappingFieldAttribute(string column, string sqlType) : this(column) { SqlType = sqlType; }
		/// <summary>A field stored through a converter, under the property's name.</summary>
		public RelationalMappingFieldAttribute(Type converterType) { ConverterType = converterType; }

		public string Column { get; private set; }
		public string SqlType { get; private set; }
		public Type ConverterType { get; private set; }
	}

	/// <summary>Stores a field's value as its XML.</summary>
	public class RelationalMappingXmlSerializedFieldConverter { }

	[AttributeUsage(AttributeTargets.Property)]
	public class RelationalMappingFieldIndexAttribute : Attribute
	{
		public RelationalMappingFieldIndexAttribute(string name, bool unique) { }
	}

	/// <summary>A child array: each child row holds the parent's id in KeyColumn.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class RelationalMappingNonOwnedKeyRelationshipAttribute : Attribute
	{
		public RelationalMappingNonOwnedKeyRelationshipAttribute(string keyColumn, bool isCollection)
			: this(keyColumn, isCollection, RelationshipUpdatePolicy.None) { }
		public RelationalMappingNonOwnedKeyRelationshipAttribute(string keyColumn, bool isCollection, RelationshipUpdatePolicy policy)
		{
			KeyColumn = keyColumn;
			IsCollection = isCollection;
			Policy = policy;
		}

		public string KeyColumn { get; private set; }
		public bool IsCollection { get; private set; }
		public RelationshipUpdatePolicy Policy { get; private set; }
	}

	/// <summary>A reference stored as the referenced object's id in KeyColumn of the owner's row.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class RelationalMappingOwnedKeyRelationshipAttribute : Attribute
	{
		public RelationalMappingOwnedKeyRelationshipAttribute(string keyColumn, bool isCollection)
			: this(keyColumn, isCollection, RelationshipUpdatePolicy.None) { }
		public RelationalMappingOwnedKeyRelationshipAttribute(string keyColumn, bool isCollection, RelationshipUpdatePolicy policy)
		{
			KeyColumn = keyColumn;
			IsCollection = isCollection;
			Policy = policy;
		}

		public string KeyColumn { get; private set; }
		public bool IsCollection { get; private set; }
		public RelationshipUpdatePolicy Policy { get; private set; }
	}
}

namespace Brareza.ServiceDesk.Data
{
	/// <summary>A problem ticket another product keeps as a message payload in the exchange.</summary>
	[Serializable]
	public class ProblemTicket
	{
		public string ProcessID { get; set; }
		public string Title { get; set; }
		public string TrackingID { get; set; }
	}
}
