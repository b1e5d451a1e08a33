using System;

using LogicBase.Core.Messaging;
using LogicBase.Core.Messaging.Implementations;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core
{
    /// <summary>
    /// Stores and looks up incidents migrated from the older helpdesk, by session id or by ticket
    /// id.
    /// </summary>
    public class Hd6MigratedIncidentDataService
    {
        /// <summary>
        /// Setting the name also resolves the exchange. A name that gives no exchange, or an
        /// exchange of another type, raises ArgumentException carrying the given name and, if there
        /// was one, the first cause as the inner exception.
        /// </summary>
        public string ExchangeName
        {
            get { return _exchangeName; }
            set
            {
                _exchangeName = value;

                try
                {
                    _mq = (RelationalMapperExchange)MessageExchangeFactory.GetExchange(value);

                    if (_mq == null)
                        throw new ArgumentException("The Message Exchange Factory failed to fetch an exchange by the given name", value);
                }
                catch (Exception e)
                {
                    throw new ArgumentException("The Message Exchange Factory failed to fetch an exchange by the given name", value, e);
                }
            }
        }
        /// <summary>
        /// This default is only a name; the parameterless constructor never resolves it, so
        /// ExchangeName must be set before any data call.
        /// </summary>
        private string _exchangeName = "local.orm";
        RelationalMapperExchange _mq;

        //constructor
        public Hd6MigratedIncidentDataService(string exchangeName)
        {
            ExchangeName = exchangeName;
        }

        //constructor
        public Hd6MigratedIncidentDataService()
        {
        }

        /// <summary>
        /// This method makes sure the table/type exists in the database, and any new fields available at this version are added if not present.
        /// </summary>
        public void CheckSchema()
        {
            // Passing true asks the exchange to add any fields missing from the stored type, not
            // only to check that it exists.
            _mq.CheckType<Hd6MigratedIncident>(true);
        }

        /// <summary>
        /// Returns the Helpdesk 6 (HD6) incident ticket for the given session id.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        public Hd6MigratedIncident GetHelpdesk6IncidentTicketBySessionId(string sessionId)
        {
            var idCondition = new FieldWhereCondition("SessionId", MessageQueryAttributeQueryType.Equals, sessionId);

            Array incidentArray = _mq.GetObjectsWhere(typeof(Hd6MigratedIncident), new WhereCondition[] { idCondition });

            // When several incidents share a session id, only the first returned is used; no match
            // gives null.
            if (incidentArray != null && incidentArray.Length > 0)
            {
                return incidentArray.GetValue(0) as Hd6MigratedIncident;
            }

            return null;
        }

        /// <summary>
        /// Returns the Helpdesk 6 (HD6) incident ticket for the given id.
        /// </summary>
        /// <param name="helpdesk6TicketId"></param>
        /// <returns></returns>
        public Hd6MigratedIncident GetHelpdesk6IncidentTicketByTicketId(string helpdesk6TicketId)
        {
            var idCondition = new FieldWhereCondition("TicketId", MessageQueryAttributeQueryType.Equals, helpdesk6TicketId);

            Array incidentArray = _mq.GetObjectsWhere(typeof(Hd6MigratedIncident), new WhereCondition[] { idCondition });

            // Ticket ids are matched as strings, and only the first match is returned; no match
            // gives null.
            if (incidentArray != null && incidentArray.Length > 0)
            {
                return incidentArray.GetValue(0) as Hd6MigratedIncident;
            }

            return null;
        }

        /// <summary>
        /// This will either create or update a Helpdesk 6 (HD6) incident ticket.
        /// </summary>
        /// <param name="ticket"></param>
        public void CreateOrUpdateHelpdesk6IncidentTicket(Hd6MigratedIncident ticket)
        {
            _mq.SaveObject(ticket);
        }
    }
}
