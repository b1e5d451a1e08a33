/*
 * Provides incident-desk persistence over one relational mapper exchange: incident tickets,
 * incident templates, service queues and their group maps, sub-task assignments and sub-task
 * templates. The exchange is resolved by name when ExchangeName is set, directly or through the
 * string constructor, and every other method goes through that one cached exchange. The save
 * methods for tickets, service queues and sub-task templates first delete the dependent child rows
 * they find in the store, then save the parent. Lookups build field conditions for the exchange,
 * and the advanced search runs a join query for session ids before loading each matching ticket
 * separately.
 */
namespace Alvovio.ServiceDesk.Im.Core
{
    using System.Collections.Generic;
    using System.Linq;
    using Alvovio.ServiceDesk.Im.Core.DataTypes;
    using LogicBase.Core.Messaging;
    using LogicBase.Core.Messaging.Implementations;
    using System.Data;
    using System;
    using Alvovio.SymQ;
    using Alvovio.Workflow.Core;
    using Alvovio.Workflow.Core.NS;
    using LogicBase.Core.Connections;
    using LogicBase.Core.Logging;
    using LogicBase.Core.Configuration;

    public class IncidentManagementDataService
    {
        /// <summary>
        /// Name reported by the getter; with the parameterless constructor it reads "local.orm"
        /// even though no exchange has been fetched for it.
        /// </summary>
        private string _exchangeName = "local.orm";
        /// <summary>
        /// Cached exchange used by every data method; it stays null until ExchangeName is assigned,
        /// so calls made before then throw NullReferenceException.
        /// </summary>
        private RelationalMapperExchange _mq;

        public string ExchangeName
        {
            get { return _exchangeName; }
            set
            {
                // The name is stored before the fetch, so after a failed fetch the getter reports
                // the new name while _mq still holds the previous exchange, or null.
                _exchangeName = value;

                try
                {
                    // A non-null exchange of another type fails this cast with
                    // InvalidCastException, which the catch below turns into an ArgumentException
                    // like any other failure.
                    this._mq = (RelationalMapperExchange)MessageExchangeFactory.GetExchange(value);

                    if (this._mq == null)
                    {
                        // This throw is inside the try, so callers receive it wrapped as the inner
                        // exception of the ArgumentException built in the catch; the exchange name
                        // goes into ParamName.
                        throw new ArgumentException("The Message Exchange Factory failed to fetch an exchange by the given name", value);
                    }
                }
                catch (Exception ex)
                {
                    throw new ArgumentException("The Message Exchange Factory failed to fetch an exchange by the given name", value, ex);
                }
            }
        }

        public IncidentManagementDataService(string exchangeName)
        {
            this.ExchangeName = exchangeName;
        }

        /// <summary>
        /// Leaves _mq null; ExchangeName must be assigned before any other member is used.
        /// </summary>
        public IncidentManagementDataService() { }

        private static void InitializeConfigExchangeOnce()
        {
        }

        /// <summary>
        /// Asks the exchange to check the mapping of each of the five persisted types, passing true
        /// each time; ServiceQueueGroupMap is not among them.
        /// </summary>
        public void CheckSchema()
        {
            this._mq.CheckType<IncidentTicket>(true);
            this._mq.CheckType<IncidentTemplate>(true);
            this._mq.CheckType<ServiceQueue>(true);
            this._mq.CheckType<SubTaskAssignment>(true);
            this._mq.CheckType<SubTaskTemplate>(true);
        }

        /// <summary>
        /// Only assignments still stored as open are removed, because
        /// ListSubTaskAssignmentsForIncident filters on TaskIsClosed = false; closed assignments
        /// stay. The deletes run before the ticket is saved.
        /// </summary>
        public void CreateOrUpdateIncidentTicket(IncidentTicket incidentTicket)
        {
            IEnumerable<SubTaskAssignment> assignments = this.ListSubTaskAssignmentsForIncident(incidentTicket.PrimaryKeyID);
            foreach (SubTaskAssignment assignment in assignments)
            {
                this._mq.DeleteObject(assignment);
            }

            this._mq.SaveObject(incidentTicket);
        }

        public void CreateOrUpdateSubTaskAssignment(SubTaskAssignment assignment)
        {
            this._mq.SaveObject(assignment);
        }

