/*
 * Workflow component that reads search text from its input and passes it, together with a result
 * limit, to the incident data service's SearchIncident. It stores the returned value in the run's
 * data under a configurable variable name, and GetAddedData declares that same name as an
 * IncidentTicket variable. The search text, the output name and the limit are all saved in the
 * component stream.
 */
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using System.Collections.Generic;
using System.ComponentModel;
using Alvovio.ServiceDesk.Im.Core.DataTypes;

namespace Alvovio.ServiceDesk.Im.Core.Components
{
    public class SearchIncident : IncidentProcessComponent
    {
        private VariableOrValueDataType _searchText = new VariableOrValueDataType(typeof(string));
        /// <summary>
        /// The default of 50 is kept whenever a loaded stream has no "Limit" entry.
        /// </summary>
        private int _limit = 50;
        /// <summary>
        /// This holds the name of the output variable, not the results themselves. DoRun writes the
        /// results under this name.
        /// </summary>
        private string incidentSearchResult = "IncidentSearchResult";

        [Category("Input")]
        [LogicBase.Core.VariableType(typeof(string))]
        [PropertyIndex(0)]
        public VariableOrValueDataType SearchText { get { return _searchText; } set { _searchText = value; } }

        [Category("Input")]
        [PropertyIndex(1)]
        public int Limit { get { return _limit; } set { _limit = value; } }

        [Category("Output")]
        [LogicBase.Core.VariableType(typeof(IncidentTicket), true, true)]
        public string IncidentSearchResult
        {
            get { return incidentSearchResult; }
            set { incidentSearchResult = value; }
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("SearchText", SearchText);
            info.AddValue("IncidentSearchResult", IncidentSearchResult);
            info.AddValue("Limit", Limit);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            SearchText = info.GetValue<VariableOrValueDataType>("SearchText");
            IncidentSearchResult = info.GetString("IncidentSearchResult");
            // The limit is read only when the stream contains it, so a stream without it leaves
            // the default of 50 in place.
            if (info.ContainsValue("Limit"))
            {
                Limit = info.GetInt32("Limit");
            }
        }

        public override void DoRun(IncidentManagementDataService imDataService, IData data)
        {
            // The search text is read as a string from the run's data, or taken from the literal
            // value if one is set.
            string searchQuery = SearchText.GetString(data);
            // The entry key is whatever name IncidentSearchResult holds, so renaming the output in
            // the designer changes where the results are stored.
            data[IncidentSearchResult] = imDataService.SearchIncident(searchQuery, Limit);
        }

        public override DataDefinition[] GetAddedData()
        {
            // The base definitions are copied and the output variable is added to them. This keeps
            // the declared data in line with the key DoRun writes.
            return new List<DataDefinition>(base.GetAddedData())
      {
        new DataDefinition(IncidentSearchResult, typeof(IncidentTicket), true)
      }.ToArray();
        }
    }

}
