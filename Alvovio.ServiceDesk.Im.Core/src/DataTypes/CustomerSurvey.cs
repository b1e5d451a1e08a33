/*
 * Relational-mapping record for a customer survey, stored in table ImCustomerSurvey. Each property
 * carries a RelationalMappingField whose column name equals the property name. The properties hold
 * session and ticket identifiers for the survey and for the related incident, a ticket status, a
 * close code, a decimal score, free-text comments and four integer ratings. The setters only store
 * values, and validation reports nothing.
 */
using System;

using LogicBase.Core.Messaging.Implementations;
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
    [Serializable]
    [RelationalMappingTable("ImCustomerSurvey")]
    public class CustomerSurvey : AbstractRelationalMappingObject
    {
        /// <summary>
        /// The numeric fields are 0 until set: Score is decimal, while the four ratings are int.
        /// </summary>
        private decimal _score;
        private string _comments;
        private string _sessionId;
        private string _ticketNumber;
        private string _incidentSessionId;
        private string _incidentTicketNumber;
        private string _ticketStatus;
        private SurveyCloseCode _closeCode;
        private int _overallQuality;
        private int _qualityOfDiagnosis;
        private int _qualityOfSolution;
        private int _speedOfService;

        [RelationalMappingField("SessionId")]
        public string SessionId
        {
            get { return _sessionId; }
            set { _sessionId = value; }
        }

        [RelationalMappingField("TicketNumber")]
        public string TicketNumber
        {
            get { return _ticketNumber; }
            set { _ticketNumber = value; }
        }

        [RelationalMappingField("IncidentTicketNumber")]
        public string IncidentTicketNumber
        {
            get { return _incidentTicketNumber; }
            set { _incidentTicketNumber = value; }
        }

        [RelationalMappingField("TicketStatus")]
        public string TicketStatus
        {
            get { return _ticketStatus; }
            set { _ticketStatus = value; }
        }

        [RelationalMappingField("CloseCode")]
        public SurveyCloseCode CloseCode
        {
            get { return _closeCode; }
            set { _closeCode = value; }
        }

        [RelationalMappingField("Score")]
        public decimal Score
        {
            get { return _score; }
            set { _score = value; }
        }

        /// <summary>
        /// Comments is the only column in this class given an explicit type, nvarchar(max), so its
        /// length is not capped by a sized column.
        /// </summary>
        [RelationalMappingField("Comments", "nvarchar(max)")]
        public string Comments
        {
            get { return _comments; }
            set { _comments = value; }
        }
        [RelationalMappingField("IncidentSessionId")]
        public string IncidentSessionId
        {
            get { return _incidentSessionId; }
            set { _incidentSessionId = value; }
        }
        [RelationalMappingField("OverallQuality")]
        public int OverallQuality
        {
            get { return _overallQuality; }
            set { _overallQuality = value; }
        }
        [RelationalMappingField("QualityOfDiagnosis")]
        public int QualityOfDiagnosis
        {
            get { return _qualityOfDiagnosis; }
            set { _qualityOfDiagnosis = value; }
        }
        [RelationalMappingField("QualityOfSolution")]
        public int QualityOfSolution
        {
            get { return _qualityOfSolution; }
            set { _qualityOfSolution = value; }
        }
        [RelationalMappingField("SpeedOfService")]
        public int SpeedOfService
        {
            get { return _speedOfService; }
            set { _speedOfService = value; }
        }

        /// <summary>
        /// Returns an empty array, so no invalid reason is reported for any field values, including
        /// null ticket numbers or zero ratings.
        /// </summary>
        protected override InvalidReason[] RunValidation()
        {
            return new InvalidReason[0];
        }
    }
}
