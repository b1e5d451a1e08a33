/*
 * Holds a reusable set of incident values that a ticket can be prefilled from, stored by the
 * relational mapping base class in the ImIncidentTemplate table. Scalar properties map one-to-one
 * to named columns through RelationalMappingField, while the six array properties name
 * RelationalMappingXmlSerializedFieldConverter as their converter instead. Every property is a
 * plain get/set over a private field with no checks, and RunValidation reports nothing, so any mix
 * of values, nulls included, is accepted. IncidentTicket.ApplyTemplate reads only TemplateName,
 * Impact, Urgency, IncidentDescription, IncidentName and Priority from it, so the classification,
 * location and array values are not copied by that method.
 */
using System;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble.ReportingStorageGateway;
using LogicBase.Core.Messaging.Implementations;
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
    /// <summary>
    /// The class-level attributes bind the type to the ImIncidentTemplate table and mark it
    /// Serializable, so every field, the arrays included, takes part in runtime serialization.
    /// </summary>
    [RelationalMappingTable("ImIncidentTemplate")]
    [Serializable]
    public class IncidentTemplate : AbstractRelationalMappingObject
    {
        /// <summary>
        /// Template metadata: who made it, when, and whether it is shared. Nothing in this class
        /// assigns _createdOn, so it stays DateTime.MinValue until a caller sets CreatedOn.
        /// </summary>
        private string _templateName;
        private string _templateDescription;
        private string _createdBy;
        private DateTime _createdOn;
        private bool _shared;

        /// <summary>
        /// These values mirror same-named properties on IncidentTicket, and the ones that
        /// ApplyTemplate copies onto a ticket come from this group.
        /// </summary>
        private string _incidentName;
        private string _incidentDescription;
        private string _incidentType;
        private string _impact;
        private string _urgency;
        private string _priority;

        /// <summary>
        /// Classification values. The ticket has matching properties, but ApplyTemplate leaves them
        /// untouched, so they reach a ticket only if a caller copies them.
        /// </summary>
        private string _classificationHardwareType;
        private string _classificationSoftwareType;
        private string _classificationHardwareManufacturer;
        private string _classificationSoftwareManufacturer;
        private string _classificationSystemType;
        private string _classificationOS;
        private string _incidentGrouping;
        private string _classification;

        /// <summary>
        /// Location and department are each kept as display text plus an id, in separate columns.
        /// Nothing here keeps a name and its id consistent.
        /// </summary>
        private string _affectedLocation;
        private string _affectedLocationId;
        private string _affectedDepartment;
        private string _affectedDepartmentId;

        /// <summary>
        /// Array-valued data. None of these fields has an initializer, so each array is null until
        /// assigned, unlike the arrays on IncidentTicket, which start empty.
        /// </summary>
        private ReportProcessContact[] _additionalContacts;
        private AssignmentTarget[] _assignments;
        private ReportProcessReference[] _affectedEquipment;
        private ReportProcessReference[] _relatedKbArticles;
        private ProcessListing[] _relatedProcesses;
        private FileDataType[] _attachments;

        [property: RelationalMappingField("TemplateName")]
        public string TemplateName
        {
            get { return _templateName; }
            set { _templateName = value; }
        }

        [property: RelationalMappingField("TemplateDescription")]
        public string TemplateDescription
        {
            get { return _templateDescription; }
            set { _templateDescription = value; }
        }

        [property: RelationalMappingField("CreatedBy")]
        public string CreatedBy
        {
            get { return _createdBy; }
            set { _createdBy = value; }
        }

        [property: RelationalMappingField("CreatedOn")]
        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set { _createdOn = value; }
        }

        [property: RelationalMappingField("Shared")]
        public bool Shared
        {
            get { return _shared; }
            set { _shared = value; }
        }

        [property: RelationalMappingField("IncidentName")]
        public string IncidentName
        {
            get { return _incidentName; }
            set { _incidentName = value; }
        }

        /// <summary>
        /// The second argument gives this column an explicit nvarchar(max) type. It is the only
        /// property in this class that names a column type.
        /// </summary>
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
        /// The column name here is ClassificationOs, while IncidentTicket maps its counterpart to
        /// ClassificationOS.
        /// </summary>
        [property: RelationalMappingField("ClassificationOs")]
        public string ClassificationOs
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

        [property: RelationalMappingField("Classification")]
        public string Classification
        {
            get { return _classification; }
            set { _classification = value; }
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

        /// <summary>
        /// Array properties pass a converter type instead of a column name, so storage of the array
        /// is left to RelationalMappingXmlSerializedFieldConverter rather than a named field.
        /// </summary>
        [property: RelationalMappingField(typeof(RelationalMappingXmlSerializedFieldConverter))]
        public ReportProcessContact[] AdditionalContacts
        {
            get { return _additionalContacts; }
            set { _additionalContacts = value; }
        }

        [property: RelationalMappingField(typeof(RelationalMappingXmlSerializedFieldConverter))]
        public AssignmentTarget[] Assignments
        {
            get { return _assignments; }
            set { _assignments = value; }
        }

        [property: RelationalMappingField(typeof(RelationalMappingXmlSerializedFieldConverter))]
        public ReportProcessReference[] AffectedEquipment
        {
            get { return _affectedEquipment; }
            set { _affectedEquipment = value; }
        }

        [property: RelationalMappingField(typeof(RelationalMappingXmlSerializedFieldConverter))]
        public ProcessListing[] RelatedProcesses
        {
            get { return _relatedProcesses; }
            set { _relatedProcesses = value; }
        }

        [property: RelationalMappingField(typeof(RelationalMappingXmlSerializedFieldConverter))]
        public FileDataType[] Attachments
        {
            get { return _attachments; }
            set { _attachments = value; }
        }

        [property: RelationalMappingField(typeof(RelationalMappingXmlSerializedFieldConverter))]
        public ReportProcessReference[] RelatedKbArticles
        {
            get { return _relatedKbArticles;}
            set { _relatedKbArticles = value; }
        }

        /// <summary>
        /// Returns an empty array, so validation raises no reason for any state of the template.
        /// </summary>
        protected override InvalidReason[] RunValidation()
        {
            return new InvalidReason[0];
        }
    }
}
