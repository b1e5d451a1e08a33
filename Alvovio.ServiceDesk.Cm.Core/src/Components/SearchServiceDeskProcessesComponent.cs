namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using Brareza.ServiceDesk.Data;
    using Alvovio.ServiceDesk.Cm.Core.DataTypes;
    
    using LogicBase.Core;
    using LogicBase.Core.Data;
    using LogicBase.Core.Data.DataTypes;
    using LogicBase.Core.Exceptions;
    using LogicBase.Core.Messaging;
    using LogicBase.Core.Messaging.Implementations;
    using LogicBase.Core.PropertySheets;
    using LogicBase.Framework;

    using Alvovio.ServiceDesk.Im.Core.DataTypes;

    /// <summary>
    /// Orchestration component to search for Incident and Problem Tickets based on the search criteria specified.
    /// </summary>
    [ComponentName("Search for ServiceDesk Tickets")]
    public class SearchServiceDeskProcessesComponent : SimpleChangeProcessComponent
    {
        /// <summary>
        /// Containing the information to search for, in general part of a questions data object
        /// </summary>
        private VariableOrValueDataType _searchText = new VariableOrValueDataType(typeof(string));

        /// <summary>
        /// Whether to search the Title field
        /// </summary>
        private bool _searchTitle = true;

        /// <summary>
        /// Whether to search the Description field
        /// </summary>
        private bool _searchDescription = true;

        /// <summary>
        /// Whether to search the TicketNumber field
        /// </summary>
        private bool _searchTicketNumber = true;

        /// <summary>
        /// Where to store the result in data
        /// </summary>
        private string _searchResultsVariable = "TicketsFound";

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>
        /// The search text.
        /// </value>
        [DisplayName("Search Text")]
        [VariableType(typeof(string))]
        [Category("Input")]
        [PropertyIndex(0)]
        public VariableOrValueDataType SearchText
        {
            get { return this._searchText; }
            set { this._searchText = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [search title].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [search title]; otherwise, <c>false</c>.
        /// </value>
        [Category("Input")]
        [PropertyIndex(1)]
        public bool SearchTitle
        {
            get
            {
                return this._searchTitle;
            }

            set
            {
                this._searchTitle = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [search description].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [search description]; otherwise, <c>false</c>.
        /// </value>
        [Category("Input")]
        [PropertyIndex(2)]
        public bool SearchDescription
        {
            get
            {
                return this._searchDescription;
            }

            set
            {
                this._searchDescription = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [search ticket number].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [search ticket number]; otherwise, <c>false</c>.
        /// </value>
        [PropertyIndex(3)]
        [Category("Input")]
        public bool SearchTicketNumber
        {
            get
            {
                return this._searchTicketNumber;
            }

            set
            {
                this._searchTicketNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the variable receiving the found tickets.
        /// </summary>
        /// <value>
        /// The search results variable name.
        /// </value>
        [VariableType(typeof(ServiceDeskProcessData), true, true)]
        [Category("Output")]
        [PropertyIndex(0)]
        public string SearchResultsVariable
        {
            get { return this._searchResultsVariable; }
            set { this._searchResultsVariable = value; }
        }

        /// <summary>
        /// Perform the component task.
        /// </summary>
        /// <param name="cmDataService">The cm data service.</param>
        /// <param name="data">
        /// The data.
        /// </param>
        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            // Incident matches always come before problem matches in the resulting array; an empty
            // search on both sides yields an empty array, not null.
            data[this.SearchResultsVariable] = this.SearchIncidents(data).Concat(this.SearchProblems(data)).ToArray();
        }

        /// <summary>
        /// Write the component information to a stream.
        /// </summary>
        /// <param name="info">
        /// The stream into which the information should be written.
        /// </param>
        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);

            info.AddValue("SearchText", this.SearchText);
            info.AddValue("SearchTitle", this.SearchTitle);
            info.AddValue("SearchDescription", this.SearchDescription);
            info.AddValue("SearchTicketNumber", this.SearchTicketNumber);
            info.AddValue("SearchResultsVariable", this.SearchResultsVariable);
        }

        /// <summary>
        /// Read the component information from a stream.
        /// </summary>
        /// <param name="info">
        /// The stream from which the information should be read.
        /// </param>
        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);

            // Every value here is read unconditionally, so a stream lacking any of these keys is
            // not handled by this method.
            this.SearchText = info.GetValue<VariableOrValueDataType>("SearchText");
            this.SearchTitle = info.GetBoolean("SearchTitle");
            this.SearchDescription = info.GetBoolean("SearchDescription");
            this.SearchTicketNumber = info.GetBoolean("SearchTicketNumber");
            this.SearchResultsVariable = info.GetString("SearchResultsVariable");
        }

        /// <summary>
        /// Get the definitions of the data added to the connection structure by this component.
        /// </summary>
        /// <returns>
        /// List of added variable definition.
        /// </returns>
        public override DataDefinition[] GetAddedData()
        {
            var list = new List<DataDefinition>(base.GetAddedData())
                {
                new DataDefinition(this.SearchResultsVariable, typeof(ServiceDeskProcessData), true)
                };
            return list.ToArray();
        }

        /// <summary>
        /// Queries the incidents table with criteria from the input filters
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// A list of incident tickets from the exchange table matching the criteria from the input filter
        /// </returns>
        private IEnumerable<ServiceDeskProcessData> SearchIncidents(IData data)
        {
            // The exchange is cast to RelationalMapperExchange; an exchange of any other type
            // makes this cast throw.
            RelationalMapperExchange incidentExchange = (RelationalMapperExchange)MessageExchangeFactory.GetExchange(this.ExchangeName);

            // Conditions are joined with OR, so a ticket matches if any one selected field matches
            // the search text.
            var whereSetIncidents = new OrWhereSet();
            if (this.SearchTitle)
            {
                // The search text is resolved again for each selected field; each condition uses
                // the Like query type.
                whereSetIncidents.WhereConditions.Add(new FieldWhereCondition("IncidentName", MessageQueryAttributeQueryType.Like, this.SearchText.GetString(data)));
            }

            if (this.SearchDescription)
            {
                whereSetIncidents.WhereConditions.Add(new FieldWhereCondition("IncidentDescription", MessageQueryAttributeQueryType.Like, this.SearchText.GetString(data)));
            }

            if (this.SearchTicketNumber)
            {
                whereSetIncidents.WhereConditions.Add(new FieldWhereCondition("ProcessId", MessageQueryAttributeQueryType.Like, this.SearchText.GetString(data)));
            }

            // If all three search flags are false the where set is empty, and what the exchange
            // returns then depends on it.
            var incidentResults = incidentExchange.GetObjectsWhere(typeof(IncidentTicket), whereSetIncidents);

            var incidents = incidentResults.Cast<IncidentTicket>();

            List<ServiceDeskProcessData> retVal = new List<ServiceDeskProcessData>();
            foreach (IncidentTicket incident in incidents)
            {
                retVal.Add(GetTicketDataFromIncident(incident));
            }

            return retVal;
        }

        /// <summary>
        /// Queries the problems table with criteria from the input filters
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// A list of problem tickets from the exchange table matching the criteria from the input filter
        /// </returns>
        private IEnumerable<ServiceDeskProcessData> SearchProblems(IData data)
        {
            // These queries use lower-case attribute names, which differ from the field names used
            // for incidents.
            var queries = new List<ExchangeAttributeQuery>();

            if (this.SearchTitle)
            {
                var titleQuery = new ExchangeAttributeQuery();
                titleQuery.Attribute = new LogicBase.Core.Messaging.ExchangeAttribute("title", this.SearchText.GetString(data));
                titleQuery.QueryType = MessageQueryAttributeQueryType.Like;
                queries.Add(titleQuery);
            }
            if (this.SearchDescription)
            {
                var descriptionQuery = new ExchangeAttributeQuery();
                descriptionQuery.Attribute = new LogicBase.Core.Messaging.ExchangeAttribute("description", this.SearchText.GetString(data));
                descriptionQuery.QueryType = MessageQueryAttributeQueryType.Like;
                queries.Add(descriptionQuery);
            }

            if (this.SearchTicketNumber)
            {
                var numberQuery = new ExchangeAttributeQuery();
                // The ticket number query passes the raw value from GetValue, unlike the title and
                // description queries, which pass GetString.
                numberQuery.Attribute = new LogicBase.Core.Messaging.ExchangeAttribute("process_id", this.SearchText.GetValue(data));
                numberQuery.QueryType = MessageQueryAttributeQueryType.Like;
                queries.Add(numberQuery);
            }

            IMessageExchange exchange = MessageExchangeFactory.GetExchange(this.ExchangeName);
            var problemMessages = exchange.Get(typeof(ProblemTicket), queries.ToArray(), MessageQueryType.Exact);

            var retVal = new List<ServiceDeskProcessData>();
            foreach (Message message in problemMessages)
            {
                // Messages with no payload are skipped, and only payloads of exactly ProblemTicket
                // are kept; subclasses fail the exact type check.
                var problemUncast = message.PayLoad;

                if (problemUncast == null)
                {
                    continue;
                }

                if (problemUncast.GetType().Equals(typeof(ProblemTicket)))
                {
                    retVal.Add(GetTicketDataFromProblem((ProblemTicket)problemUncast));
                }
            }

            return retVal.ToArray();
        }

        /// <summary>
        /// Casts an incident ticket to a ServiceDeskProcessData instance
        /// </summary>
        /// <param name="incident">
        /// The incident ticket to be cast.
        /// </param>
        /// <returns>
        /// ServiceDeskProcessData based on the incident ticket specified.
        /// </returns>
        private static ServiceDeskProcessData GetTicketDataFromIncident(IncidentTicket incident)
        {
            // Incident results carry the session id where problem results carry the tracking id.
            return new ServiceDeskProcessData(incident.ProcessId, "INCIDENT-MGMT", ServiceDeskProcessType.Incident, incident.IncidentName, incident.SessionId);
        }

        /// <summary>
        /// Casts a problem ticket to a ServiceDeskProcessData instance
        /// </summary>
        /// <param name="problem">
        /// The problem ticket to be cast.
        /// </param>
        /// <returns>
        /// ServiceDeskProcessData based on the problem ticket specified.
        /// </returns>
        private static ServiceDeskProcessData GetTicketDataFromProblem(ProblemTicket problem)
        {
            // The process name "PROBLEM" and type Problem tag these results so callers can tell
            // them from incidents.
            return new ServiceDeskProcessData(problem.ProcessID, "PROBLEM", ServiceDeskProcessType.Problem, problem.Title, problem.TrackingID);
        }
    }
}
