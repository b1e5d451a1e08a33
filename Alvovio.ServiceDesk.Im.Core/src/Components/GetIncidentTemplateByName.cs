/*
 * Looks up an incident template by its name and stores it in a workflow variable. DoRun receives
 * an IncidentManagementDataService, resolves TemplateName against the current data, asks the
 * service for the template and writes the result under the name held in TemplateVariable.
 * GetAddedData declares that variable as an IncidentTemplate so later components can bind to it.
 * WriteToStream and ReadFromStream save and restore the two settings by key, after the base state.
 */
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Data.Routing.XPath;
using LogicBase.Framework;
using System.ComponentModel;
using System.Collections.Generic;
using Alvovio.Workflow.Core;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Get Incident Template By Name")]
    public class GetIncidentTemplateByName : IncidentProcessComponent
    {
        [VariableType(typeof(string))]
        [Category("Input")]
        public VariableOrValueDataType TemplateName
        {
            get { return _templateName; }
            set { _templateName = value; }
        }

        /// <summary>
        /// Starts as an empty string-typed value; DoRun reads it through GetString, so it may hold
        /// a literal name or a bound variable.
        /// </summary>
        private VariableOrValueDataType _templateName = new VariableOrValueDataType(typeof(string));

        /// <summary>
        /// Gets or sets the set variable.
        /// </summary>
        /// <value>The set variable.</value>
        [VariableType(typeof(IncidentTemplate), false, true)]
        [Category("Output")]
        public string TemplateVariable
        {
            get { return _templateVariable; }
            set { _templateVariable = value; }
        }
        /// <summary>
        /// Default output variable name; changing it changes the key that DoRun writes and
        /// GetAddedData declares.
        /// </summary>
        private string _templateVariable = "TemplateObject";

        /// <summary>
        /// Does the run.
        /// </summary>
        /// <param name="imDataService">The im data service.</param>
        /// <param name="data">The data.</param>
        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            string templateName = TemplateName.GetString(data);
            // The service's result is stored without any check, so the variable holds exactly what
            // the lookup returns for this name.
            data[TemplateVariable] = imDataService.GetIncidentTemplateByName(templateName);
        }

        public override DataDefinition[] GetAddedData()
        {
            // Copies the base's declarations first, so the template variable is added to them
            // rather than replacing them.
            return new List<DataDefinition>(base.GetAddedData())
            {
                new DataDefinition(TemplateVariable,typeof(IncidentTemplate))
            }.ToArray();
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);

            // These keys must match the ones ReadFromStream reads; the base writes its state first
            // and reads it first, so the order must stay the same in both methods.
            info.AddValue("TemplateName", TemplateName);
            info.AddValue("TemplateVariable", TemplateVariable);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);

            TemplateName = info.GetValue<VariableOrValueDataType>("TemplateName");
            TemplateVariable = info.GetString("TemplateVariable");
        }
    }
}