        /// <summary>
        /// Runs the same TaskId query as GetSubTaskAssignmentByTaskId below; when several rows
        /// share a TaskId, the first element the exchange returns wins, and null means no match.
        /// </summary>
        public SubTaskAssignment GetSubtaskAssignmentByTaskId(string taskId)
        {
            var field = new FieldWhereCondition("TaskId", MessageQueryAttributeQueryType.Equals, taskId);

            var results = this._mq.GetObjectsWhere(typeof(SubTaskAssignment), field);

            if (results != null && results.Length > 0)
            {
                return results.GetValue(0) as SubTaskAssignment;
            }
            else
                return null;
        }

        public IncidentTicket GetIncidentTicketById(string incidentTicketId)
        {
            // The "as" cast yields null both when no ticket exists and when the exchange returns
            // some other type.
            return this._mq.GetObject(typeof(IncidentTicket), incidentTicketId) as IncidentTicket;
        }

        /// <summary>
        /// Returns the first ticket whose SessionId equals the argument, or null;
        /// SearchIncidentsAdvanced calls this once for each distinct session it finds.
        /// </summary>
        public IncidentTicket GetIncidentTicketBySessionId(string sessionId)
        {
            WhereCondition condition = new FieldWhereCondition("SessionId", MessageQueryAttributeQueryType.Equals, sessionId);
            var results = this._mq.GetObjectsWhere(typeof(IncidentTicket), condition);
            if (results != null && results.Length > 0)
            {
                return results.GetValue(0) as IncidentTicket;
            }
            else
                return null;
        }

        public IEnumerable<SubTaskAssignment> ListSubTaskAssignmentsForIncident(string incidentTicketId)
        {
            // Both conditions go to the exchange in one call, so only assignments for this ticket
            // id that are not closed come back.
            WhereCondition incidentCondition = new FieldWhereCondition("IncidentTicketId", MessageQueryAttributeQueryType.Equals, incidentTicketId);
            WhereCondition openCondition = new FieldWhereCondition("TaskIsClosed", MessageQueryAttributeQueryType.Equals, false);
            // Cast is lazy: an element of the wrong type throws InvalidCastException only when the
            // caller enumerates the result.
            return this._mq.GetObjectsWhere(typeof(SubTaskAssignment), incidentCondition, openCondition).Cast<SubTaskAssignment>();
        }

        public void CreateSubtaskAssignment(IncidentTicket incidentTicket, SubTaskAssignment assignment)
        {
            // Rebuilds the array because SubtaskAssignments is an array property; for example, a
            // ticket holding two assignments ends up with three. No duplicate check is made.
            List<SubTaskAssignment> subAssignments = new List<SubTaskAssignment>();
            if (incidentTicket.SubtaskAssignments != null && incidentTicket.SubtaskAssignments.Count() > 0)
                subAssignments.AddRange(incidentTicket.SubtaskAssignments);
            subAssignments.Add(assignment);
            incidentTicket.SubtaskAssignments = subAssignments.ToArray();

            // Saving through CreateOrUpdateIncidentTicket first deletes the ticket's stored open
            // assignments and then saves the ticket with the new array.
            this.CreateOrUpdateIncidentTicket(incidentTicket);
        }

        public void RemoveSubtaskAssignment(IncidentTicket incidentTicket, SubTaskAssignment assignment)
        {
            // A null SubtaskAssignments makes this constructor throw ArgumentNullException, unlike
            // CreateSubtaskAssignment, which accepts null.
            List<SubTaskAssignment> subAssignments = new List<SubTaskAssignment>(incidentTicket.SubtaskAssignments);
            // List.Remove drops only the first element equal to the argument, using reference
            // equality unless SubTaskAssignment overrides Equals; if nothing matches, the array is
            // saved unchanged.
            subAssignments.Remove(assignment);

            incidentTicket.SubtaskAssignments = subAssignments.ToArray();

            this.CreateOrUpdateIncidentTicket(incidentTicket);
        }

        public void CompleteSubtaskAssignment(IncidentTicket incidentTicket, SubTaskAssignment assignment)
        {
            // Only the in-memory assignment is changed here; nothing reaches the store until the
            // two saves below.
            assignment.TaskIsClosed = true;
            assignment.CloseCode = AssignmentCloseCode.Completed;
            assignment.CompletedBy = assignment.Assignee;

            // The ticket is saved first, which deletes the ticket's assignments still stored as
            // open, possibly including this one's earlier state. The assignment is then saved with
            // its closed fields.
            this.CreateOrUpdateIncidentTicket(incidentTicket);
            this.CreateOrUpdateSubTaskAssignment(assignment);
        }

