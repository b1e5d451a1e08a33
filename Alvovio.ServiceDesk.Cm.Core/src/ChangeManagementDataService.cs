/*
 * Provides create, read, update and delete operations for change tickets and their CAB boards,
 * plan templates, assignments, CAB votes and related processes, using a RelationalMapperExchange
 * looked up by name through MessageExchangeFactory. Setting ExchangeName is what fetches the
 * exchange, so it must happen before any other member is used, either through the string
 * constructor or through the property. The ticket-editing operations change arrays on the
 * ChangeTicket in memory and adjust plan fields through private helpers. They then pass the ticket
 * to CreateOrUpdateChangeRequest, which recomputes plan statuses, deletes the ticket's stored open
 * assignments, votes and related processes, and saves the ticket. Single-item lookups by field
 * return the first match or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LogicBase.Core.Messaging;
using LogicBase.Core.Messaging.Implementations;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using Alvovio.ServiceDesk.Im.Core;


namespace Alvovio.ServiceDesk.Cm.Core
{
    public class ChangeManagementDataService
    {
        /// <summary>
        /// Every data call goes through this exchange. It stays null until ExchangeName is set, so
        /// using the parameterless constructor without setting the property makes later calls throw
        /// NullReferenceException.
        /// </summary>
        private RelationalMapperExchange _mq;

        /// <summary>
        /// This is only a default name: the initializer does not fetch an exchange, so _mq is not
        /// filled from it.
        /// </summary>
        private string _exchangeName = "local.orm";
        public string ExchangeName 
        {
            get
            {
                return _exchangeName;
            }
            set
            {
                // The name is stored before the lookup, so after a failed lookup the getter
                // returns the new name while _mq keeps its previous value.
                _exchangeName = value;
                // The null check throws inside the try, so the catch wraps that too. Callers
                // therefore see an ArgumentException for any failure, with the original exception
                // as its inner exception, including an InvalidCastException when the exchange is
                // not a RelationalMapperExchange.
                try
                {
                    _mq = (RelationalMapperExchange)MessageExchangeFactory.GetExchange(value);
                    if (_mq == null)
                    { 
                        throw new ArgumentException("The Message Exchange Factory failed to fetch an exchange by the given name", value);
                    }
                }
                catch (Exception ex)
                {
                    throw new ArgumentException("The Message Exchange Factory failed to fetch an exchange by the given name", value, ex);
                }
            }
        }

        /// <summary>
        /// The exchange is fetched at once through the property setter, so a bad name fails at
        /// construction.
        /// </summary>
        public ChangeManagementDataService(string exchangeName)
        {
            this.ExchangeName = exchangeName;
        }
        /// <summary>
        /// Leaves _mq null, so ExchangeName must be assigned before any data method is called.
        /// </summary>
        public ChangeManagementDataService()
        {            
        }

        /// <summary>
        /// Calls CheckType with true for six types in a fixed order. If one throws, the checks
        /// after it do not run.
        /// </summary>
        public void CheckSchema()
        {
            _mq.CheckType<ChangeTicket>(true);
            _mq.CheckType<ChangeApprovalBoard>(true);
            _mq.CheckType<ChangePlanTemplate>(true);
            _mq.CheckType<CmAssignment>(true);
            _mq.CheckType<CabVote>(true);
            _mq.CheckType<CmRelatedProcess>(true);
        }

        #region Change Ticket
        public void CreateOrUpdateChangeRequest(ChangeTicket changeTicket)
        {
            // Update the plan status based on the information provided.
            changeTicket.ImplementationPlanStatus = GetUpdatedPlanStatus(changeTicket.ImplementationPlanStatus, changeTicket.ImplementationPlanAssignedTo, changeTicket.ImplementationPlanDetails);
            changeTicket.TestingPlanStatus = GetUpdatedPlanStatus(changeTicket.TestingPlanStatus, changeTicket.TestingPlanAssignedTo, changeTicket.TestingPlanDetails);
            changeTicket.BackoutPlanStatus = GetUpdatedPlanStatus(changeTicket.BackoutPlanStatus, changeTicket.BackoutPlanAssignedTo, changeTicket.BackoutPlanDetails);

            // ListCmAssignmentsForChangeRequest returns only assignments whose TaskIsClosed is
            // false, so closed assignments stay stored, while every vote and related process keyed
            // to this PrimaryKeyID is deleted.
            var assignments = ListCmAssignmentsForChangeRequest(changeTicket.PrimaryKeyID);
            foreach (CmAssignment assignment in assignments)
            {
                _mq.DeleteObject(assignment);
            }
            var votes = ListCabVotesForChangeTicket(changeTicket.PrimaryKeyID);
            foreach (CabVote vote in votes)
            {
                _mq.DeleteObject(vote);
            }

            var related = ListRelatedProcessesForChangeTicket(changeTicket.PrimaryKeyID);
            foreach (CmRelatedProcess item in related)
            {
                _mq.DeleteObject(item);
            }
            // The ticket is saved only after all three delete passes, so an exception in any
            // delete leaves the ticket unsaved. What the save writes for CmAssignments, Votes and
            // RelatedProcesses is up to the exchange.
            _mq.SaveObject(changeTicket);
        }

        public void CreateOrUpdateCmAssignment(CmAssignment assignment)
        {
            _mq.SaveObject(assignment);
        }

        public ChangeTicket GetChangeRequestById(string changeRequestId)
        {
            // The as cast yields null when nothing is found or the object is not a ChangeTicket.
            return _mq.GetObject(typeof(ChangeTicket), changeRequestId) as ChangeTicket;
        }

        public ChangeTicket GetChangeRequestBySessionId(string sessionId)
        {
            WhereCondition where = new FieldWhereCondition("SessionId", MessageQueryAttributeQueryType.EQUALS, sessionId);
            Array results = _mq.GetObjectsWhere(typeof(ChangeTicket), where);
            if (results != null && results.Length > 0)
            {
                // Only the first match is returned. When several tickets share a SessionId, which
                // one comes first depends on the exchange's result order.
                return results.GetValue(0) as ChangeTicket;
            }
            else
            {
                return null;
            }
        }

        public IEnumerable<ChangeApprovalBoard> ListNormalChangeApprovalBoards()
        {
            // Filters the list that is already sorted by name, so results stay ordered by CabName.
            // ToArray gives callers a fixed snapshot.
            return ListAllChangeApprovalBoards().Where(board => !board.IsEmergencyCab).ToArray();
        }

        public IEnumerable<ChangeApprovalBoard> ListEmergencyChangeApprovalBoards()
        {
            return ListAllChangeApprovalBoards().Where(board => board.IsEmergencyCab).ToArray();
        }
        #endregion


        #region CC Board
        public ChangeApprovalBoard GetChangeApprovalBoardById(string cabId)
        {
            return _mq.GetObject(typeof(ChangeApprovalBoard), cabId) as ChangeApprovalBoard;
        }


        public IEnumerable<ChangeApprovalBoard> ListAllChangeApprovalBoards()
        {
            // Loads every board and sorts them in memory by CabName.
            return _mq.GetAllObjects(typeof(ChangeApprovalBoard))
                .Cast<ChangeApprovalBoard>()
                .OrderBy(c => c.CabName).ToArray();
        }
      

        /// <summary>
        /// Create or update a CAB. The type of the CAB is defined by the flag IsEmergencyCab on the object.
        /// </summary>
        /// <param name="cab"></param>
        public void CreateOrUpdateChangeApprovalBoard(ChangeApprovalBoard cab)
        {
            _mq.SaveObject(cab);
        }

        public void DeleteChangeApprovalBoard(string cabId)
        {
            // Deletes by type and key without loading the board first.
            _mq.DeleteObject(typeof(ChangeApprovalBoard), cabId);
        }
    
        #endregion

        #region Agent Delegation
        public IEnumerable<CmAssignment> ListCmAssignmentsForChangeRequest(string changeRequestId)
        {
            WhereCondition where = new FieldWhereCondition("CmChangeTicketId", MessageQueryAttributeQueryType.EQUALS, changeRequestId);
            WhereCondition isClosed = new FieldWhereCondition("TaskIsClosed", MessageQueryAttributeQueryType.EQUALS, false);
            // Both conditions go to one GetObjectsWhere call: assignments of this ticket whose
            // TaskIsClosed is false. The result is cast lazily and, unlike the single-item
            // lookups, is not checked for null.
            var objects = _mq.GetObjectsWhere(typeof(CmAssignment), where, isClosed);
            return objects.Cast<CmAssignment>();
        }

        /// <summary>
        /// Appends to a copy of changePlan.CmAssignments, which must be non-null for the List
        /// constructor, writes the copy back, fills the matching plan's assignee fields and saves
        /// the ticket. The assignment itself is not saved separately here. Because the plan's
        /// AssignedTo is now set, GetUpdatedPlanStatus inside the save keeps the status at
        /// Assigned.
        /// </summary>
        public void CreateCmAssignment(ChangeTicket changePlan, CmAssignment assignment)
        {
            var assignments = new List<CmAssignment>(changePlan.CmAssignments);
            assignments.Add(assignment);
            changePlan.CmAssignments = assignments.ToArray();
            UpdateChangePlanOnDelegationAdded(assignment, ref changePlan);
            CreateOrUpdateChangeRequest(changePlan);
        }

        /// <summary>
        /// List.Remove drops the first element equal to the given assignment. If none matches, the
        /// array is unchanged but the plan fields are still cleared. Example: removing an
        /// implementation-plan assignment when ImplementationPlanDetails is "steps" clears the
        /// assignee and sets Provided, and the recomputation in the save keeps it. A Completed
        /// status is also replaced, because the helper sets the status directly.
        /// </summary>
        public void RemoveCmAssignment(ChangeTicket changePlan, CmAssignment assignment)
        {
            var assignments = new List<CmAssignment>(changePlan.CmAssignments);
            assignments.Remove(assignment);
            changePlan.CmAssignments = assignments.ToArray();
            UpdateChangePlanOnDelegationRemoved(assignment, ref changePlan);
            CreateOrUpdateChangeRequest(changePlan);
        }

        /// <summary>
        /// The assignment is closed and saved before the ticket. Once stored as closed, it no
        /// longer matches the open-assignment query in CreateOrUpdateChangeRequest and is not
        /// deleted there. It is then removed from the ticket's array by PrimaryKeyID rather than by
        /// equality, the plan is marked Completed and the ticket is saved. GetUpdatedPlanStatus
        /// keeps Completed. This overload records the assignee as the completer.
        /// </summary>
        public void CompleteCmAssignment(ChangeTicket changePlan, CmAssignment assignment)
        {
            assignment.TaskIsClosed = true;
            assignment.CloseCode = AssignmentCloseCode.Completed;
            assignment.CompletedBy = assignment.Assignee;
            CreateOrUpdateCmAssignment(assignment);

            var assignments = new List<CmAssignment>();
            foreach (var a in changePlan.CmAssignments)
            { 
                if (a.PrimaryKeyID != assignment.PrimaryKeyID)
                    assignments.Add(a);
            }

            changePlan.CmAssignments = new CmAssignment[0];
            changePlan.CmAssignments = assignments.ToArray();
            UpdateChangePlanOnDelegationCompleted(assignment, ref changePlan);
            CreateOrUpdateChangeRequest(changePlan);
        }

        /// <summary>
        /// Runs the same sequence as the other overload but records completedBy as the completer.
        /// UpdateChangePlanOnDelegationCompleted copies that value into the plan's DevelopedBy
        /// field.
        /// </summary>
        public void CompleteCmAssignment(ChangeTicket changePlan, CmAssignment assignment, string completedBy)
        {
            assignment.TaskIsClosed = true;
            assignment.CloseCode = AssignmentCloseCode.Completed;
            assignment.CompletedBy = completedBy;
            CreateOrUpdateCmAssignment(assignment);

            var assignments = new List<CmAssignment>();
            foreach (var a in changePlan.CmAssignments)
            {
                if (a.PrimaryKeyID != assignment.PrimaryKeyID)
                    assignments.Add(a);
            }

            changePlan.CmAssignments = new CmAssignment[0];
            changePlan.CmAssignments = assignments.ToArray();
            UpdateChangePlanOnDelegationCompleted(assignment, ref changePlan);
            CreateOrUpdateChangeRequest(changePlan);
        }


        public CmAssignment GetCmAssignmentByTaskId(string taskId)
        {
            WhereCondition where = new FieldWhereCondition("TaskId", MessageQueryAttributeQueryType.EQUALS, taskId);
            Array results = _mq.GetObjectsWhere(typeof(CmAssignment), where);
            if (results != null && results.Length > 0)
            {
                // Returns the first match or null.
                return results.GetValue(0) as CmAssignment;
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region CAB Voting
        /// <summary>
        /// Only a ticket that is InVoting goes back to Pending; any other approval status is left
        /// alone. Votes still HasNotVoted are removed from a copy while the original array is
        /// enumerated, so the loop never changes the collection it walks. Example: with three
        /// votes, two of them HasNotVoted, one remains. The save then deletes the ticket's stored
        /// votes as part of CreateOrUpdateChangeRequest.
        /// </summary>
        public void CancelCabVoting(ChangeTicket changePlan)
        {
            if (changePlan.CabApprovalStatus == CabApprovalSubStatus.InVoting)
            {
                changePlan.CabApprovalStatus = CabApprovalSubStatus.Pending;
            }

            List<CabVote> newVotes = new List<CabVote>(changePlan.Votes);
            foreach (var vote in changePlan.Votes)
            {
                if (vote.VoteStatus == CabVoteStatus.HasNotVoted)
                    newVotes.Remove(vote);
            }
            changePlan.Votes = newVotes.ToArray();
            CreateOrUpdateChangeRequest(changePlan);
        }

        public CabVote GetCabVoteByTaskId(string taskId)
        {
            WhereCondition where = new FieldWhereCondition("TaskId", MessageQueryAttributeQueryType.EQUALS, taskId);
            Array results = _mq.GetObjectsWhere(typeof(CabVote), where);
            if (results != null && results.Length > 0)
            {
                // Returns the first match or null.
                return results.GetValue(0) as CabVote;
            }
            else
            {
                return null;
            }
        }

        public void CreateOrUpdateCabVote(CabVote vote)
        {
            _mq.SaveObject(vote);
        }

        public IEnumerable<CabVote> ListCabVotesForChangeTicket(string changeTicketId)
        {
            // Unlike the assignment list, there is no status filter: every vote for the ticket is
            // returned, cast lazily.
            WhereCondition where = new FieldWhereCondition("CmChangeTicketId", MessageQueryAttributeQueryType.EQUALS, changeTicketId);
            var objects = _mq.GetObjectsWhere(typeof(CabVote), where);
            return objects.Cast<CabVote>();
        }
        #endregion

        #region Change Plan Template
        public IEnumerable<ChangePlanTemplate> ListChangePlanTemplates()
        {
            // Loads every template and sorts them by TemplateName.
            return _mq.GetAllObjects(typeof(ChangePlanTemplate))
                .Cast<ChangePlanTemplate>()
                .OrderBy(t => t.TemplateName).ToArray();
        }

        public void CreateOrUpdateChangePlanTemplate(ChangePlanTemplate template)
        {
            // Ensure the given name is unique
            ChangePlanTemplate sameName = GetChangePlanTemplateByName(template.TemplateName);
            // A match with the same PrimaryKeyID is the template being updated, so it passes. Any
            // other template with the name makes the save fail with a plain Exception. Only the
            // first match from GetChangePlanTemplateByName is compared.
            if(sameName != null && sameName.PrimaryKeyID != template.PrimaryKeyID)
            {
                throw new Exception(string.Format("Cannot add template. A template with the name [{0}] already exists.", template.TemplateName));
            }
            
            _mq.SaveObject(template);
        }

        public ChangePlanTemplate GetChangePlanTemplateByName(string templateName)
        {
            WhereCondition where = new FieldWhereCondition("TemplateName", MessageQueryAttributeQueryType.EQUALS, templateName);
            Array results = _mq.GetObjectsWhere(typeof(ChangePlanTemplate), where);
            if (results != null && results.Length > 0)
            {
                // Returns the first exact-name match or null.
                return results.GetValue(0) as ChangePlanTemplate;
            }
            else
            {
                return null;
            }
        }

        public void DeleteChangePlanTemplate(string templateId)
        {
            // Deletes by type and key without loading the template first.
            _mq.DeleteObject(typeof(ChangePlanTemplate), templateId);
        }

        #endregion

        #region Related Ticket
        public void RelateProcessToChangeTicket(ChangeTicket ticket, CmRelatedProcess processToAdd)
        {
            // Entries with the same TicketNumber are removed from the copy while the original
            // array is iterated, and the new process is added last. Example: with related A and B,
            // adding a new B gives A followed by the new B.
            List<CmRelatedProcess> relatedTickets = new List<CmRelatedProcess>(ticket.RelatedProcesses);
            foreach (var item in ticket.RelatedProcesses)
            {
                if (item.TicketNumber == processToAdd.TicketNumber)
                {
                    relatedTickets.Remove(item);
                }
            }
            relatedTickets.Add(processToAdd);
            ticket.RelatedProcesses = relatedTickets.ToArray();
            CreateOrUpdateChangeRequest(ticket);
        }

        public IEnumerable<CmRelatedProcess> ListRelatedProcessesForChangeTicket(string changeTicketId)
        {
            WhereCondition where = new FieldWhereCondition("CmChangeTicketId", MessageQueryAttributeQueryType.EQUALS, changeTicketId);
            return _mq.GetObjectsWhere(typeof(CmRelatedProcess), where).Cast<CmRelatedProcess>().ToArray();
        }

        public void RemoveRelatedProcessFromChangeTicket(ChangeTicket ticket, CmRelatedProcess relatedProcess)
        {
            List<CmRelatedProcess> relatedProcesses = new List<CmRelatedProcess>(ticket.RelatedProcesses);
            // Removes the first entry List.Remove considers equal. If none matches, nothing is
            // removed, but the ticket is still saved.
            relatedProcesses.Remove(relatedProcess);
            
            ticket.RelatedProcesses = relatedProcesses.ToArray();
            CreateOrUpdateChangeRequest(ticket);
            
        }
            
        #endregion

        #region Search
        /// <summary>
        /// Performs an 'OR' search across the Title, Description and ProcessId
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public IEnumerable<ChangeTicket> SearchChangeTickets(string searchText, bool showClosed)
        {
            // idiot checking
            if (string.IsNullOrEmpty(searchText))
                return null;

            // Create the search query
            AndWhereSet andSet = new AndWhereSet();
            // The three CONTAINS conditions are ORed, and that set is the first member of the AND
            // set, so a match in any one field is enough.
            OrWhereSet orSet = new OrWhereSet();
            orSet.WhereConditions.Add(new FieldWhereCondition("RequestTitle", MessageQueryAttributeQueryType.CONTAINS, searchText));
            orSet.WhereConditions.Add(new FieldWhereCondition("RequestDescription", MessageQueryAttributeQueryType.CONTAINS, searchText));
            orSet.WhereConditions.Add(new FieldWhereCondition("ProcessId", MessageQueryAttributeQueryType.CONTAINS, searchText));
            andSet.WhereConditions.Add(orSet);
            
            // When closed tickets are hidden, this status condition is ANDed with the OR set,
            // leaving out tickets whose TicketStatus is Closed.
            if (!showClosed)
                andSet.WhereConditions.Add(new FieldWhereCondition("TicketStatus", MessageQueryAttributeQueryType.NOT_EQUALS_NULL_SAFE, "Closed"));

            // return the results
            var matches = _mq.GetObjectsWhere(typeof(ChangeTicket), andSet);
            // The cast is lazy. Because empty searchText returns null rather than an empty
            // sequence, callers must handle both.
            return matches.Cast<ChangeTicket>();
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Precedence is Completed, then Assigned, then NotProvided or Provided. Completed is never
        /// downgraded. For example, a Provided plan with an assignee becomes Assigned. With no
        /// assignee and empty or whitespace-only details it becomes NotProvided.
        /// </summary>
        private static PlanElementStatus GetUpdatedPlanStatus(PlanElementStatus currentStatus, string assignedTo, string planDetails)
        {
            // The assignee test uses IsNullOrEmpty but the details test uses IsNullOrWhiteSpace.
            // So a whitespace-only assignee still counts as Assigned, while whitespace-only
            // details count as NotProvided.
            if (currentStatus == PlanElementStatus.Completed)
                return PlanElementStatus.Completed;
            else if (!string.IsNullOrEmpty(assignedTo))
                return PlanElementStatus.Assigned;
            else if (string.IsNullOrWhiteSpace(planDetails))
                return PlanElementStatus.NotProvided;
            else
                return PlanElementStatus.Provided;
        }

        private static void UpdateChangePlanOnDelegationAdded(CmAssignment assignment, ref ChangeTicket changePlan)
        {
            // Called from CreateCmAssignment. It copies the assignee onto the plan that matches
            // the assignment type and stamps the local time from DateTime.Now. Types without a
            // case change nothing.
            switch(assignment.AssignmentType)
            {
                case AssignmentType.ImplementationPlan:
                    changePlan.ImplementationPlanAssignedOn = DateTime.Now;
                    changePlan.ImplementationPlanAssignedTo = assignment.Assignee;
                    changePlan.ImplementationPlanStatus = PlanElementStatus.Assigned;
                    changePlan.ImplementationPlanAssigneeType = assignment.AssigneeType;
                    break;
                case AssignmentType.TestPlan:
                    changePlan.TestingPlanAssignedOn = DateTime.Now;
                    changePlan.TestingPlanAssignedTo = assignment.Assignee;
                    changePlan.TestingPlanStatus = PlanElementStatus.Assigned;
                    changePlan.TestingPlanAssigneeType = assignment.AssigneeType;
                    break;
                case AssignmentType.BackoutPlan:
                    changePlan.BackoutPlanAssignedOn = DateTime.Now;
                    changePlan.BackoutPlanAssignedTo = assignment.Assignee;
                    changePlan.BackoutPlanStatus = PlanElementStatus.Assigned;
                    changePlan.BackoutPlanAssigneeType = assignment.AssigneeType;
                    break;
                // Test assignments have no plan status or assignment time; only the assignee and
                // its type are set.
                case AssignmentType.Test:
                    changePlan.TestAssignedTo = assignment.Assignee;
                    changePlan.TestAssigneeType = assignment.AssigneeType;
                    break;
            }
        }

        private static void UpdateChangePlanOnDelegationRemoved(CmAssignment assignment, ref ChangeTicket changePlan)
        {
            // Undoes the added fields. The assignment time is reset to DateTime.MinValue through
            // new DateTime(), the assignee is cleared, and the status comes from whether the
            // details are non-blank. The AssigneeType fields keep their values.
            switch (assignment.AssignmentType)
            {
                case AssignmentType.ImplementationPlan:
                    changePlan.ImplementationPlanAssignedOn = new DateTime();
                    changePlan.ImplementationPlanAssignedTo = null;
                    changePlan.ImplementationPlanStatus = !string.IsNullOrWhiteSpace(changePlan.ImplementationPlanDetails) ? PlanElementStatus.Provided : PlanElementStatus.NotProvided;
                    break;
                case AssignmentType.TestPlan:
                    changePlan.TestingPlanAssignedOn = new DateTime();
                    changePlan.TestingPlanAssignedTo = null;
                    changePlan.TestingPlanStatus = !string.IsNullOrWhiteSpace(changePlan.TestingPlanDetails) ? PlanElementStatus.Provided : PlanElementStatus.NotProvided;
                    break;
                case AssignmentType.BackoutPlan:
                    changePlan.BackoutPlanAssignedOn = new DateTime();
                    changePlan.BackoutPlanAssignedTo = null;
                    changePlan.BackoutPlanStatus = !string.IsNullOrWhiteSpace(changePlan.BackoutPlanDetails) ? PlanElementStatus.Provided : PlanElementStatus.NotProvided;
                    break;
                case AssignmentType.Test:
                    changePlan.TestAssignedTo = null;
                    break;
            }
        }

        private static void UpdateChangePlanOnDelegationCompleted(CmAssignment assignment, ref ChangeTicket changePlan)
        {
            // Marks the matching plan Completed, sets a local completion time and copies
            // CompletedBy, which both CompleteCmAssignment overloads set before calling this.
            // There is no Test case, so completing a Test assignment only removes it from the
            // ticket's array.
            switch (assignment.AssignmentType)
            {
                case AssignmentType.ImplementationPlan:
                    changePlan.ImplementationPlanCompletedOn = DateTime.Now;
                    changePlan.ImplementationPlanStatus = PlanElementStatus.Completed;
                    changePlan.ImplementationPlanDevelopedBy = assignment.CompletedBy;
                    break;
                case AssignmentType.TestPlan:
                    changePlan.TestingPlanCompletedOn = DateTime.Now;
                    changePlan.TestingPlanStatus = PlanElementStatus.Completed;
                    changePlan.TestingPlanDevelopedBy = assignment.CompletedBy;
                    break;
                case AssignmentType.BackoutPlan:
                    changePlan.BackoutPlanCompletedOn = DateTime.Now;
                    changePlan.BackoutPlanStatus = PlanElementStatus.Completed;
                    changePlan.BackoutPlanDevelopedBy = assignment.CompletedBy;
                    break;
            }
        }
        #endregion
    }
}
