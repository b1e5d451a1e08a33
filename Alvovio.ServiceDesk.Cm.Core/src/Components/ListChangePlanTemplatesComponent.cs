/*
 * Has no inputs. When run, it stores the service's full list of change plan templates in the
 * process data under TemplateListVariable, which defaults to "TemplateList". GetAddedData declares
 * that name as a ChangePlanTemplate list output. The stream methods persist only that output name.
 */
using System.Collections.Generic;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using System.ComponentModel;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("List Change Plan Templates")]
    public class ListChangePlanTemplatesComponent : SimpleChangeProcessComponent
    {
        [Category("Output")]
        [VariableType(typeof(ChangePlanTemplate), true, true)]
        public string TemplateListVariable
        {
            get { return _templateListVariable; }
            set { _templateListVariable = value; }
        }
        string _templateListVariable = "TemplateList";

        /// <summary>
        /// Executes the component
        /// </summary>
        /// <param name="cmDataService"></param>
        /// <param name="data"></param>
        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            // The result is stored as the service returns it, with no filtering.
            data[TemplateListVariable] = cmDataService.ListChangePlanTemplates();
        }

        public override DataDefinition[] GetAddedData()
        {
            // The base class's added data is kept, and the template output is appended with the
            // list flag true.
            return new List<DataDefinition>(base.GetAddedData()) { new DataDefinition(TemplateListVariable, typeof(ChangePlanTemplate), true) }.ToArray();
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("TemplateListVariable", TemplateListVariable);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            // Only the output name is persisted, so the key must match the one WriteToStream uses.
            TemplateListVariable = info.GetString("TemplateListVariable");
        }

    }
}
