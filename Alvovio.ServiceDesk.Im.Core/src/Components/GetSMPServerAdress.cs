/*
 * Reads the SMP server address from the incident management data service and puts it in the
 * process data under a configurable variable name. DoRun does the lookup, and GetAddedData
 * declares that name as a string so later steps can use it. The stream methods persist only the
 * variable name.
 */
using System.ComponentModel;
using Alvovio.ServiceDesk.Im.Core.IncidentManagementService;
using LogicBase.Core;
using LogicBase.Core.Components.Specialized;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Utilities;
using LogicBase.Framework;


namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [ComponentName("Get SMP Server Address")]
    public class GetSMPServerAdress : IncidentProcessComponent
    {
        #region Component Properties

        /// <summary>
        /// This string is both the default and the output key: DoRun writes under whatever name it
        /// holds.
        /// </summary>
        private string _serverAddress = "ServerAddress";

        [VariableType(typeof(string), false, true)]
        [Category("Output")]
        public string ServerAddress
        {
            get { return _serverAddress; }
            set { _serverAddress = value; }
        }

        #endregion

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("ServerAddress", ServerAddress);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            ServerAddress = info.GetString("ServerAddress");
        }

        public override DataDefinition[] GetAddedData()
        {
            return new System.Collections.Generic.List<DataDefinition>(base.GetAddedData())
            {new DataDefinition(ServerAddress, typeof(string))}.ToArray();
        }

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // The component takes no inputs, so the value depends only on what the data service
            // returns.
            data[ServerAddress] = imDataService.GetSMPServerAddress();
        }
    }
}
