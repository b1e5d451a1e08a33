/*
 * Represents one incident ticket stored in the ImIncidentTicket table. It holds process and
 * session links, task ids, affected user and location, priority values, queue assignment,
 * resolution details and classification values. CurrentTask selects which of the four stored task
 * ids CurrentTaskId returns, so whoever updates the task ids must keep that enum in step with
 * them. Setting CurrentlyAssignedQueue also refreshes CurrentlyAssignedQueueName, which keeps a
 * copy of the name beside the queue link. ApplyTemplate copies a fixed subset of an
 * IncidentTemplate onto the ticket. ProcessListing, declared alongside, is a plain serializable
 * record used by the template's RelatedProcesses.
 */
using System;
using LogicBase.Core.Messaging.Implementations;
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
    /// <summary>
    /// Several properties carry no mapping attribute: AffectedUserNotes, CurrentTaskId and the
    /// three Cached arrays. No column is named for them anywhere in this class.
    /// </summary>
    [RelationalMappingTable("ImIncidentTicket")]
    [Serializable]
    public class IncidentTicket : AbstractRelationalMappingObject
    {

        /// <summary>
        /// These identifiers link the ticket to its process and session. Of them, only SessionId
        /// also declares an index.
        /// </summary>
        private string _processId;
        private string _sessionId;
        private string _reportProcessId;
        private string _documentCategoryId;

        /// <summary>
        /// Holds one id per task kind. CurrentTaskId picks among them according to _currentTask.
        /// </summary>
        private string _workResolveTaskId;
        private string _removeFromHoldTaskId;
        private string _verifyResolutionTaskId;
        private string _waitingTaskId;

        /// <summary>
        /// Starts as None, so CurrentTaskId returns null for a new ticket until a task is recorded.
        /// </summary>
        private IncidentTask _currentTask = IncidentTask.None;

        private string _incidentName;
        private string _incidentDescription;
        private string _templateName;

        private string _submittedBy;
        private string _submittedById;
        private string _affectedUser;
        private string _affectedUserId;
        private bool _affectedUserIsVIP;
        private string _affectedUserNotes;

        private string _owner;
        private string _ticketStatus;
        private string _incidentType;
        private string _classification;

        private string _affectedLocation;
        private string _affectedLocationId;
        private string _affectedDepartment;
        private string _affectedDepartmentId;

        private string _impact;
        private string _urgency;
        private string _priority;
        /// <summary>
        /// This enum field has no initializer, so it holds the enum's zero value until set. The
        /// DateTime fields below likewise start at DateTime.MinValue.
        /// </summary>
        private IncidentRequestChannel _requestChannel;
        private string _channelDetail;
        private DateTime _requiredResolutionDateTime;
        /// <summary>
        /// The queue link and its cached name. The CurrentlyAssignedQueue setter writes the name,
        /// but the name can also be set on its own, and doing so does not change the queue.
        /// </summary>
        private ServiceQueue _currentlyAssignedQueue;
        private string _currentlyAssignedQueueName;
       

        private bool _resolvedImmediately;

        private string _resolution;
        private DateTime _resolutionDate;
        private string _closeCode;

        private string _resolvedBy;

        private string _appliedTemplateName;
        private string _subtaskTemplateName;

        /// <summary>
        /// These arrays start empty rather than null, so reading them on a new ticket gives a
        /// zero-length array. The setters still accept null.
        /// </summary>
        private SubTaskAssignment[] _subtaskAssignments = new SubTaskAssignment[0];

        private ImRelatedAssets[] _cachedEquipment = new ImRelatedAssets[0];

        private ImRelatedBusinessServices[] _cachedRelatedBusinessServices = new ImRelatedBusinessServices[0];

        private ImRelatedProcessContacts[] _cachedAdditionalContacts = new ImRelatedProcessContacts[0];
        
        #region Classification Values

        private string _classificationHardwareType;
        private string _classificationSoftwareType;
        private string _classificationHardwareManufacturer;
        private string _classificationSoftwareManufacturer;
        private string _classificationSystemType;
        private string _classificationOS;
        private string _incidentGrouping;
        #endregion

        [property: RelationalMappingField("ProcessId")]
        public string ProcessId
        {
            get { return _processId; }
            set { _processId = value; }
        }

        /// <summary>
        /// Declares an index named SessionIDIndex as well as the column mapping. It is the only
        /// indexed property in this class.
        /// </summary>
        [property: RelationalMappingFieldIndex("SessionIDIndex", false)]
        [property: RelationalMappingField("SessionId")]
        public string SessionId
        {
            get { return _sessionId; }
            set { _sessionId = value; }
        }

        [property: RelationalMappingField("ReportProcessId")]
        public string ReportProcessId
        {
            get { return _reportProcessId; }
            set { _reportProcessId = value; }
        }

        [property: RelationalMappingField("DocumentCategoryId")]
        public string DocumentCategoryId
        {
            get { return _documentCategoryId; }
            set { _documentCategoryId = value; }
        }

        // Id's for cross referencing task instances.

        [property: RelationalMappingField("WorkResolveTaskId")]
        public string WorkResolveTaskId
        {
            get { return _workResolveTaskId; }
            set { _workResolveTaskId = value; }
        }

        [property: RelationalMappingField("RemoveFromHoldTaskId")]
        public string RemoveFromHoldTaskId
        {
            get { return _removeFromHoldTaskId; }
            set { _removeFromHoldTaskId = value; }
        }

        [property: RelationalMappingField("VerifyResolutionTaskId")]
        public string VerifyResolutionTaskId
        {
            get { return _verifyResolutionTaskId; }
            set { _verifyResolutionTaskId = value; }
        }

        [property: RelationalMappingField("WaitingTaskId")]
        public string WaitingTaskId
        {
            get { return _waitingTaskId; }
            set { _waitingTaskId = value; }
        }

        [property: RelationalMappingField("CurrentTask")]
        public IncidentTask CurrentTask
        {
            get { return _currentTask; }
            set { _currentTask = value; }
        }

        /// <summary>
        /// A derived value with no mapping attribute: it returns the id field that matches
        /// CurrentTask, so CurrentTask == Waiting returns WaitingTaskId. None, and any value
        /// without a case, falls to default and yields null.
        /// </summary>
        public string CurrentTaskId
        {
            get
            {                
                switch (CurrentTask)
                {
                    case IncidentTask.WorkResolve:
                        return WorkResolveTaskId;

                    case IncidentTask.RemoveFromHold:
                        return RemoveFromHoldTaskId;

                    case IncidentTask.VerifyResolution:
                        return VerifyResolutionTaskId;

                    case IncidentTask.Waiting:
                        return WaitingTaskId;

                    default:
                        return null;
                }
            }
        }

        [property: RelationalMappingField("IncidentName")]
        public string IncidentName
        {
            get { return _incidentName; }
            set { _incidentName = value; }
        }

        [property: RelationalMappingField("IncidentDescription", "nvarchar(max)")]
        public string IncidentDescription
        {
            get { return _incidentDescription; }
            set { _incidentDescription = value; }
        }

        [property: RelationalMappingField("IncidentType")]
        public string IncidentType
        {
            get { return _incidentType; }
            set { _incidentType = value; }
        }

        [property: RelationalMappingField("Classification")]
        public string Classification
        {
            get { return _classification; }
            set { _classification = value; }
        }

        [property: RelationalMappingField("SubmittedBy")]
        public string SubmittedBy
        {
            get { return _submittedBy; }
            set { _submittedBy = value; }
        }

        [property: RelationalMappingField("SubmittedById")]
        public string SubmittedById
        {
            get { return _submittedById; }
            set { _submittedById = value; }
        }

        [property: RelationalMappingField("AffectedUser")]
        public string AffectedUser
        {
            get { return _affectedUser; }
            set { _affectedUser = value; }
        }

        [property: RelationalMappingField("AffectedUserId")]
        public string AffectedUserId
        {
            get { return _affectedUserId; }
            set { _affectedUserId = value; }
        }

        [property: RelationalMappingField("AffectedUserIsVIP")]
        public bool AffectedUserIsVIP
        {
            get { return _affectedUserIsVIP; }
            set { _affectedUserIsVIP = value; }
        }

        /// <summary>
        /// Unlike the properties around it, this one has no RelationalMappingField attribute.
        /// </summary>
        public string AffectedUserNotes
        {
            get { return _affectedUserNotes; }
            set { _affectedUserNotes = value; }
        }

        [property: RelationalMappingField("AffectedLocation")]
        public string AffectedLocation
        {
            get { return _affectedLocation; }
            set { _affectedLocation = value; }
        }

        [property: RelationalMappingField("AffectedLocationId")]
        public string AffectedLocationId
        {
            get { return _affectedLocationId; }
            set { _affectedLocationId = value; }
        }

        [property: RelationalMappingField("AffectedDepartment")]
        public string AffectedDepartment
        {
            get { return _affectedDepartment; }
            set { _affectedDepartment = value; }
        }

        [property: RelationalMappingField("AffectedDepartmentId")]
        public string AffectedDepartmentId
        {
            get { return _affectedDepartmentId; }
            set { _affectedDepartmentId = value; }
        }

        [property: RelationalMappingField("Impact")]
        public string Impact
        {
            get { return _impact; }
            set { _impact = value; }
        }

        [property: RelationalMappingField("Urgency")]
        public string Urgency
        {
            get { return _urgency; }
            set { _urgency = value; }
        }

        [property: RelationalMappingField("Priority")]
        public string Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        [property: RelationalMappingField("RequestChannel")]
        public IncidentRequestChannel RequestChannel
        {
            get { return _requestChannel; }
            set { _requestChannel = value; }
        }

        [property: RelationalMappingField("ChannelDetail")]
        public string ChannelDetail
        {
            get { return _channelDetail; }
            set { _channelDetail = value; }
        }

        [property: RelationalMappingField("RequiredResolutionDateTime")]
        public DateTime RequiredResolutionDateTime
        {
            get { return _requiredResolutionDateTime; }
            set { _requiredResolutionDateTime = value; }
        }

        [property: RelationalMappingField("AppliedTemplateName")]
        public string AppliedTemplateName
        {
            get { return _appliedTemplateName; }
            set { _appliedTemplateName = value; }
        }

        /// <summary>
        /// Mapped as an owned key relationship through CurrentlyAssignedQueueId rather than as a
        /// plain field.
        /// </summary>
        [property: RelationalMappingOwnedKeyRelationship("CurrentlyAssignedQueueId", false)]
        public ServiceQueue CurrentlyAssignedQueue
        {
            get { return _currentlyAssignedQueue; }
            // Also stores the queue's name so the mapped CurrentlyAssignedQueueName column follows
            // the link, and a null queue gives string.Empty rather than null. The cast to object
            // makes the null test a reference comparison, so any == operator that ServiceQueue
            // defines is bypassed.
            set { _currentlyAssignedQueue = value; CurrentlyAssignedQueueName = (object)value == null ? string.Empty : value.QueueName; }
        }

        [property: RelationalMappingField("CurrentlyAssignedQueueName")]
        public string CurrentlyAssignedQueueName
        {
            get { return _currentlyAssignedQueueName; }
            set { _currentlyAssignedQueueName = value; }
        }

        [property: RelationalMappingField("Owner")]
        public string Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        [property: RelationalMappingField("ResolvedImmediately")]
        public bool ResolvedImmediately
        {
            get { return _resolvedImmediately; }
            set { _resolvedImmediately = value; }
        }

        [property: RelationalMappingField("ResolvedBy")]
        public string ResolvedBy
        {
            get { return _resolvedBy; }
            set { _resolvedBy = value; }
        }

        [property: RelationalMappingField("Resolution", "nvarchar(max)")]
        public string Resolution
        {
            get { return _resolution; }
            set { _resolution = value; }
        }

        [property: RelationalMappingField("ResolutionDate")]
        public DateTime ResolutionDate
        {
            get { return _resolutionDate; }
            set { _resolutionDate = value; }
        }

        [property: RelationalMappingField("CloseCode")]
        public string CloseCode
        {
            get { return _closeCode; }
            set { _closeCode = value; }
        }

        [property: RelationalMappingField("TicketStatus")]
        public string TicketStatus
        {
            get { return _ticketStatus; }
            set { _ticketStatus = value; }
        }

        [property: RelationalMappingField("TemplateName")]
        public string TemplateName
        {
            get { return _templateName; }
            set { _templateName = value; }
        }

        /// <summary>
        /// Mapped as a non-owned key relationship on IncidentTicketId, unlike the owned
        /// relationship used for the queue.
        /// </summary>
        [property: RelationalMappingNonOwnedKeyRelationship("IncidentTicketId", true)]
        public SubTaskAssignment[] SubtaskAssignments
        {
            get { return _subtaskAssignments; }
            set { _subtaskAssignments = value; }
        }


        [property: RelationalMappingField("ClassificationHardwareType")]
        public string ClassificationHardwareType
        {
            get { return _classificationHardwareType; }
            set { _classificationHardwareType = value; }
        }

        [property: RelationalMappingField("ClassificationSoftwareType")]
        public string ClassificationSoftwareType
        {
            get { return _classificationSoftwareType; }
            set { _classificationSoftwareType = value; }
        }

        [property: RelationalMappingField("ClassificationHardwareManufacturer")]
        public string ClassificationHardwareManufacturer
        {
            get { return _classificationHardwareManufacturer; }
            set { _classificationHardwareManufacturer = value; }
        }

        [property: RelationalMappingField("ClassificationSoftwareManufacturer")]
        public string ClassificationSoftwareManufacturer
        {
            get { return _classificationSoftwareManufacturer; }
            set { _classificationSoftwareManufacturer = value; }
        }

        [property: RelationalMappingField("ClassificationSystemType")]
        public string ClassificationSystemType
        {
            get { return _classificationSystemType; }
            set { _classificationSystemType = value; }
        }

        /// <summary>
        /// The column name ClassificationOS differs in case from the template's ClassificationOs.
        /// ApplyTemplate does not copy this value either way.
        /// </summary>
        [property: RelationalMappingField("ClassificationOS")]
        public string ClassificationOS
        {
            get { return _classificationOS; }
            set { _classificationOS = value; }
        }

        [property: RelationalMappingField("IncidentGrouping")]
        public string IncidentGrouping
        {
            get { return _incidentGrouping; }
            set { _incidentGrouping = value; }
        }

        [property: RelationalMappingField("SubtaskTemplateName")]
        public string SubtaskTemplateName
        {
            get { return _subtaskTemplateName; }
            set { _subtaskTemplateName = value; }
        }

        /// <summary>
        /// The three Cached arrays have no mapping attribute, and their contents are only what
        /// callers assign.
        /// </summary>
        public ImRelatedAssets[] CachedEquipment
        {
            get { return _cachedEquipment; }
            set { _cachedEquipment = value; }
        }

        public ImRelatedBusinessServices[] CachedRelatedBusinessServices { get { return _cachedRelatedBusinessServices; } set { _cachedRelatedBusinessServices = value; } }

        public ImRelatedProcessContacts[] CachedAdditionalContacts { get { return _cachedAdditionalContacts; } set { _cachedAdditionalContacts = value; } }

        /// <summary>
        /// Always returns an empty array, so no InvalidReason is ever reported for a ticket.
        /// </summary>
        protected override InvalidReason[] RunValidation()
        {
            return new InvalidReason[0];
        }

        /// <summary>
        /// Records the template's name, then copies its core fields. Ticket values are overwritten
        /// even when the template's value is null, and a null template throws
        /// NullReferenceException on the first line. AppliedTemplateName and SubtaskTemplateName
        /// are not set here.
        /// </summary>
        public void ApplyTemplate(IncidentTemplate template)
        {
            TemplateName = template.TemplateName;
            MapDataFromTemplate(template);
        }

        /// <summary>
        /// Copies only Impact, Urgency, IncidentDescription, IncidentName and Priority.
        /// Classification, location, department and the template's arrays keep whatever values the
        /// ticket already had.
        /// </summary>
        private void MapDataFromTemplate(IncidentTemplate template)
        {
            Impact = template.Impact;
            Urgency = template.Urgency;
            IncidentDescription = template.IncidentDescription;
            IncidentName = template.IncidentName;
            Priority = template.Priority;           
        }
    }

    /// <summary>
    /// A plain serializable data holder with no mapping attributes. Its four fields start null.
    /// </summary>
    [Serializable()]
    public class ProcessListing
    {
        private string processID = null;
        private string trackingID = null;
        private string title = null;
        private string description = null;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string ProcessID
        {
            get { return processID; }
            set { processID = value; }
        }

        public string TrackingID
        {
            get { return trackingID; }
            set { trackingID = value; }
        }
    }
}
