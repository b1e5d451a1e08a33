/*
 * Fetches a change plan template by name. The TemplateName input is resolved to a string and
 * passed to the data service's GetChangePlanTemplateByName, and the result is written to the data
 * variable named by TemplateVariable. GetAddedData declares that variable with type
 * ChangePlanTemplate, which matches the type the apply-template component takes as input.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("Get Change Plan Template By Name")]
    public class GetChangePlanTemplateByNameComponent : SimpleChangeProcessComponent
    {
        private VariableOrValueDataType _templateName = new VariableOrValueDataType(typeof(string));
        
        /// <summary>
        /// Holds the output variable's name, "TemplateObject" by default, not the template itself.
        /// </summary>
        private string _templateVariable = "TemplateObject";

        [Category("Input")]
        [VariableType(typeof(string))]
        public VariableOrValueDataType TemplateName
        {
            get { return _templateName; }
            set { _templateName = value; }
        }

        [Category("Output")]
        [VariableType(typeof(ChangePlanTemplate), false, true)]
        public string TemplateVariable
        {
            get { return _templateVariable; }
            set { _templateVariable = value; }
        }

        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            var templateName = TemplateName.GetString(data);
            data[TemplateVariable] = cmDataService.GetChangePlanTemplateByName(templateName);
        }

        /// <summary>
        /// Appends the template variable to the base class's declarations. TemplateVariable is read
        /// at call time, so renaming it also changes the declared name.
        /// </summary>
        public override DataDefinition[] GetAddedData()
        {
            return new System.Collections.Generic.List<DataDefinition>(base.GetAddedData())
                       {
                           new DataDefinition(TemplateVariable, typeof(ChangePlanTemplate))
                       }.ToArray();
        }

        #region Input/Output Serialization
        public override void WriteToStream(LogicBase.Framework.ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("TemplateName", TemplateName);
            info.AddValue("TemplateVariable", TemplateVariable);
        }

        /// <summary>
        /// Both keys are required, and they are read in the same order WriteToStream writes them,
        /// after the base settings.
        /// </summary>
        public override void ReadFromStream(LogicBase.Framework.ObjectReadStream info)
        {
            base.ReadFromStream(info);
            TemplateName = info.GetValue<VariableOrValueDataType>("TemplateName");
            TemplateVariable = info.GetString("TemplateVariable");
        }
        #endregion
    }
}
