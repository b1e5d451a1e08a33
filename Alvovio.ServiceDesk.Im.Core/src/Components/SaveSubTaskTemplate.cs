/*
 * Workflow component that reads a subtask template from its input and passes it to the incident
 * data service's CreateOrUpdateSubTaskTemplate. The input setting is saved under the key
 * "SubTaskTemplate", after the base class state, and is loaded back with the same key.
 */
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Framework;
using System.ComponentModel;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Save Subtask Template")]
    public class SaveSubTaskTemplate : IncidentProcessComponent
    {
        /// <summary>
        /// The field and the property share the type's name SubTaskTemplate. Inside DoRun, the
        /// generic argument names the type and the receiver names the property.
        /// </summary>
        private VariableOrValueDataType _SubTaskTemplate = new VariableOrValueDataType(typeof(SubTaskTemplate));

        #region Parameters

        [Category("Input")]
        [LogicBase.Core.VariableType(typeof(SubTaskTemplate))]
        public VariableOrValueDataType SubTaskTemplate { get { return _SubTaskTemplate; } set { _SubTaskTemplate = value; } }

        #endregion

        #region Public Methods

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("SubTaskTemplate", SubTaskTemplate);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            // This key must match the one WriteToStream writes, or the setting will not be
            // restored.
            SubTaskTemplate = info.GetValue<VariableOrValueDataType>("SubTaskTemplate");
        }
        #endregion

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // The template is resolved from the run's data each time the component executes.
            var template = SubTaskTemplate.GetValue<SubTaskTemplate>(data);
            imDataService.CreateOrUpdateSubTaskTemplate(template);
        }
    }

}
