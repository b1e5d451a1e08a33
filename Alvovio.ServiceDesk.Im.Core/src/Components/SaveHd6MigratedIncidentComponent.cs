/*
 * Workflow component that reads an HD6 migrated incident from its one input and passes it to the
 * migration data service's CreateOrUpdateHelpdesk6IncidentTicket. The setting is saved under the
 * key "MigratedIncident", and the base class state is written before it.
 */
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Framework;
using System.ComponentModel;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
  [ComponentName("Save HD6 Migrated Incident")]
  public class SaveHd6MigratedIncidentComponent : Hd6MigrationProcessComponent
  {
    private VariableOrValueDataType _migratedIncident = new VariableOrValueDataType(typeof(Hd6MigratedIncident));

    #region Parameters

    [Category("Input")]
    [LogicBase.Core.VariableType(typeof(Hd6MigratedIncident))]
    public VariableOrValueDataType MigratedIncident { get { return _migratedIncident; } set { _migratedIncident = value; } }

    #endregion

    public override void DoRun(Hd6MigratedIncidentDataService migrationDataService, IData data)
    {
      // The value is resolved from the run's data here, not when the component is configured.
      var ticket = MigratedIncident.GetValue<Hd6MigratedIncident>(data);
      migrationDataService.CreateOrUpdateHelpdesk6IncidentTicket(ticket);
    }


    public override void WriteToStream(ObjectWriteStream info)
    {
      base.WriteToStream(info);
      info.AddValue("MigratedIncident", MigratedIncident);
    }

    public override void ReadFromStream(ObjectReadStream info)
    {
      base.ReadFromStream(info);
      // This key must stay identical to the one WriteToStream writes.
      MigratedIncident = info.GetValue<VariableOrValueDataType>("MigratedIncident");
    }
  }

}
