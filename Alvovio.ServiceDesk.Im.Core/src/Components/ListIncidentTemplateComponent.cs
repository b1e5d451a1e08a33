/*
 * Fetches the list of incident templates from the incident management data service and stores it
 * under a configurable variable name. DoRun takes no inputs. GetAddedData declares the variable
 * for later steps with the same type and true flag as the VariableType attribute on
 * TemplateListVariable. The stream methods save and restore only that name.
 */
using System.ComponentModel;
using Alvovio.ServiceDesk.Im.Core.IncidentManagementService;
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using LogicBase.Core;
using LogicBase.Core.Components.Specialized;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Utilities;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Im.Core.Components;


namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("List Incident Templates")]
    public class ListIncidentTemplateComponent : IncidentProcessComponent
    {
        #region Component Properties
        /// <summary>
        /// This is the default output name. DoRun writes under it and GetAddedData declares it,
        /// both through the same property.
        /// </summary>
        private string _templateListVariable = "TemplateList";

        [VariableType(typeof(IncidentTemplate), true, true)]
        [Category("Output")]
        public string TemplateListVariable
        {
            get { return _templateListVariable; }
            set { _templateListVariable = value; }
        }

        #endregion

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // Whatever the service returns is stored as is, with no filtering or copying here.
            data[TemplateListVariable] = imDataService.ListIncidentTemplates();
        }

        public override DataDefinition[] GetAddedData()
        {
            // The base definitions come first and the template list is appended to them.
            return new System.Collections.Generic.List<DataDefinition>(base.GetAddedData())
            {
                new DataDefinition(TemplateListVariable, typeof(IncidentTemplate), true)
            }.ToArray();
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("TemplateListVariable", TemplateListVariable);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            TemplateListVariable = info.GetString("TemplateListVariable");
        }
    }
}
