using Alvovio.ServiceDesk.Im.Core.DataTypes;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Data.Routing.XPath;
using LogicBase.Framework;
using System.ComponentModel;
using Alvovio.Workflow.Core;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    /// <summary>
    /// Looks up one customer survey by its workflow tracking id and stores the result under
    /// SurveyTicketVariable for later steps.
    /// </summary>
    [ComponentName("Get Customer Survey Ticket By Session ID")]
    public class GetCustomerSurveyTicketBySessionIdComponent : CustomerSurveyProcessComponent, ISinglePathDataAdded
    {
        private VariableOrValueDataType _workflowTrackingId = new VariableOrValueDataType(typeof(string));
        private string _surveyTicketVariable = "CustomerSurveyTicket"; 

        /// <summary>
        /// The workflow tracking id (session id) of the survey ticket to get.
        /// A value that can be a literal or a variable.
        /// You can bind a variable to the component by binding the property with the name
        /// and a '$' sign. For instance, $SelectVariable
        /// </summary>
        [VariableType(typeof(string))]
        [Category("Input")]
        [DisplayName("Workflow Tracking Id (Session Id)")]
        public VariableOrValueDataType WorkflowTrackingId
        {
            get { return _workflowTrackingId; }
            set { _workflowTrackingId = value; }
        }
        /// <summary>
        /// The variable name where the CustomerSurvey object will be held.
        /// </summary>
        [VariableType(typeof(CustomerSurvey), false, true)]
        [Category("Output")]
        public string SurveyTicketVariable
        {
            get { return _surveyTicketVariable; }
            set { _surveyTicketVariable = value; }
        }

        public override void DoRun(CustomerSurveyDataService surveyDataService, IData data)
        {
            // The id is resolved against the current data each run, so a bound variable gives its
            // present value.
            string sessionId = WorkflowTrackingId.GetString(data);
            // Whatever the service returns is stored as is; nothing here checks for a missing
            // survey.
            data[SurveyTicketVariable] = surveyDataService.GetCustomerSurveyTicketBySessionId(sessionId);
        }

        /// <summary>
        /// Declares the output variable to the designer so that later steps can bind to it; the
        /// name must match the one written in DoRun.
        /// </summary>
        public DataDefinition[] GetAddedData()
        {
            return new[] { new DataDefinition(SurveyTicketVariable, typeof(CustomerSurvey)) };
        }

        /// <summary>
        /// Keys written here must match those read in ReadFromStream, and the base call keeps the
        /// shared settings.
        /// </summary>
        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);

            info.AddValue("WorkflowTrackingId", WorkflowTrackingId);
            info.AddValue("SurveyTicketVariable", SurveyTicketVariable);
        }

        /// <summary>
        /// Reads the values in the same order and under the same keys as WriteToStream; renaming a
        /// key breaks components that were saved earlier.
        /// </summary>
        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);

            WorkflowTrackingId = info.GetValue<VariableOrValueDataType>("WorkflowTrackingId");
            SurveyTicketVariable = info.GetString("SurveyTicketVariable");
        }
    }
}
