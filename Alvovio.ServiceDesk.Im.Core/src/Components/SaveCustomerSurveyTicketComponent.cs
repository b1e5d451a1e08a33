/*
 * Workflow component that reads a customer survey from its single input and passes it to the
 * survey data service's CreateOrUpdateCustomerSurveyTicket. The input setting is saved in the
 * component stream under the key "SurveyTicket".
 */
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Framework;
using System.ComponentModel;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Save Customer Survey Ticket")]
    public class SaveCustomerSurveyTicketComponent : CustomerSurveyProcessComponent
    {
        private VariableOrValueDataType _surveyTicket = new VariableOrValueDataType(typeof(CustomerSurvey));

        [LogicBase.Core.VariableType(typeof(CustomerSurvey))]
        [Category("Input")]
        public VariableOrValueDataType SurveyTicket
        {
            get
            {
                return _surveyTicket;
            }
            set
            {
                _surveyTicket = value;
            }
        }

        public override void DoRun(CustomerSurveyDataService surveyDataService, IData data)
        {
            // The input may hold a variable reference or a literal value. It is resolved against
            // this run's data only at execution time.
            CustomerSurvey ticket = SurveyTicket.GetValue<CustomerSurvey>(data);
            surveyDataService.CreateOrUpdateCustomerSurveyTicket(ticket);
        }


        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            // The key written here must match the one ReadFromStream reads. Renaming it breaks
            // loading of components that were saved earlier.
            info.AddValue("SurveyTicket", SurveyTicket);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            SurveyTicket = info.GetValue<VariableOrValueDataType>("SurveyTicket");
        }
    }

}
