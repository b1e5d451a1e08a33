namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    using System.ComponentModel;
    using System.Linq;

    using Alvovio.ServiceDesk.Cm.Core.DataTypes;
    using LogicBase.Core;
    using LogicBase.Core.Data;
    using LogicBase.Core.Data.DataTypes;
    using LogicBase.Core.PropertySheets;
    using LogicBase.Framework;

    /// <summary>
    /// Orchestration component to retrieve change tickets given a generic search string as a parameter.
    /// </summary>
    [ComponentName("Search For Change Tickets")]
    public class SearchChange : SimpleChangeProcessComponent
    {
        /// <summary>
        /// Containing the information to search for, in general part of a questions data object
        /// </summary>
        private VariableOrValueDataType _searchText = new VariableOrValueDataType(typeof(string));

        /// <summary>
        /// Whether to include closed change tickets in the result.
        /// </summary>
        private bool _showClosedChanges;

        /// <summary>
        /// Where to store the result in data
        /// </summary>
        private string _changeSearchResult = "ChangeTicketsFound";

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>
        /// The search text.
        /// </value>
        [VariableType(typeof(string))]
        [Category("Input")]
        public VariableOrValueDataType SearchText
        {
            get { return this._searchText; }
            set { this._searchText = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to include closed change tickets in the result.
        /// </summary>
        /// <value>
        /// <c>true</c> to include closed change tickets; otherwise, <c>false</c>.
        /// </value>
        [Category("Input")]
        public bool ShowClosedChanges
        {
            get { return this._showClosedChanges; }
            set { this._showClosedChanges = value; }
        }

        /// <summary>
        /// Gets or sets the Change search results consisting the results of search in the form of a Change Ticket in string format.
        /// </summary>
        /// <value>
        /// The name of the variable receiving the found change tickets.
        /// </value>
        [VariableType(typeof(ChangeTicket), true, true)]
        [Category("Output")]
        public string ChangeSearchResult
        {
            get { return this._changeSearchResult; }
            set { this._changeSearchResult = value; }
        }

        /// <summary>
        /// Write the component information to a stream.
        /// </summary>
        /// <param name="info">
        /// The stream into which the information should be written.
        /// </param>
        public override void WriteToStream(ObjectWriteStream info)
        {
            // The base class writes its own values first, so ReadFromStream must read in the same
            // order; the key names here must match those read back below.
            base.WriteToStream(info);

            info.AddValue("SearchText", this.SearchText);
            info.AddValue("ChangeSearchResult", this.ChangeSearchResult);
            info.AddValue("ShowClosedChanges", this.ShowClosedChanges);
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

            // SearchText and ChangeSearchResult are read unconditionally, so a stream without them
            // is not handled here.
            this.SearchText = info.GetValue<VariableOrValueDataType>("SearchText");
            this.ChangeSearchResult = info.GetString("ChangeSearchResult");

            // ShowClosedChanges is read only when present, so streams written without it keep the
            // default of false.
            if (info.ContainsValue("ShowClosedChanges"))
            {
                this.ShowClosedChanges = info.GetBoolean("ShowClosedChanges");
            }
        }

        /// <summary>
        /// Perform the component task.
        /// </summary>
        /// <param name="cmDataService">the data service class to call a method of</param>
        /// <param name="data">
        /// The data.
        /// </param>
        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            // The search text is resolved against the current data on every run, so a variable
            // input picks up its current value.
            string searchString = this.SearchText.GetString(data);
            // The result replaces any earlier value under this variable name rather than adding to
            // it.
            data[this.ChangeSearchResult] = cmDataService.SearchChangeTickets(searchString, this.ShowClosedChanges);
        }

        /// <summary>
        /// Get the definitions of the data added to the connection structure by this component.
        /// </summary>
        /// <returns>
        /// List of added variable definition.
        /// </returns>
        public override DataDefinition[] GetAddedData()
        {
            // The base definitions come first and the found tickets are appended as a collection
            // variable of ChangeTicket, so later components see it in the connection structure.
            var list = new System.Collections.Generic.List<DataDefinition>(base.GetAddedData())
                {
                new DataDefinition(this.ChangeSearchResult, typeof(ChangeTicket), true)
                };
            return list.ToArray();
        }
    }
}
