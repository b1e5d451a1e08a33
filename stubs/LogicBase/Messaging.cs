// Stand-in for the LogicBase workflow platform's message exchanges (LogicBase.Core.Messaging,
// Alvovio.SymQ): the exchanges named in the host's <connectionStrings> and the SymQ
// configuration exchange, kept in memory for the life of the host process.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using LogicBase.Core.Messaging.Implementations;

namespace Alvovio.SymQ
{
	public static class SymQConstants
	{
		/// <summary>Name of the exchange that holds the SymQ configuration.</summary>
		public const string Q_CONFIG = "symq_config";
	}
}

namespace LogicBase.Core.Messaging
{
	using Alvovio.SymQ;

	public static class MessageExchangeFactory
	{
		private static readonly Dictionary<string, IMessageExchange> exchanges = new Dictionary<string, IMessageExchange>();

		/// <summary>
		/// The exchange of that name: the SymQ configuration, or a relational mapper exchange for
		/// each connection string the host's config file lists; null for any other name.
		/// </summary>
		public static IMessageExchange GetExchange(string name)
		{
			lock (exchanges)
			{
				IMessageExchange exchange;
				if (exchanges.TryGetValue(name, out exchange)) return exchange;
				if (name == SymQConstants.Q_CONFIG)
					exchange = new ConfigurationExchange();
				else if (ConfigurationManager.ConnectionStrings[name] != null)
					exchange = new RelationalMapperExchange();
				if (exchange != null) exchanges[name] = exchange;
				return exchange;
			}
		}

		/// <summary>Holds the message "symq_local_defaults", built from the host's connection strings.</summary>
		private class ConfigurationExchange : IMessageExchange
		{
			public Message Get(string messageId)
			{
				var configuration = new ExchangeConfiguration();
				// Not those machine.config lists (IsPresent is false for all once Mono's System.Web has taken over the config system).
				var machine = ConfigurationManager.OpenMachineConfiguration().ConnectionStrings;
				configuration.Exchanges = ConfigurationManager.ConnectionStrings.Cast<ConnectionStringSettings>()
					.Where(c => machine.ConnectionStrings[c.Name] == null)
					.Select(c => (ExchangeConfigurationEntry)new RelationalMapperExchangeConfiguration { ExchangeName = c.Name, ConnectionString = c.ConnectionString })
					.ToArray();
				return new Message(messageId, configuration);
			}

			public Message[] Get(Type payloadType, ExchangeAttributeQuery[] queries, MessageQueryType queryType)
			{
				return new Message[0];
			}
		}
	}

	public interface IMessageExchange
	{
		Message Get(string messageId);
		Message[] Get(Type payloadType, ExchangeAttributeQuery[] queries, MessageQueryType queryType);
	}

	[Serializable]
	public class Message
	{
		public Message(string messageId, object payLoad, params ExchangeAttribute[] attributes)
		{
			MessageID = messageId;
			PayLoad = payLoad;
			Attributes = attributes;
		}

		public string MessageID { get; private set; }
		public object PayLoad { get; private set; }
		public ExchangeAttribute[] Attributes { get; private set; }
	}

	[Serializable]
	public class ExchangeAttribute
	{
		public ExchangeAttribute(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }
		public object Value { get; private set; }
	}

	public class ExchangeAttributeQuery
	{
		public ExchangeAttribute Attribute { get; set; }
		public MessageQueryAttributeQueryType QueryType { get; set; }
	}

	public enum MessageQueryType { Exact }

	/// <summary>How a value is compared; several spellings stand for the same comparison.</summary>
	public enum MessageQueryAttributeQueryType
	{
		EQUALS = 0,
		Equals = 0,
		/// <summary>Different, with SQL's rule: a NULL column does not match.</summary>
		NotEqual = 1,
		/// <summary>Different, NULL counting as different.</summary>
		NOT_EQUALS_NULL_SAFE = 2,
		/// <summary>Case-insensitive substring.</summary>
		CONTAINS = 3,
		Like = 3,
	}
}

namespace LogicBase.Core.Messaging.Implementations
{
	/// <summary>The exchanges the SymQ configuration lists.</summary>
	public class ExchangeConfiguration
	{
		public ExchangeConfigurationEntry[] Exchanges { get; set; }
	}

	public class ExchangeConfigurationEntry
	{
		public string ExchangeName { get; set; }
	}

	public class RelationalMapperExchangeConfiguration : ExchangeConfigurationEntry
	{
		public string ConnectionString { get; set; }
	}
}
