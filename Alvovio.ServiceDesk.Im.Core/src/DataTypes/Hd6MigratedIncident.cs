/*
 * Relational-mapping record stored in table ImHd6MigratedIncident. It holds a migrated incident's
 * session ID, ticket ID and ticket URL, title, description, category, priority, status, assignee,
 * last comments and resolution, plus creation, last-change and migration timestamps. Every setter
 * stores the value and then calls MarkDirty. No value is compared first, so assigning an equal
 * value also triggers MarkDirty. Validation reports no reasons.
 */
using System;
using LogicBase.Core.Messaging.Implementations;
using LogicBase.Framework;


namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
	[Serializable]
    [RelationalMappingTable("ImHd6MigratedIncident")]
    public class Hd6MigratedIncident : AbstractRelationalMappingObject
    {
        private string sessionId;
        private string assignedTo;
        /// <summary>
        /// DateTime is a value type, so an unset date holds DateTime.MinValue rather than null.
        /// </summary>
        private DateTime dateCreated;
        private string description;
        /// <summary>
        /// The field and property are spelled LastComents, but the mapped column is LastComments;
        /// anything querying the table must use the column's spelling.
        /// </summary>
        private string lastComents;
        private DateTime lastDateChanged;
        private DateTime migratedDate; 
        private string priority; 
        private string status; 
        private string title; 
        private string ticketId; 
        private string urlToTicket; 
        private string category; 
        private string resolution;


        [RelationalMappingField("SessionId")]
        public string SessionId
        {
            get { return sessionId; }
            set { sessionId = value; MarkDirty(); }
        }

        [RelationalMappingField("AssignedTo")]
        public string AssignedTo
        {
            get { return assignedTo; }
            set { assignedTo = value; MarkDirty(); }
        }

        [RelationalMappingField("DateCreated")]
        public DateTime DateCreated
        {
            get { return dateCreated; }
            set { dateCreated = value; MarkDirty(); }
        }

        /// <summary>
        /// Description, LastComments and Resolution are mapped to nvarchar(max). Title is mapped to
        /// nvarchar(1024), so a longer title does not fit its column.
        /// </summary>
        [RelationalMappingField("Description", "nvarchar(max)")]
        public string Description
        {
            get { return description; }
            set { description = value; MarkDirty(); }
        }

        [RelationalMappingField("LastComments", "nvarchar(max)")]
        public string LastComents
        {
            get { return lastComents; }
            set { lastComents = value; MarkDirty(); }
        }

        [RelationalMappingField("LastDateChanged")]
        public DateTime LastDateChanged
        {
            get { return lastDateChanged; }
            set { lastDateChanged = value; MarkDirty(); }
        }

        [RelationalMappingField("MigratedDate")]
        public DateTime MigratedDate
        {
            get { return migratedDate; }
            set { migratedDate = value; MarkDirty(); }
        }

        [RelationalMappingField("Priority")]
        public string Priority
        {
            get { return priority; }
            set { priority = value; MarkDirty(); }
        }

        [RelationalMappingField("Status")]
        public string Status
        {
            get { return status; }
            set { status = value; MarkDirty(); }
        }

        [RelationalMappingField("Title", "nvarchar(1024)")]
        public string Title
        {
            get { return title; }
            set { title = value; MarkDirty(); }
        }

        [RelationalMappingField("TicketId")]
        public string TicketId
        {
            get { return ticketId; }
            set { ticketId = value; MarkDirty(); }
        }

        [RelationalMappingField("UrlToTicket")]
        public string UrlToTicket
        {
            get { return urlToTicket; }
            set { urlToTicket = value; MarkDirty(); }
        }

        [RelationalMappingField("Category")]
        public string Category
        {
            get { return category; }
            set { category = value; MarkDirty(); }
        }

        [RelationalMappingField("Resolution", "nvarchar(max)")]
        public string Resolution
        {
            get { return resolution; }
            set { resolution = value; MarkDirty(); }
        }

        /// <summary>
        /// Returns an empty array, so no field, including SessionId or TicketId, is checked for
        /// null or empty values.
        /// </summary>
        protected override InvalidReason[] RunValidation()
        {
            return new InvalidReason[0];
        }
    }
}
