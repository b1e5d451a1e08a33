/*
 * Records an incoming remediation request in the RemediationRequest table, linking an external
 * submitter and its callback details to an incident process and that process's workflow tracking
 * id. Each mapped setter stores the value and then calls the inherited MarkDirty, so every change
 * made through those properties goes through that call. IncidentCloseCode is the exception: it has
 * no mapping attribute, and its setter does not call MarkDirty. A new request starts with IsActive
 * true and DateReceived at DateTime.MinValue until set.
 */
using System;
using LogicBase.Core.Messaging.Implementations;
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
    [RelationalMappingTable("RemediationRequest")]
    [Serializable]
    public class RemediationRequest : AbstractRelationalMappingObject
    {
        private string sessionId;
        private string incidentProcessId;
        private string incidentWorkflowTrackingId;
        private string submittingContact;
        private string submittingSystem;
        private string externalReferenceId;
        private string urlToCallback;
        private string callbackMethod;
        private DateTime dateReceived;
        /// <summary>
        /// Defaults to true, so a request is active from construction until IsActive is set to
        /// false.
        /// </summary>
        private bool isActive = true;
        private string incidentCloseCode;

        [property: RelationalMappingField("SessionId")]
        public string SessionId
        {
            get { return sessionId; }
            set
            {
                sessionId = value;
                // Runs after the assignment even when the new value equals the old one, because no
                // comparison is made; every other mapped setter follows the same pattern.
                MarkDirty();
            }
        }

        [property: RelationalMappingField("IncidentProcessId")]
        public string IncidentProcessId
        {
            get { return incidentProcessId; }
            set
            {
                incidentProcessId = value;
                MarkDirty();
            }
        }
        [property: RelationalMappingField("IncidentWorkflowTrackingId")]
        public string IncidentWorkflowTrackingId
        {
            get { return incidentWorkflowTrackingId; }
            set
            {
                incidentWorkflowTrackingId = value;
                MarkDirty();
            }
        }

        [property: RelationalMappingField("SubmittingContact")]
        public string SubmittingContact
        {
            get { return submittingContact; }
            set
            {
                submittingContact = value;
                MarkDirty();
            }
        }

        [property: RelationalMappingField("SubmittingSystem")]
        public string SubmittingSystem
        {
            get { return submittingSystem; }
            set
            {
                submittingSystem = value;
                MarkDirty();
            }
        }

        [property: RelationalMappingField("ExternalReferenceId")]
        public string ExternalReferenceId
        {
            get { return externalReferenceId; }
            set
            {
                externalReferenceId = value;
                MarkDirty();
            }
        }

        [property: RelationalMappingField("UrlToCallback")]
        public string UrlToCallback
        {
            get { return urlToCallback; }
            set
            {
                urlToCallback = value;
                MarkDirty();
            }
        }

        [property: RelationalMappingField("CallbackMethod")]
        public string CallbackMethod
        {
            get { return callbackMethod; }
            set
            {
                callbackMethod = value;
                MarkDirty();
            }
        }

        [property: RelationalMappingField("DateReceived")]
        public DateTime DateReceived
        {
            get { return dateReceived; }
            set
            {
                dateReceived = value;
                MarkDirty();
            }
        }

        [property: RelationalMappingField("IsActive")]
        public Boolean IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                MarkDirty();
            }
        }
       
        /// <summary>
        /// Neither mapped nor followed by MarkDirty, so changing it does not take the same path as
        /// the other properties.
        /// </summary>
        public string IncidentCloseCode
        {
            get { return incidentCloseCode; }
            set { incidentCloseCode = value; }
        }

        /// <summary>
        /// Returns an empty result, so this class's validation rejects no combination of values.
        /// </summary>
        protected override InvalidReason[] RunValidation()
        {
            return new InvalidReason[0];
        }
    }
}
