// Stand-in for the LogicBase workflow platform's relational mapper
// (LogicBase.Core.Messaging.Implementations): mapped objects, and messages put there, stored per exchange name in memory
// for the life of the host process, handed out as copies as a database would.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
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
		private const string IdColumn = "PrimaryKeyID";
		private static readonly Dictionary<Type, Mapping> mappings = new Dictionary<Type, Mapping>();
		private readonly Dictionary<string, List<Dictionary<string, object>>> tables = new Dictionary<string, List<Dictionary<string, object>>>(StringComparer.OrdinalIgnoreCase);
		private readonly List<Message> messages = new List<Message>();

		public void CheckType<T>(bool addMissingFields)
		{
			// The addMissingFields argument is ignored. The method only creates the empty
			// in-memory table if it is missing, while the platform's mapper checks the type
			// against its database table.
			lock (tables) Rows(MappingOf(typeof(T)).Table);
		}

		/// <summary>Inserts or updates the object's row (a new id when it has none), and the rows of its child arrays.</summary>
		public void SaveObject(object obj)
		{
			lock (tables) Write((AbstractRelationalMappingObject)obj, null, null);
		}

		public void DeleteObject(object obj) { DeleteObject(obj.GetType(), ((AbstractRelationalMappingObject)obj).PrimaryKeyID); }

		public void DeleteObject(Type type, string id)
		{
			lock (tables) Rows(MappingOf(type).Table).RemoveAll(row => Equals(row[IdColumn], id));
		}

		public object GetObject(Type type, string id)
		{
			lock (tables)
			{
				var row = Rows(MappingOf(type).Table).Find(r => Equals(r[IdColumn], id));
				return row == null ? null : Load(type, row);
			}
		}

		public Array GetAllObjects(Type type) { return GetObjectsWhere(type, new WhereCondition[0], -1); }

		public Array GetObjectsWhere(Type type, params WhereCondition[] conditions) { return GetObjectsWhere(type, conditions, -1); }

		/// <summary>The objects whose rows meet every condition, at most limit of them (all when limit is negative).</summary>
		public Array GetObjectsWhere(Type type, WhereCondition[] conditions, int limit)
		{
			lock (tables)
			{
				var found = Rows(MappingOf(type).Table).Where(row => conditions.All(c => Matches(c, name => Column(row, name))));
				if (limit >= 0) found = found.Take(limit);
				var objects = found.ToList().Select(row => Load(type, row)).ToArray();
				var result = Array.CreateInstance(type, objects.Length);
				Array.Copy(objects, result, objects.Length);
				return result;
			}
		}

		public DataSet RunQuery(SimpleSelectStatement statement)
		{
			lock (tables)
			{
				var rows = Rows(statement.Table)
					.Select(row => statement.Columns.Select(c => Column(row, c)).ToArray());
				return ToDataSet(statement.Columns, rows, statement.Distinct);
			}
		}

		/// <summary>Inner and left outer joins over the stored tables; columns are named alias.column in conditions.</summary>
		public DataSet RunQuery(JoinSelectStatement statement)
		{
			lock (tables)
			{
				var joined = Rows(TableName(statement.MainTable.Table)).Select(row => Qualify(statement.MainTable.Alias, row, null)).ToList();
				foreach (var join in statement.JoinList)
				{
					joined = joined.SelectMany(left =>
					{
						var matched = Rows(TableName(join.Table.Table)).Select(row => Qualify(join.Table.Alias, row, left))
							.Where(row => Matches(join.On, name => Column(row, name))).ToList();
						// A left outer join keeps a row that nothing matches, with the joined table's columns null.
						return matched.Count == 0 && join.JoinType == JoinSelectStatement.JoinType.LeftOuter ? new List<Dictionary<string, object>> { left } : matched;
					}).ToList();
				}
				var tableDefinitions = new[] { statement.MainTable }.Concat(statement.JoinList.Select(j => j.Table)).ToList();
				var fields = tableDefinitions.SelectMany(t => t.Fields.Select(f => new { Name = t.Alias + "." + f.Column, f.Alias })).ToList();
				var rows = joined.Where(row => Matches(statement.WhereConditions, name => Column(row, name)))
					.Select(row => fields.Select(f => Column(row, f.Name)).ToArray());
				return ToDataSet(fields.Select(f => f.Alias).ToList(), rows, false);
			}
		}

		/// <summary>Puts a message in the exchange, as another product would; a copy is kept.</summary>
		public void Put(Message message)
		{
			lock (messages) messages.Add((Message)Copy(message));
		}

		public Message Get(string messageId)
		{
			lock (messages) return (Message)Copy(messages.Find(m => m.MessageID == messageId));
		}

		/// <summary>The messages whose payload is of that type and whose attributes match every query.</summary>
		public Message[] Get(Type payloadType, ExchangeAttributeQuery[] queries, MessageQueryType queryType)
		{
			lock (messages)
			{
				return messages.Where(m => payloadType.IsInstanceOfType(m.PayLoad) && queries.All(q => Compare(
						m.Attributes.Where(a => string.Equals(a.Name, q.Attribute.Name, StringComparison.OrdinalIgnoreCase)).Select(a => a.Value).FirstOrDefault(),
						q.Attribute.Value, q.QueryType)))
					.Select(m => (Message)Copy(m)).ToArray();
			}
		}

		private List<Dictionary<string, object>> Rows(string table)
		{
			List<Dictionary<string, object>> rows;
			if (!tables.TryGetValue(table, out rows)) tables[table] = rows = new List<Dictionary<string, object>>();
			return rows;
		}

		private void Write(AbstractRelationalMappingObject obj, string keyColumn, string parentId)
		{
			var mapping = MappingOf(obj.GetType());
			if (string.IsNullOrEmpty(obj.PrimaryKeyID)) obj.PrimaryKeyID = Guid.NewGuid().ToString();
			var rows = Rows(mapping.Table);
			var row = rows.Find(r => Equals(r[IdColumn], obj.PrimaryKeyID));
			if (row == null)
			{
				row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { IdColumn, obj.PrimaryKeyID } };
				rows.Add(row);
			}
			foreach (var field in mapping.Fields) row[field.Key] = Copy(field.Value.GetValue(obj, null));
			foreach (var owned in mapping.Owned)
			{
				var referenced = owned.Property.GetValue(obj, null) as AbstractRelationalMappingObject;
				row[owned.KeyColumn] = ReferenceEquals(referenced, null) ? null : referenced.PrimaryKeyID;
			}
			if (keyColumn != null) row[keyColumn] = parentId;
			foreach (var children in mapping.Children)
			{
				var array = children.Property.GetValue(obj, null) as Array;
				if (array == null) continue;
				foreach (AbstractRelationalMappingObject child in array)
					if (!ReferenceEquals(child, null)) Write(child, children.KeyColumn, obj.PrimaryKeyID);
			}
		}

		/// <summary>A new object built from the row, with its owned references and child arrays loaded.</summary>
		private object Load(Type type, Dictionary<string, object> row)
		{
			var mapping = MappingOf(type);
			var obj = (AbstractRelationalMappingObject)Activator.CreateInstance(type, true);
			obj.PrimaryKeyID = (string)row[IdColumn];
			foreach (var owned in mapping.Owned)
			{
				var key = Column(row, owned.KeyColumn) as string;
				owned.Property.SetValue(obj, key == null ? null : GetObject(owned.Property.PropertyType, key), null);
			}
			foreach (var field in mapping.Fields)
			{
				var value = Column(row, field.Key);
				if (value != null || !field.Value.PropertyType.IsValueType) field.Value.SetValue(obj, Copy(value), null);
			}
			foreach (var children in mapping.Children)
			{
				var elementType = children.Property.PropertyType.GetElementType();
				children.Property.SetValue(obj, GetObjectsWhere(elementType, new FieldWhereCondition(children.KeyColumn, MessageQueryAttributeQueryType.EQUALS, obj.PrimaryKeyID)), null);
			}
			return obj;
		}

		private static object Column(Dictionary<string, object> row, string name)
		{
			object value;
			if (row.TryGetValue(name, out value)) return value;
			return null;
		}

		private static string TableName(string table) { return table.Trim('[', ']'); }

		private static Dictionary<string, object> Qualify(string alias, Dictionary<string, object> row, Dictionary<string, object> left)
		{
			var joined = left == null ? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) : new Dictionary<string, object>(left, StringComparer.OrdinalIgnoreCase);
			foreach (var pair in row) joined[alias + "." + pair.Key] = pair.Value;
			return joined;
		}

		private static DataSet ToDataSet(List<string> columns, IEnumerable<object[]> rows, bool distinct)
		{
			var table = new DataTable();
			foreach (var column in columns) table.Columns.Add(column, typeof(object));
			var added = new List<object[]>();
			foreach (var row in rows)
			{
				if (distinct && added.Any(a => a.Select((v, i) => NullSafeSame(v, row[i])).All(e => e))) continue;
				added.Add(row);
				table.Rows.Add(row.Select(v => v ?? DBNull.Value).ToArray());
			}
			var set = new DataSet();
			set.Tables.Add(table);
			return set;
		}

		private static bool Matches(WhereCondition condition, Func<string, object> column)
		{
			var field = condition as FieldWhereCondition;
			if (field != null) return Compare(column(field.Field), field.Value, field.QueryType);
			var fieldToField = condition as FieldToFieldWhereCondition;
			if (fieldToField != null) return Compare(column(fieldToField.Field), column(fieldToField.OtherField), fieldToField.QueryType);
			var and = condition as AndWhereSet;
			if (and != null) return and.WhereConditions.All(c => Matches(c, column));
			var or = (OrWhereSet)condition;
			return or.WhereConditions.Count == 0 || or.WhereConditions.Any(c => Matches(c, column));
		}

		/// <summary>
		/// Equals and NotEqual: SQL's rule, a null on either side never matches.
		/// NOT_EQUALS_NULL_SAFE: not the same, a null being the same as a null only. CONTAINS/Like: case-insensitive substring.
		/// </summary>
		private static bool Compare(object columnValue, object value, MessageQueryAttributeQueryType queryType)
		{
			switch (queryType)
			{
				case MessageQueryAttributeQueryType.NotEqual:
					return columnValue != null && value != null && !Same(columnValue, value);
				case MessageQueryAttributeQueryType.NOT_EQUALS_NULL_SAFE:
					return !NullSafeSame(columnValue, value);
				case MessageQueryAttributeQueryType.CONTAINS:
					return columnValue != null && value != null && Text(columnValue).IndexOf(Text(value), StringComparison.OrdinalIgnoreCase) >= 0;
				default:
					return columnValue != null && value != null && Same(columnValue, value);
			}
		}

		private static bool NullSafeSame(object a, object b)
		{
			return a == null || b == null ? a == null && b == null : Same(a, b);
		}

		/// <summary>Equal values, or the same text ignoring case as the database's default collation compares them.</summary>
		private static bool Same(object a, object b)
		{
			return a.Equals(b) || string.Equals(Text(a), Text(b), StringComparison.OrdinalIgnoreCase);
		}

		private static string Text(object value)
		{
			var formattable = value as IFormattable;
			return formattable != null && !(value is Enum) ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
		}

		/// <summary>A deep copy, so no caller shares an instance with the store; immutable values are kept as they are.</summary>
		private static object Copy(object value)
		{
			if (value == null || value is string || value is Enum || value.GetType().IsPrimitive || value is DateTime || value is decimal) return value;
			try
			{
				var formatter = new BinaryFormatter();
				using (var stream = new MemoryStream())
				{
					formatter.Serialize(stream, value);
					stream.Position = 0;
					return formatter.Deserialize(stream);
				}
			}
			catch (SerializationException)
			{
				var serializer = new XmlSerializer(value.GetType());
				using (var stream = new MemoryStream())
				{
					serializer.Serialize(stream, value);
					stream.Position = 0;
					return serializer.Deserialize(stream);
				}
			}
		}

		private static Mapping MappingOf(Type type)
		{
			lock (mappings)
			{
				Mapping mapping;
				if (!mappings.TryGetValue(type, out mapping)) mappings[type] = mapping = new Mapping(type);
				return mapping;
			}
		}

		/// <summary>A type's table, its columns by name, and the key columns of its relationships.</summary>
		private class Mapping
		{
			public Mapping(Type type)
			{
				var table = (RelationalMappingTableAttribute)Attribute.GetCustomAttribute(type, typeof(RelationalMappingTableAttribute));
				Table = table.Table;
				foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					var field = (RelationalMappingFieldAttribute)Attribute.GetCustomAttribute(property, typeof(RelationalMappingFieldAttribute));
					if (field != null) Fields.Add(new KeyValuePair<string, PropertyInfo>(field.Column ?? property.Name, property));
					var owned = (RelationalMappingOwnedKeyRelationshipAttribute)Attribute.GetCustomAttribute(property, typeof(RelationalMappingOwnedKeyRelationshipAttribute));
					if (owned != null) Owned.Add(new Relationship { KeyColumn = owned.KeyColumn, Property = property });
					var children = (RelationalMappingNonOwnedKeyRelationshipAttribute)Attribute.GetCustomAttribute(property, typeof(RelationalMappingNonOwnedKeyRelationshipAttribute));
					if (children != null) Children.Add(new Relationship { KeyColumn = children.KeyColumn, Property = property });
				}
			}

			public readonly string Table;
			public readonly List<KeyValuePair<string, PropertyInfo>> Fields = new List<KeyValuePair<string, PropertyInfo>>();
			public readonly List<Relationship> Owned = new List<Relationship>();
			public readonly List<Relationship> Children = new List<Relationship>();
		}

		private class Relationship
		{
			public string KeyColumn;
			public PropertyInfo Property;
		}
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
		/// <summary>
		/// The where argument is not kept, so RunQuery over this statement returns every row of the
		/// table, unlike a database select, which filters by its WHERE condition.
		/// </summary>
		public SimpleSelectStatement(string table, WhereCondition where, List<string> columns)
		{
			Table = table;
			Columns = columns;
		}

		public string Table { get; private set; }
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

		/// <summary>The statement as SQL text, for messages.</summary>
		public string GetSql()
		{
			string sql = "SELECT " + string.Join(", ", MainTable.Fields.Select(f => MainTable.Alias + "." + f.Column + " AS " + f.Alias))
				+ " FROM " + MainTable.Table + " " + MainTable.Alias;
			foreach (var join in JoinList)
				sql += (join.JoinType == JoinType.LeftOuter ? " LEFT OUTER JOIN " : " INNER JOIN ") + join.Table.Table + " " + join.Table.Alias + " ON " + Sql(join.On);
			return WhereConditions.WhereConditions.Count == 0 ? sql : sql + " WHERE " + Sql(WhereConditions);
		}

		private static string Sql(WhereCondition condition)
		{
			var field = condition as FieldWhereCondition;
			if (field != null)
				return field.Field + Operator(field.QueryType) + (field.Value == null ? "NULL" : "'" + Convert.ToString(field.Value, CultureInfo.InvariantCulture).Replace("'", "''") + "'");
			var fields = condition as FieldToFieldWhereCondition;
			if (fields != null) return fields.Field + Operator(fields.QueryType) + fields.OtherField;
			var and = condition as AndWhereSet;
			var parts = and != null ? and.WhereConditions : ((OrWhereSet)condition).WhereConditions;
			return "(" + string.Join(and != null ? " AND " : " OR ", parts.Select(Sql)) + ")";
		}

		private static string Operator(MessageQueryAttributeQueryType type)
		{
			return type == MessageQueryAttributeQueryType.EQUALS ? " = " : " LIKE ";
		}

		public enum JoinType { Inner, LeftOuter }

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
				JoinType = joinType;
				Table = table;
				On = on;
			}

			public JoinType JoinType { get; private set; }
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
		public RelationalMappingFieldAttribute(string column, string sqlType) : this(column) { }
		/// <summary>A field stored through a converter, under the property's name.</summary>
		public RelationalMappingFieldAttribute(Type converterType) { }

		public string Column { get; private set; }
	}

	/// <summary>Stores a field's value as its XML.</summary>
	public class RelationalMappingXmlSerializedFieldConverter { }

	[AttributeUsage(AttributeTargets.Property)]
	public class RelationalMappingFieldIndexAttribute : Attribute
	{
		/// <summary>
		/// The name and unique arguments are ignored, so SaveObject stores rows that repeat the
		/// field's value, which a unique database index would reject.
		/// </summary>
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
		}

		public string KeyColumn { get; private set; }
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
		}

		public string KeyColumn { get; private set; }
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