        /// <summary>
        /// Same as the overload above, except that CompletedBy is the given name rather than the
        /// assignee.
        /// </summary>
        public void CompleteSubtaskAssignment(IncidentTicket incidentTicket, SubTaskAssignment assignment, string completedBy)
        {
            assignment.TaskIsClosed = true;
            assignment.CloseCode = AssignmentCloseCode.Completed;
            assignment.CompletedBy = completedBy;

            this.CreateOrUpdateIncidentTicket(incidentTicket);
            this.CreateOrUpdateSubTaskAssignment(assignment);
        }

        public SubTaskAssignment GetSubTaskAssignmentByTaskId(string taskId)
        {
            var field = new FieldWhereCondition("TaskId", MessageQueryAttributeQueryType.Equals, taskId);

            var results = this._mq.GetObjectsWhere(typeof(SubTaskAssignment), field);
            if (results != null && results.Length > 0)
            {
                return results.GetValue(0) as SubTaskAssignment;
            }
            else
                return null;
        }
        #region IncidentManagementDataService Implementation

        public IEnumerable<IncidentTemplate> ListIncidentTemplates()
        {
            // Sorts in memory by TemplateName and materialises an array, so the store is read once
            // and callers get a fixed snapshot.
            return this._mq.GetAllObjects(typeof(IncidentTemplate)).Cast<IncidentTemplate>().OrderBy(t => t.TemplateName).ToArray();
        }

        public void CreateOrUpdateIncidentTemplate(IncidentTemplate template)
        {
            // A null or empty PrimaryKeyID marks a new template, and only new templates are
            // checked for a clashing name. Saving an existing template skips the check.
            if (string.IsNullOrEmpty(template.PrimaryKeyID) && this.GetIncidentTemplateByName(template.TemplateName) != null)
            {
                // Throws a plain Exception, not a more specific type, when the name is already
                // taken.
                throw new Exception(string.Format("Cannot add template. A template with the name [{0}] already exists.", template.TemplateName));
            }

            this._mq.SaveObject(template);
        }

        public IncidentTemplate GetIncidentTemplateByName(string templateName)
        {
            WhereCondition condition = new FieldWhereCondition("TemplateName", MessageQueryAttributeQueryType.Equals, templateName);
            var results = this._mq.GetObjectsWhere(typeof(IncidentTemplate), condition);
            if (results != null && results.Length > 0)
            {
                // Returns the first template with exactly this name, or null;
                // CreateOrUpdateIncidentTemplate relies on the null to allow an insert.
                return results.GetValue(0) as IncidentTemplate;
            }
            else
                return null;

        }

        public string[] GetAllIncidentGroupings()
        {
            // Selects the single IncidentGrouping column from ImIncidentTicket with Distinct set,
            // so each grouping value comes back once.
            List<string> tablesToQuery = new List<string>(1);
            tablesToQuery.Add("IncidentGrouping");

            var query = new LogicBase.Core.Messaging.Implementations.SimpleSelectStatement("ImIncidentTicket", null, tablesToQuery);
            query.Distinct = true;
            var results = this._mq.RunQuery(query);

            List<string> groupingsList = new List<string>();
            // Only the first table and its first column are read. Null and DBNull cells are
            // skipped, so rows "Network", DBNull, "Email" give ["Network", "Email"], in the order
            // the query returns them.
            foreach (DataRow row in results.Tables[0].Rows)
            {
                if (row[0] != null && !row[0].Equals(DBNull.Value))
                {
                    // A non-string column value makes this cast throw InvalidCastException.
                    groupingsList.Add((string)row[0]);
                }
            }

            return groupingsList.ToArray();
        }

        public void DeleteIncidentTemplate(string templateId)
        {
            this._mq.DeleteObject(typeof(IncidentTemplate), templateId);
        }

