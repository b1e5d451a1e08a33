using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Data.Routing.XPath;
using LogicBase.Core.Licensing.New.Attributes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Im.Core.DataTypes;
using Alvovio.ServiceDesk.Im.Core.Properties;
using System.Collections.Generic;
using System.ComponentModel;
using Alvovio.Workflow.Core;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    /// <summary>
    /// Fetches a migrated HD6 incident by the workflow tracking (session) id and stores it for
    /// later steps.
    /// </summary>
    [ComponentName("Get HD6 Migrated Incident By Session ID")]
    public class GetHd6MigratedIncidentBySessionIdComponent : Hd6MigrationProcessComponent, ISinglePathDataAdded
    {
        private VariableOrValueDataType _workflowTrackingId = new VariableOrValueDataType(typeof(string));
        private string _hd6IncidentVariable = "Hd6MigratedIncident";

        /// <summary>
        /// The workflow tracking id (session id) of the migrated incident to get.
        /// A value that can be a literal or a variable.
        /// You can bind a variable to the component by binding the property with the name
        /// and a '$' sign. For instance, $SelectVariable
        /// </summary>
        [VariableType(typeof(string))]
        [DisplayName("Workflow Tracking Id (Session Id)")]
        [Category("Input")]
        public VariableOrValueDataType WorkflowTrackingId
        {
            get { return _workflowTrackingId; }
            set { _workflowTrackingId = value; }
        }

        /// <summary>
        /// The variable name where the Hd6MigratedIncident object will be held.
        /// </summary>
        [VariableType(typeof(Hd6MigratedIncident), false, true)]
        [Category("Output")]
        public string Hd6IncidentVariable
        {
            get { return _hd6IncidentVariable; }
            set { _hd6IncidentVariable = value; }
        }

        public override void DoRun(Hd6MigratedIncidentDataService migrationDataService, IData data)
        {
            // The id is resolved from the current data at run time, so it may come from a literal
            // or a bound variable.
            string sessionId = WorkflowTrackingId.GetString(data);
            // The service result is stored unchecked; a missing incident reaches later steps as
            // whatever the service returned.
            data[Hd6IncidentVariable] = migrationDataService.GetHelpdesk6IncidentTicketBySessionId(sessionId);
        }

        /// <summary>
        /// Declares the output variable and its type for the designer. Renaming Hd6IncidentVariable
        /// changes both this and the key written in DoRun.
        /// </summary>
        public DataDefinition[] GetAddedData()
        {
            return new List<DataDefinition>
            {
                new DataDefinition(Hd6IncidentVariable, typeof (Hd6MigratedIncident))
            }.ToArray();
        }

        /// <summary>
        /// The stream keys below are the persisted names; they must stay identical in
        /// ReadFromStream.
        /// </summary>
        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);

            info.AddValue("WorkflowTrackingId", WorkflowTrackingId);

            info.AddValue("Hd6IncidentVariable", Hd6IncidentVariable);
        }

        /// <summary>
        /// The base state is read first, the same order as in WriteToStream.
        /// </summary>
        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);

            WorkflowTrackingId = info.GetValue<VariableOrValueDataType>("WorkflowTrackingId");
            Hd6IncidentVariable = info.GetString("Hd6IncidentVariable");
        }
    }
}
