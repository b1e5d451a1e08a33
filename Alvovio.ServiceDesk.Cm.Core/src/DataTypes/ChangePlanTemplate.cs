using System;
using LogicBase.Core.Messaging.Implementations;
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Cm.Core.DataTypes
{

    /// <summary>
    /// Because of the data structure we must define quite a bit of redunant informationn. To define the configuration of our AbstractRelationalMappingObject we include 
    /// a RelationalMappingTable attribute at the class level. This informs the architecture to map each class instance to an entry in the CmChangePlanTemplate table. Next we must define
    /// which object properties get mapped to which database fields. Since no simple mapping (direct 1:1 of type) exists between the database and object we must do 
    /// so explicitly by using the RelationalMappingField attribute for eash public property when mapping. For properties with no attribute defined no mapping occurs.
    /// </summary>
    [Serializable]
    [RelationalMappingTable("CmChangePlanTemplate")]
    public class ChangePlanTemplate : AbstractRelationalMappingObject
    {
        /// <summary>
        /// Unset strings stay null, apart from the three plan-detail fields, which start as empty
        /// strings.
        /// </summary>
        private string _templateName;
        private string _templateDescription;
        private string _templateCreatedBy;
        /// <summary>
        /// Unset dates stay DateTime.MinValue (0001-01-01), which an SQL datetime column cannot
        /// hold.
        /// </summary>
        private DateTime _templateCreatedOn;
        private string _templateModifiedBy;
        private DateTime _templateModifiedOn;
        /// <summary>
        /// Risk and cost values are stored as strings, so no numeric range is enforced.
        /// </summary>
        private string _riskScore;
        private string _riskAssessment;
        private string _costOfImplementing;
        private string _costOfNotImplementing;
        /// <summary>
        /// The plan details start empty, not null, and map to nTEXT columns.
        /// </summary>
        private string _implementationPlanDetails = string.Empty;
        private string _testingPlanDetails = string.Empty;
        private string _backoutPlanDetails = string.Empty;

        [RelationalMappingField("TemplateName")]
        public string TemplateName
        {
            get { return _templateName; }
            set { _templateName = value; }
        }

        /// <summary>
        /// Long free-text fields use nTEXT; the other fields use the mapper's default column type.
        /// </summary>
        [RelationalMappingField("TemplateDescription", "nTEXT")]
        public string TemplateDescription
        {
            get { return _templateDescription; }
            set { _templateDescription = value; }
        }

        [RelationalMappingField("TemplateCreatedBy")]
        public string TemplateCreatedBy
        {
            get { return _templateCreatedBy; }
            set { _templateCreatedBy = value; }
        }

        [RelationalMappingField("TemplateCreatedOn")]
        public DateTime TemplateCreatedOn
        {
            get { return _templateCreatedOn; }
            set { _templateCreatedOn = value; }
        }

        [RelationalMappingField("TemplateModifiedBy")]
        public string TemplateModifiedBy
        {
            get { return _templateModifiedBy; }
            set { _templateModifiedBy = value; }
        }

        [RelationalMappingField("TemplateModifiedOn")]
        public DateTime TemplateModifiedOn
        {
            get { return _templateModifiedOn; }
            set { _templateModifiedOn = value; }
        }

        [RelationalMappingField("RiskScore")]
        public string RiskScore
        {
            get { return _riskScore; }
            set { _riskScore = value; }
        }

        [RelationalMappingField("RiskAssessment")]
        public string RiskAssessment
        {
            get { return _riskAssessment; }
            set { _riskAssessment = value; }
        }

        [RelationalMappingField("CostOfImplementing")]
        public string CostOfImplementing
        {
            get { return _costOfImplementing; }
            set { _costOfImplementing = value; }
        }

        [RelationalMappingField("CostOfNotImplementing")]
        public string CostOfNotImplementing
        {
            get { return _costOfNotImplementing; }
            set { _costOfNotImplementing = value; }
        }

        [RelationalMappingField("ImplementationPlanDetails", "nTEXT")]
        public string ImplementationPlanDetails
        {
            get { return _implementationPlanDetails; }
            set { _implementationPlanDetails = value; }
        }

        [RelationalMappingField("TestingPlanDetails", "nTEXT")]
        public string TestingPlanDetails
        {
            get { return _testingPlanDetails; }
            set { _testingPlanDetails = value; }
        }

        [RelationalMappingField("BackoutPlanDetails", "nTEXT")]
        public string BackoutPlanDetails
        {
            get { return _backoutPlanDetails; }
            set { _backoutPlanDetails = value; }
        }


        /// <summary>
        /// No validation: names and dates may be empty or default.
        /// </summary>
        protected override InvalidReason[] RunValidation()
        {
            return new InvalidReason[0];
        }
    }
}