        public void CreateOrUpdateServiceQueue(ServiceQueue serviceQueue)
        {
            // Every group map whose ImServiceQueueId equals the queue's key is deleted before the
            // queue is saved.
            IEnumerable<Alvovio.ServiceDesk.Im.Core.DataTypes.ServiceQueueGroupMap> groupMaps = this.ListSecurityGroupsForServiceQueue(serviceQueue.PrimaryKeyID);
            foreach (ServiceQueueGroupMap groupMap in groupMaps)
            {
                this._mq.DeleteObject(groupMap);
            }

            this._mq.SaveObject(serviceQueue);
        }

        public IEnumerable<Alvovio.ServiceDesk.Im.Core.DataTypes.ServiceQueueGroupMap> ListSecurityGroupsForServiceQueue(string serviceQueueId)
        {
            WhereCondition queueCondition = new FieldWhereCondition("ImServiceQueueId", MessageQueryAttributeQueryType.Equals, serviceQueueId);
            return this._mq.GetObjectsWhere(typeof(Alvovio.ServiceDesk.Im.Core.DataTypes.ServiceQueueGroupMap), queueCondition).Cast<Alvovio.ServiceDesk.Im.Core.DataTypes.ServiceQueueGroupMap>();
        }

        public IEnumerable<IncidentTicket> ListIncidentsInServiceQueue(string serviceQueueId)
        {
            // Matches tickets on CurrentlyAssignedQueueId, the queue's id rather than its name.
            WhereCondition queueCondition = new FieldWhereCondition("CurrentlyAssignedQueueId", MessageQueryAttributeQueryType.Equals, serviceQueueId);
            return this._mq.GetObjectsWhere(typeof(IncidentTicket), queueCondition).Cast<IncidentTicket>();
        }

        public void DeleteServiceQueue(string serviceQueueID)
        {
            this._mq.DeleteObject(typeof(ServiceQueue), serviceQueueID);
        }

        public ServiceQueue GetServiceQueueById(string queueId)
        {
            // A direct cast: null passes through as null, but any other type throws
            // InvalidCastException, unlike the "as" lookups in this class.
            return (ServiceQueue)this._mq.GetObject(typeof(ServiceQueue), queueId);
        }

        public ServiceQueue GetServiceQueueByName(string queName)
        {
            // Returns the first queue whose QueueName equals the argument exactly, or null.
            WhereCondition nameCondition = new FieldWhereCondition("QueueName", MessageQueryAttributeQueryType.Equals, queName);
            var results = this._mq.GetObjectsWhere(typeof(ServiceQueue), nameCondition);
            if (results != null && results.Length > 0)
            {
                return results.GetValue(0) as ServiceQueue;
            }
            else
                return null;
        }

        public ServiceQueue[] GetAllServiceQueues()
        {
            // The "as" cast gives null unless the exchange returns an array typed as
            // ServiceQueue[]; an object[] holding queues would also give null.
            return this._mq.GetAllObjects(typeof(ServiceQueue)) as ServiceQueue[];
        }

        public string GetSMPServerAddress()
        {
            // Reads the connection profiles registered for NotificationServerConnector and takes
            // the first one flagged IsDefault.
            var notificationConnectors = RemoteServerManager.GetConnector(typeof(NotificationServerConnector)).ListConnectionProfiles();
            var defaultConnector = notificationConnectors.Find(p => p.IsDefault);
            // With no default profile, an empty string is returned rather than null.
            if (defaultConnector != null)
                return defaultConnector.EndpointAddress;
            else
                return string.Empty;
        }

        #endregion

        public IncidentTicket[] SearchIncident(string searchText)
        {
            // Uses a default limit of 50 results.
            return this.SearchIncident(searchText, 50);
        }

        public IncidentTicket[] SearchIncident(string searchText, int limit)
        {
            // Null or empty text returns null, not an empty array, so callers must check for null.
            if (string.IsNullOrEmpty(searchText))
                return null;

            // The three text fields are OR-ed inside one set, and that set sits in an AND list
            // with the status exclusions, so a match needs any text hit and a status other than
            // Closed or Resolved.
            var searchConditions = new AndWhereSet();
            var orSearchSet = new OrWhereSet();
            // The search text goes to Like as given; this code adds no wildcards.
            orSearchSet.WhereConditions.Add(new FieldWhereCondition("IncidentName", MessageQueryAttributeQueryType.Like, searchText));
            orSearchSet.WhereConditions.Add(new FieldWhereCondition("IncidentDescription", MessageQueryAttributeQueryType.Like, searchText));
            orSearchSet.WhereConditions.Add(new FieldWhereCondition("ProcessId", MessageQueryAttributeQueryType.Like, searchText));
            searchConditions.WhereConditions.Add(orSearchSet);
            //We get rid of any closed items for now..
            searchConditions.WhereConditions.Add(new FieldWhereCondition("TicketStatus", MessageQueryAttributeQueryType.NotEqual, "Closed"));
            searchConditions.WhereConditions.Add(new FieldWhereCondition("TicketStatus", MessageQueryAttributeQueryType.NotEqual, "Resolved"));

            // The AND list's conditions are passed as an array together with the row limit.
            return _mq.GetObjectsWhere(typeof(IncidentTicket), searchConditions.WhereConditions.ToArray(), limit).Cast<IncidentTicket>().ToArray();
        }

