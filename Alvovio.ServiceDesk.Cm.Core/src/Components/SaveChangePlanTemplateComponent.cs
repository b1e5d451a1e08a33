/*
 * Saves a change plan template after stamping its timestamps. DoRun resolves the template and sets
 * the creation time only when the template has no primary key yet. It sets the modification time
 * on every run, then hands the template to the change management data service.
 */
using System;
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
   
    [ComponentName("Save Change Plan Template")]
    public class SaveChangePlanTemplateComponent : SimpleChangeProcessComponent
    {
        private VariableOrValueDataType _templateToSave = new VariableOrValueDataType(typeof(ChangePlanTemplate));

        /// <summary>
        /// The plan template to save
        /// </summary>
        [VariableType(typeof (ChangePlanTemplate))]
        [Category("Input")]
        public VariableOrValueDataType TemplateToSave
        {
            get { return _templateToSave; }
            set { _templateToSave = value; }
        }

        /// <summary>
        /// do the work
        /// </summary>
        public override void DoRun(Alvovio.ServiceDesk.Cm.Core.ChangeManagementDataService cmDataService, LogicBase.Core.Data.IData data)
        {
            ChangePlanTemplate templatePlan = TemplateToSave.GetValue<ChangePlanTemplate>(data);

            // A null or empty PrimaryKeyID is treated as a new template. For an existing one,
            // TemplateCreatedOn keeps whatever value it was loaded with.
            if (string.IsNullOrEmpty(templatePlan.PrimaryKeyID))
            {
                templatePlan.TemplateCreatedOn = DateTime.Now;
            }
            // DateTime.Now is read again here, in local time, so for a new template the two stamps
            // can differ by the ticks between the calls.
            templatePlan.TemplateModifiedOn = DateTime.Now;
            cmDataService.CreateOrUpdateChangePlanTemplate(templatePlan);
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("TemplateToSave", TemplateToSave);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            TemplateToSave = info.GetValue<VariableOrValueDataType>("TemplateToSave");
        }
    }
}
