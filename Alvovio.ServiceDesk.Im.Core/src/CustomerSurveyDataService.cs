using System;

using LogicBase.Core.Messaging;
using LogicBase.Core.Messaging.Implementations;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core
{
    /// <summary>
    /// This type wraps the Customer Survey data. 
    /// </summary>
    public class CustomerSurveyDataService
    {
        /// <summary>
        /// Setting the name also resolves the exchange, so the name and the exchange it resolves to
        /// are set together. A name that yields no exchange, or whose exchange is not a
        /// RelationalMapperExchange, raises ArgumentException.
        /// </summary>
        public string ExchangeName
        {
            get { return _exchangeName; }
            set
            {
                try
                {
                    RelationalMapperExchange mq = (RelationalMapperExchange)MessageExchangeFactory.GetExchange(value);

                    if (mq == null)
                        throw new ArgumentException("The Message Exchange Factory failed to fetch an exchange by the given name", value);
                    _mq = mq;
                    _exchangeName = value;
                }
                catch (Exception e)
                {
                    // Every failure, including the null check just above, leaves as an
                    // ArgumentException naming the given value, with the first cause kept as the
                    // inner exception.
                    throw new ArgumentException("The Message Exchange Factory failed to fetch an exchange by the given name", value, e);
                }
            }
        }
        /// <summary>
        /// This default is only a name; the parameterless constructor never resolves an exchange,
        /// so ExchangeName must be set before any data call.
        /// </summary>
        private string _exchangeName = "local.orm";
        RelationalMapperExchange _mq;

        public CustomerSurveyDataService(string exchangeName)
        {
            ExchangeName = exchangeName;
        }

        /// <summary>
        /// Leaves the exchange unresolved, so data calls fail until ExchangeName is assigned.
        /// </summary>
        public CustomerSurveyDataService()
        {
        }

        /// <summary>
        /// This method makes sure the table/type exists in the database, and any new fields available at this version are added if not present.
        /// </summary>
        public void CheckSchema()
        {
            _mq.CheckType<CustomerSurvey>(true);
        }

        /// <summary>
        /// Returns the Customer Survey for the given session id.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        public CustomerSurvey GetCustomerSurveyTicketBySessionId(string sessionId)
        {
            var idCondition = new FieldWhereCondition("SessionId", MessageQueryAttributeQueryType.Equals, sessionId);

            Array customerSurveyTicketArray = _mq.GetObjectsWhere(typeof(CustomerSurvey), new WhereCondition[] { idCondition });

            // When several surveys share a session id, only the first returned is used; no match
            // gives null.
            if (customerSurveyTicketArray != null && customerSurveyTicketArray.Length > 0)
            {
                return customerSurveyTicketArray.GetValue(0) as CustomerSurvey;
            }

            return null;
        }

        /// <summary>
        /// This will either create or update a customer survey object.
        /// </summary>
        /// <param name="ticket"></param>
        public void CreateOrUpdateCustomerSurveyTicket(CustomerSurvey ticket)
        {
            _mq.SaveObject(ticket);
        }

    }

}