        public IncidentTicket[] SearchIncidentsAdvanced(string searchText, bool searchTitle, bool searchDescription, bool searchResolution, bool assignedToMe, string contactsInclude, string location, string department, string referencesInclude, string status, string incidentType, string currentQueueName, string classificationIncludesText)
        {
            // The contact and reference joins are inner, so a ticket is only returned when it has
            // matching rows in both tables. A contact reference names one user, group,
            // organization unit or permission, so those four joins are left outer.
            JoinSelectStatement.TableDefinition mainTable = new JoinSelectStatement.TableDefinition("ImIncidentTicket", "it");
            // Only SessionId is selected; full tickets are loaded afterwards from these ids.
            mainTable.Fields.Add(new JoinSelectStatement.FieldDefinition("SessionId", "SessionId"));
            var query = new JoinSelectStatement(mainTable);

            //Join contact association
            var joinContactAssociation = new JoinSelectStatement.TableDefinition("ReportProcessContact", "rpc");
            query.JoinList.Add(new JoinSelectStatement.JoinDefinition(JoinSelectStatement.JoinType.Inner, joinContactAssociation, new AndWhereSet(new FieldToFieldWhereCondition("it.SessionId", "rpc.SessionID", MessageQueryAttributeQueryType.Equals))));

            //Join reference association
            var joinReferenceAssociation = new JoinSelectStatement.TableDefinition("ReportProcessReference", "rpr");
            query.JoinList.Add(new JoinSelectStatement.JoinDefinition(JoinSelectStatement.JoinType.Inner, joinReferenceAssociation, new AndWhereSet(new FieldToFieldWhereCondition("it.SessionId", "rpr.SessionID", MessageQueryAttributeQueryType.Equals))));

            //Join user
            var joinUser = new JoinSelectStatement.TableDefinition("[User]", "usr");
            // All four left outer joins key on rpc.ReferenceID, so for each contact row at most
            // the matching user, group, organization unit or permission columns are filled and the
            // rest stay null.
            query.JoinList.Add(new JoinSelectStatement.JoinDefinition(JoinSelectStatement.JoinType.LeftOuter, joinUser, new AndWhereSet(new FieldToFieldWhereCondition("rpc.ReferenceID", "usr.UserID", MessageQueryAttributeQueryType.Equals))));

            //Join group
            var joinGroup = new JoinSelectStatement.TableDefinition("[Group]", "grp");
            query.JoinList.Add(new JoinSelectStatement.JoinDefinition(JoinSelectStatement.JoinType.LeftOuter, joinGroup, new AndWhereSet(new FieldToFieldWhereCondition("rpc.ReferenceID", "grp.GroupID", MessageQueryAttributeQueryType.Equals))));

            //Join organization
            var joinOrganization = new JoinSelectStatement.TableDefinition("OrganizationUnit", "org");
            query.JoinList.Add(new JoinSelectStatement.JoinDefinition(JoinSelectStatement.JoinType.LeftOuter, joinOrganization, new AndWhereSet(new FieldToFieldWhereCondition("rpc.ReferenceID", "org.OrganizationUnitID", MessageQueryAttributeQueryType.Equals))));

            //Join permission
            var joinPermission = new JoinSelectStatement.TableDefinition("Permission", "per");
            query.JoinList.Add(new JoinSelectStatement.JoinDefinition(JoinSelectStatement.JoinType.LeftOuter, joinPermission, new AndWhereSet(new FieldToFieldWhereCondition("rpc.ReferenceID", "per.PermissionID", MessageQueryAttributeQueryType.Equals))));

            // The text set is added only when at least one flag is set, so with all three flags
            // false searchText is ignored.
            var textSearchFields = new OrWhereSet();
            if (searchTitle)
            {
                textSearchFields.WhereConditions.Add(new FieldWhereCondition("it.IncidentName", MessageQueryAttributeQueryType.Like, searchText));
            }
            if (searchDescription)
            {
                textSearchFields.WhereConditions.Add(new FieldWhereCondition("it.IncidentDescription", MessageQueryAttributeQueryType.Like, searchText));
            }
            if (searchResolution)
            {
                textSearchFields.WhereConditions.Add(new FieldWhereCondition("it.Resolution", MessageQueryAttributeQueryType.Like, searchText));
            }
            if (searchTitle || searchDescription || searchResolution)
            {
                query.WhereConditions.WhereConditions.Add(textSearchFields);
            }

            // One OR set spans the user, group, organization unit and permission names, so a
            // single contact text matches whichever kind of reference a contact row points at.
            var contactsIncludeOrSet = new OrWhereSet();
            if (!String.IsNullOrEmpty(contactsInclude))
            {
                contactsIncludeOrSet.WhereConditions.Add(new FieldWhereCondition("usr.PrimaryEmail", MessageQueryAttributeQueryType.Like, contactsInclude));
                contactsIncludeOrSet.WhereConditions.Add(new FieldWhereCondition("usr.FirstName", MessageQueryAttributeQueryType.Like, contactsInclude));
                contactsIncludeOrSet.WhereConditions.Add(new FieldWhereCondition("usr.LastName", MessageQueryAttributeQueryType.Like, contactsInclude));
                contactsIncludeOrSet.WhereConditions.Add(new FieldWhereCondition("grp.GroupName", MessageQueryAttributeQueryType.Like, contactsInclude));
                contactsIncludeOrSet.WhereConditions.Add(new FieldWhereCondition("org.Name", MessageQueryAttributeQueryType.Like, contactsInclude));
                contactsIncludeOrSet.WhereConditions.Add(new FieldWhereCondition("per.Name", MessageQueryAttributeQueryType.Like, contactsInclude));

                query.WhereConditions.WhereConditions.Add(contactsIncludeOrSet);
            }
            if (!String.IsNullOrEmpty(location))
            {
                query.WhereConditions.WhereConditions.Add(
                    new FieldWhereCondition("it.AffectedLocation", MessageQueryAttributeQueryType.Like, location));
            }
            if (!String.IsNullOrEmpty(department))
            {
                query.WhereConditions.WhereConditions.Add(
                    new FieldWhereCondition("it.AffectedDepartment", MessageQueryAttributeQueryType.Like, department));
            }
            if (!String.IsNullOrEmpty(referencesInclude))
            {
                query.WhereConditions.WhereConditions.Add(
                    new FieldWhereCondition("rpr.Name", MessageQueryAttributeQueryType.Like, referencesInclude));
            }
            // status, incidentType and currentQueueName must not be null, since .Equals is called
            // on each; the exact value "Any" means no filter on that field.
            if (!status.Equals("Any"))
            {
                query.WhereConditions.WhereConditions.Add(
                    new FieldWhereCondition("it.TicketStatus", MessageQueryAttributeQueryType.Like, status));
            }
            if (!incidentType.Equals("Any"))
            {
                query.WhereConditions.WhereConditions.Add(
                    new FieldWhereCondition("it.IncidentType", MessageQueryAttributeQueryType.Like, incidentType));
            }
            if (!currentQueueName.Equals("Any"))
            {
                query.WhereConditions.WhereConditions.Add(
                    new FieldWhereCondition("it.CurrentlyAssignedQueueName", MessageQueryAttributeQueryType.Like, currentQueueName));
            }
            var classificationOrSet = new OrWhereSet();
            if (!String.IsNullOrEmpty(classificationIncludesText))
            {
                classificationOrSet.WhereConditions.Add(new FieldWhereCondition("it.Classification", MessageQueryAttributeQueryType.Like, classificationIncludesText));
                classificationOrSet.WhereConditions.Add(new FieldWhereCondition("it.ClassificationHardwareType", MessageQueryAttributeQueryType.Like, classificationIncludesText));
                classificationOrSet.WhereConditions.Add(new FieldWhereCondition("it.ClassificationSoftwareType", MessageQueryAttributeQueryType.Like, classificationIncludesText));
                classificationOrSet.WhereConditions.Add(new FieldWhereCondition("it.ClassificationHardwareManufacturer", MessageQueryAttributeQueryType.Like, classificationIncludesText));
                classificationOrSet.WhereConditions.Add(new FieldWhereCondition("it.ClassificationSoftwareManufacturer", MessageQueryAttributeQueryType.Like, classificationIncludesText));
                classificationOrSet.WhereConditions.Add(new FieldWhereCondition("it.ClassificationSystemType", MessageQueryAttributeQueryType.Like, classificationIncludesText));
                classificationOrSet.WhereConditions.Add(new FieldWhereCondition("it.ClassificationOS", MessageQueryAttributeQueryType.Like, classificationIncludesText));

                query.WhereConditions.WhereConditions.Add(classificationOrSet);
            }
            
            try
            {
                // Rows are read in the order the database returns them; no ordering is added to
                // the query.
                var results = this._mq.RunQuery(query).CreateDataReader();
                List<IncidentTicket> incidents = new List<IncidentTicket>();
                while (results.Read())
                {
                    var thisSessionId = (string)results["SessionId"];
                    // The joins multiply rows. For example, a ticket with two contact rows and
                    // three reference rows comes back as at least six joined rows but is added
                    // once, because its SessionId is compared case-insensitively with the tickets
                    // already collected.
                    if (incidents.Any(i => i.SessionId.Equals(thisSessionId, StringComparison.InvariantCultureIgnoreCase)))
                        //This is because we don't de-dup SessionIDs
                        continue;

                    // Each distinct session costs one more query through
                    // GetIncidentTicketBySessionId.
                    incidents.Add(GetIncidentTicketBySessionId(results["SessionId"].ToString()));
                }

                return incidents.ToArray();
            }
            catch (Exception ex)
            {
                // Any failure, including a failure inside the reading loop, is rethrown as a plain
                // Exception whose message carries the original type, message and generated SQL;
                // the original exception is not attached as the inner exception.
                throw new Exception(string.Format("{0}: {1}- Query: {2}", ex.GetType(), ex.Message, query.GetSql()));
            }
        }

