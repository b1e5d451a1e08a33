/*
 * Reads and saves RemediationRequest records through a relational-mapper message exchange that is
 * looked up by name. Every other method uses the exchange that ExchangeName resolves, so a service
 * built with the parameterless constructor cannot be used until ExchangeName is assigned. Each
 * lookup queries by a single field and returns the first match, or null when nothing matches.
 */
using LogicBase.Core.Messaging;
using LogicBase.Core.Messaging.Implementations;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core
{
    public class RemediationDataService
    {
        // We are using the local ORM exchange
        private RelationalMapperExchange _mq;
        private string _exchangeName = "local.orm";

        /// <summary>
        /// The exchange name property
        /// </summary>
        public string ExchangeName
        {
            get
            {
                return _exchangeName;
            }
            set
            {
                _exchangeName = value;
                try
                {
                    // A lookup error, a null result and an exchange of another type all surface as
                    // ArgumentException naming the value. By then _exchangeName has already
                    // changed, while _mq keeps its earlier exchange.
                    _mq = (RelationalMapperExchange)MessageExchangeFactory.GetExchange(value);

                    if (_mq == null)
                    {
                        throw new System.ArgumentException("The Message Exchange Factory failed to fetch an exchange by the given name", value);
                    }

                }
                catch(System.Exception ex)
                {
                    throw new System.ArgumentException("The Message Exchange Factory failed to fetch an exchange by the given name", value, ex);
                }
            }
        }
        public RemediationDataService(string exchangeName)
        {
            ExchangeName = exchangeName;
        }

        public RemediationDataService()
        {
        }

        public void CheckSchema()
        {
            _mq.CheckType<RemediationRequest>(true);
        }

        public RemediationRequest GetRemediationRequestByExternalId(string externalId)
        {
            WhereCondition condition = new FieldWhereCondition("ExternalReferenceId", MessageQueryAttributeQueryType.Equals, externalId);
            System.Array objects = _mq.GetObjectsWhere(typeof(RemediationRequest), new[] { condition });

            // Only the first element is returned. If several requests share an external ID, which
            // one comes first depends on the exchange.
            if (objects != null && objects.Length > 0)
                return (RemediationRequest)objects.GetValue(0);
            else
                return null;
        }

        public RemediationRequest GetRemediationRequestBySessionId(string sessionId)
        {
            WhereCondition condition = new FieldWhereCondition("SessionId", MessageQueryAttributeQueryType.Equals, sessionId);
            System.Array objects = _mq.GetObjectsWhere(typeof(RemediationRequest), new[] { condition });

            // The same first-match-or-null rule applies as in the external ID lookup.
            if (objects != null && objects.Length > 0)
                return (RemediationRequest)objects.GetValue(0);
            else
                return null;
        }

        public void CreateOrUpdateRemediationRequest(RemediationRequest requestObject)
        {
            _mq.SaveObject(requestObject);
        }
    }
}
