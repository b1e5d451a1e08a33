/*
 * Loads every service queue into a process variable whose name is configurable and defaults to
 * "AllServiceQueues". DoRun writes the data service result into the data under that name.
 * GetAddedData declares the variable with the ServiceQueue type so later workflow steps can bind
 * to it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Get All Service Queues")]
    public class GetAllServiceQueues : IncidentProcessComponent
    {
        /// <summary>
        /// Name of the output variable, not the queues themselves.
        /// </summary>
        private string _allServiceQueues = "AllServiceQueues";

        [Category("Output")]
        [VariableType(typeof (ServiceQueue), true, true)]
        public string AllServiceQueues
        {
            get { return _allServiceQueues; }
            set { _allServiceQueues = value; }
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            AllServiceQueues = info.GetString("AllServiceQueues");
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("AllServiceQueues", AllServiceQueues);
        }

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            data[AllServiceQueues] = imDataService.GetAllServiceQueues();
        }

        /// <summary>
        /// Built from the current property value, so renaming the output keeps the declared
        /// variable and the one written by DoRun in step.
        /// </summary>
        public override DataDefinition[] GetAddedData()
        {
            List<DataDefinition> oldOutputs = new List<DataDefinition>(base.GetAddedData());
            oldOutputs.Add(new DataDefinition(AllServiceQueues, typeof (ServiceQueue),true));
            return oldOutputs.ToArray();
        }
    }
}
