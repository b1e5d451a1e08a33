/*
 * Serves as the base for HD6 migration components. Each component instance owns one
 * Hd6MigratedIncidentDataService, and on each Run it points that service at the configured
 * exchange before handing it to the subclass's DoRun. Subclasses resolve their inputs and write
 * their results into the workflow data. They extend the stream methods by calling the base first,
 * so ExchangeName is written and read before their own keys.
 */
using System.ComponentModel;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Data.Routing.XPath;
using LogicBase.Core.Licensing.New.Attributes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using Alvovio.ServiceDesk.Im.Core.Properties;
using Alvovio.Workflow.Core;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    [PropertyPageJoin("Configuration", "Storage", "Input", "Output")]
    [ComponentCategory("Alvovio.ServiceDesk.HD6 Migration")]
    public abstract class Hd6MigrationProcessComponent : AbstractSinglePathProcessComponent
    {
        #region Constructors
        protected Hd6MigrationProcessComponent()
        {
        }
        #endregion

        #region Members
        /// <summary>
        /// Created once with the component and reused across runs; Run reassigns its ExchangeName
        /// each time, so a changed property takes effect on the next run.
        /// </summary>
        readonly Hd6MigratedIncidentDataService _migrationDataService = new Hd6MigratedIncidentDataService();
        private string _exchangeName = "local.orm";
        #endregion

        #region Properties
        [Category("Storage")]
        public string ExchangeName
        {
            get { return _exchangeName; }
            set { _exchangeName = value; }
        }
        #endregion

        #region Methods

        public abstract void DoRun(Hd6MigratedIncidentDataService migrationDataService, IData data);

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("ExchangeName", ExchangeName);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            ExchangeName = info.GetString("ExchangeName");
        }

        public override void Run(IData data)
        {
            // Setting the exchange name before DoRun means every subclass lookup goes through the
            // exchange configured on this component.
            _migrationDataService.ExchangeName = ExchangeName;
            DoRun(_migrationDataService, data);
        }
        #endregion
    }
}
