/*
 * Loads every subtask template into a process variable named by AllSubTaskTemplates, which
 * defaults to "AllSubTaskTemplates". DoRun stores the data service result under that name.
 * GetAddedData adds a SubTaskTemplate definition for it to the outputs declared by the base.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using LogicBase.Core.Data.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    public class GetAllSubTaskTemplate : IncidentProcessComponent
    {
        /// <summary>
        /// Holds the output variable's name; the templates themselves live in the run's data.
        /// </summary>
        private string _allSubTaskTemplate = "AllSubTaskTemplates";

        [VariableType(typeof(SubTaskTemplate),true,true)]
        [Category("Output")]
        public string AllSubTaskTemplates
        {
            get { return _allSubTaskTemplate; }
            set { _allSubTaskTemplate = value; }
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            AllSubTaskTemplates = info.GetString("AllSubTaskTemplates");
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("AllSubTaskTemplates", AllSubTaskTemplates);
        }

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            data[AllSubTaskTemplates] =  imDataService.GetAllSubTaskTemplates();
        }

        /// <summary>
        /// Uses the current name, so a renamed output is declared under the same name DoRun writes
        /// to.
        /// </summary>
        public override DataDefinition[] GetAddedData()
        {
            List<DataDefinition> oldOutputs = new List<DataDefinition>(base.GetAddedData());
            oldOutputs.Add(new DataDefinition(AllSubTaskTemplates, typeof(SubTaskTemplate), true));
            return oldOutputs.ToArray();
        }
    }
}
