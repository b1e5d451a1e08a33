/*
 * Resolves a service queue name, fetches the matching ServiceQueue from the incident management
 * data service and stores it in the process data. DoRun reads the name input against the current
 * data and writes the service's result under ServiceQueueVariableName. GetAddedData declares that
 * variable with type ServiceQueue so later steps can bind to it. Both properties are saved and
 * restored by the stream methods under keys equal to their property names.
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
    [ComponentName("Get Incident Service Queue By Name")]
    public class GetServiceQueueByNameComponent : IncidentProcessComponent
    {
        #region Component Properties
        /// <summary>
        /// Nothing in this component checks the name before it reaches the service lookup.
        /// </summary>
        [Category("Input")]
        [VariableType(typeof(string))]
        public VariableOrValueDataType ServiceQueueName
        {
            get { return _serviceQueueName; }
            set { _serviceQueueName = value; }
        }

        private VariableOrValueDataType _serviceQueueName = new VariableOrValueDataType(typeof(string));

        [Category("Output")]
        [VariableType(typeof(ServiceQueue), false, true)]
        public string ServiceQueueVariableName
        {
            get { return _serviceQueueVariableName; }
            set { _serviceQueueVariableName = value; }
        }

        /// <summary>
        /// This is the default output name. Changing it changes the key DoRun writes and the name
        /// GetAddedData declares at the same time.
        /// </summary>
        private string _serviceQueueVariableName = "ServiceQueueObject";
        #endregion

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // The name is resolved at run time, so it can come from a fixed value or from a
            // variable set by an earlier step.
            string servQueueName = ServiceQueueName.GetString(data);
            data[ServiceQueueVariableName] = imDataService.GetServiceQueueByName(servQueueName);
        }

        public override DataDefinition[] GetAddedData()
        {
            // This keeps the base class's definitions and adds the queue variable after them.
            return new System.Collections.Generic.List<DataDefinition>(base.GetAddedData())
            {
                new DataDefinition(ServiceQueueVariableName, typeof (ServiceQueue))
            }.ToArray();
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("ServiceQueueName", ServiceQueueName);
            info.AddValue("ServiceQueueVariableName", ServiceQueueVariableName);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            // The keys used here must match those written in WriteToStream, or a loaded component
            // will not see its saved settings.
            ServiceQueueName = info.GetValue<VariableOrValueDataType>("ServiceQueueName");
            ServiceQueueVariableName = info.GetString("ServiceQueueVariableName");
        }
    }
}
