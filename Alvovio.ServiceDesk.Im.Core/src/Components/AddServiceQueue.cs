/*
 * Saves a service queue through the incident-management data service, whose
 * CreateOrUpdateServiceQueue creates or updates it. The base Run copies ExchangeName onto the
 * shared service, then calls DoRun, which resolves the queue from the configured input.
 */
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using System.Collections.Generic;
using System.ComponentModel;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    /// <summary>
    /// Saves a service queue, creating it or updating an existing one.
    /// </summary>
    [ComponentName("Save Service Queue")]
    public class AddServiceQueue : IncidentProcessComponent
    {
        /// <summary>
        /// A new component starts with an input already typed to ServiceQueue.
        /// </summary>
        private VariableOrValueDataType _ServiceQueue = new VariableOrValueDataType(typeof (ServiceQueue));

        [VariableType(typeof (ServiceQueue))]
        [Category("Input")]
        public VariableOrValueDataType ServiceQueue
        {
            get { return _ServiceQueue; }
            set { _ServiceQueue = value; }
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            // Saved under the key "ServiceQueue", which ReadFromStream reads back, so renaming it
            // breaks loading of saved components.
            info.AddValue("ServiceQueue", ServiceQueue);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            ServiceQueue = info.GetValue<VariableOrValueDataType>("ServiceQueue");
        }

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // Reads the queue from either a workflow variable or a fixed value, as configured.
            ServiceQueue queue = ServiceQueue.GetValue<ServiceQueue>(data);
            // The queue goes to the service as resolved, with no check here.
            imDataService.CreateOrUpdateServiceQueue(queue);
        }
    }
}