        #region Sub Task Template Handeling

        public void CreateOrUpdateSubTaskTemplate(SubTaskTemplate template)
        {
            // Unlike the ticket save, this deletes every assignment linked to the template, open
            // or closed, before the template is saved.
            IEnumerable<SubTaskAssignment> assignments = this.ListSubTaskAssignmentsForIncidentSubtaskTemplate(template.PrimaryKeyID);
            foreach (SubTaskAssignment assignment in assignments)
            {
                this._mq.DeleteObject(assignment);
            }

            this._mq.SaveObject(template);
        }

        public void DeleteSubTaskTemplate(string subTaskTemplateId)
        {
            this._mq.DeleteObject(typeof(SubTaskTemplate), subTaskTemplateId);
        }

        public SubTaskTemplate[] GetAllSubTaskTemplates()
        {
            // As with GetAllServiceQueues, the "as" cast yields null unless the exchange returns a
            // SubTaskTemplate[] array.
            return this._mq.GetAllObjects(typeof(SubTaskTemplate)) as SubTaskTemplate[];
        }

        /// <summary>
        /// Returns a collection of all sub task templates with the given name
        /// </summary>
        public IEnumerable<SubTaskTemplate> GetSubTaskTemplateByName(string name)
        {
            WhereCondition nameCondition = new FieldWhereCondition("TemplateName", MessageQueryAttributeQueryType.Equals, name);
            return this._mq.GetObjectsWhere(typeof(SubTaskTemplate), nameCondition).Cast<SubTaskTemplate>();
        }

        public IEnumerable<SubTaskAssignment> ListSubTaskAssignmentsForIncidentSubtaskTemplate(string templateId)
        {
            // No TaskIsClosed filter is applied, so both open and closed assignments are returned.
            WhereCondition templateCondition = new FieldWhereCondition("SubTaskTemplateId", MessageQueryAttributeQueryType.Equals, templateId);
            return this._mq.GetObjectsWhere(typeof(SubTaskAssignment), templateCondition).Cast<SubTaskAssignment>();
        }

        #endregion
    }
}
