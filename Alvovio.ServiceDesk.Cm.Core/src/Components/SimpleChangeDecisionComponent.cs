using LogicBase.Framework;
using LogicBase.Framework.PropertyEditing;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    using System.ComponentModel;

    using Alvovio.ServiceDesk.Cm.Core.DataTypes;

    using LogicBase.Core;
    using LogicBase.Core.Data;
    using LogicBase.Core.PropertySheets;
    using LogicBase.Components.Ensemble;
    
    /// <summary>
    /// Abstract base class containg common methods for the Service Desk Change Management decision components
    /// </summary>
    [PropertyPageJoin("Configuration", new[]
    {
        "Storage",
        "Input",
        "Output"
    })]
    [ComponentCategory("Alvovio.ServiceDesk.Change Management")]
    public abstract class SimpleChangeDecisionComponent : AbstractMultiPathEnsembleComponent
    {
        /// <summary>
        /// The exchange name
        /// </summary>
        private string _exchangeName = "local.orm";

        /// <summary>
        /// The data service for this process.
        /// </summary>
        private readonly ChangeManagementDataService _cmDataService = new ChangeManagementDataService();

        /// <summary>
        /// Gets or sets the name to use when connecting to the exchange
        /// </summary>
        /// <value>
        /// The exchange name.
        /// </value>
        [Category("Storage")]
        public string ExchangeName
        {
            get
            {
                return this._exchangeName;
            }

            set
            {
                this._exchangeName = value;
            }
        }

        /// <summary>
        /// Write the component information to a stream.
        /// </summary>
        /// <param name="info">
        /// The stream into which the information should be written.
        /// </param>
        public override void WriteToStream(ObjectWriteStream info)
        {
            // The exchange name is written after the base values and must be read back in the same
            // order.
            base.WriteToStream(info);

            info.AddValue("ExchangeName", this.ExchangeName);
        }

        /// <summary>
        /// Read the component information from a stream.
        /// </summary>
        /// <param name="info">
        /// The stream from which the information should be read.
        /// </param>
        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);

            // ExchangeName is read unconditionally, so a stream without it is not handled here.
            this.ExchangeName = info.GetString("ExchangeName");
        }

        /// <summary>
        /// The run.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// Name of next component to run
        /// </returns>
        public override string Run(IData data)
        {
            // The exchange name is copied into the shared data service on every run, so
            // design-time changes take effect without recreating the service.
            this._cmDataService.ExchangeName = this.ExchangeName;
            // The string returned by the subclass names the path the workflow follows next.
            return DoRun(this._cmDataService, data);
        }

        /// <summary>
        /// Performs the subclass part of the Run method
        /// </summary>
        /// <param name="cmDataService">
        /// The ChangeManagementDataService data model for the Change Management process
        /// </param>
        /// <param name="data">
        /// The context data.
        /// </param>
        /// <returns>
        /// The path (component name) indicating the next component to run
        /// </returns>
        public abstract string DoRun(ChangeManagementDataService cmDataService, IData data);
    }
}
