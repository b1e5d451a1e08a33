/*
 * Deletes a service queue by ID. The ID is configured as a string variable or value and saved
 * under "QueueId". At run time it is resolved from the data and passed to the incident data
 * service's DeleteServiceQueue.
 */
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using System.ComponentModel;
using System.Text;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    public class DeleteServiceQueue : IncidentProcessComponent
    {
        private VariableOrValueDataType _QueueId = new VariableOrValueDataType(typeof (string));

        [Category("Input")]
        [VariableType(typeof (string))]
        public VariableOrValueDataType QueueId
        {
            get { return _QueueId; }
            set { _QueueId = value; }
        }

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // The queue ID is resolved from the current data when the step runs, not when it is
            // configured.
            imDataService.DeleteServiceQueue(QueueId.GetString(data));
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("QueueId", QueueId);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            QueueId = info.GetValue<VariableOrValueDataType>("QueueId");
        }
    }
}
