/*
 * Gathers the comment history of one HD6 ticket into a single string. Run gets the helpdesk web
 * service and requires the ticket ID to parse as a whole number. It then queries the comment of
 * every version with that number, newest first, and joins the non-null comments with either the
 * optional delimiter or a line break. The joined text goes into the variable named by Result; any
 * failure is logged and leaves an empty string there instead. GetAddedData declares that variable
 * as a string, and the stream methods persist the three settings.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Text;

using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;

using Alvovio.Workflow.Components.ServiceDesk;
using Alvovio.Workflow.Core;
using Alvovio.Workflow.Core.HelpdeskWS;

namespace Alvovio.ServiceDesk.Im.Core.Components {
    /// <summary>
    /// This component retrieves the history of ticket with provided number.
    /// </summary>
    [ComponentCategory("Alvovio.ServiceDesk.HD6 Migration")]
    [ComponentName("Get HD6 Ticket History")]
    [PropertyPageJoin("Configuration", "Inputs", "Outputs")]
    public class GetTicketHistoryFromHd6Component :
        AbstractAltirisComponent,
        ISinglePathDataAdded,
        ISinglePathComponent {

        #region Public declarations

        public GetTicketHistoryFromHd6Component() { }

        [VariableType(typeof(string))]
        [VariableOrValueNotEmptyRule]
        [Category("Inputs")]
        public VariableOrValueDataType TicketID {
            get { return ticketID; }
            set { ticketID = value; }
        }
        [VariableType(typeof(string))]
        [Category("Inputs")]
        public VariableOrValueDataType Delimiter {
            get { return delimiter; }
            set { delimiter = value; }
        }

        [VariableType(typeof(string), false, New = true)]
        [StringNotEmptyRule]
        [System.ComponentModel.Editor(
            typeof(LogicBase.Core.Data.TypeEditors.VariableTypeEditor), typeof(string))]
        [Category("Outputs")]
        public string Result {
            get { return result; }
            set { result = value; }
        }

        public override void Run(IData data) {
            try {
                WebService ws = (WebService)GetWebService(Constants.HelpdeskWS, data);

                // A direct cast is used, so a non-string value throws, lands in the catch and
                // produces an empty result.
                string ticketid = (string)ticketID.GetValue(data);
                StringBuilder resultBuilder = new StringBuilder();

                long ticketNumber;
                // Only a parsed long is formatted into the SQL text. Input such as "12a" throws
                // here and reaches the catch before any query runs. NumberStyles.Integer still
                // accepts surrounding whitespace and a leading sign.
                if (!long.TryParse(ticketid, NumberStyles.Integer, CultureInfo.InvariantCulture, out ticketNumber))
                    throw new ArgumentException("Ticket number must be numeric.");

                // Ordering by version descending puts the newest comment first in the joined
                // result.
                string sql = String.Format(
                    CultureInfo.InvariantCulture,
                    "select comment from workitem where number = {0} order by version desc",
                    ticketNumber);
                if (IsDebugEnabled)
                    LogDebug(data, "executing query: " + sql);

                DataSet res = ws.ExecuteQuery(sql, 1000000);

                foreach (DataTable table in res.Tables) {
                    foreach (DataRow row in table.Rows) {
                        // A version without a comment adds nothing.
                        if (row.IsNull("comment"))
                            continue;
                        // With delimiter ";" and comments "b" then "a", the result is "b;a;": the
                        // delimiter also follows the last comment. Without a delimiter, each
                        // comment ends with Environment.NewLine. The delimiter is resolved again
                        // for every row.
                        if (Delimiter != null && Delimiter.IsFilledIn()) {
                            resultBuilder.Append((string)row["comment"]);
                            resultBuilder.Append((string)delimiter.GetValue(data));
                        }
                        else
                            resultBuilder.AppendLine((string)row["comment"]);
                    }
                }

                data[result] = resultBuilder.ToString();
            }
            catch (Exception ex) {
                if (IsErrorEnabled) {
                    LogError(data, "Exception at Run method with message :" + ex.Message);
                }
                // Errors do not stop the process. The output is set to empty, so a failure looks
                // the same as a ticket with no comments.
                data[result] = string.Empty;
            }
        }

        /// <summary>
        /// This copies any base reasons into a fresh list and adds none of its own.
        /// </summary>
        protected override InvalidReason[] RunValidation() {
            InvalidReasonsList reasonsList = new InvalidReasonsList();
            InvalidReason[] baseResults = base.RunValidation();
            if (baseResults != null && baseResults.Length > 0)
                reasonsList.AddRange(baseResults);

            return reasonsList.GetInvalidReasons();
        }

        public override void ReadFromStream(ObjectReadStream stream) {
            base.ReadFromStream(stream);
            ticketID = (VariableOrValueDataType)stream.GetValue("_ticketID", typeof(VariableOrValueDataType));
            // "_delimiter" is read only when present, so a stream without it leaves the field at
            // its initial value.
            if (stream.ContainsValue("_delimiter"))
                delimiter = (VariableOrValueDataType)stream.GetValue(
                    "_delimiter", typeof(VariableOrValueDataType));
            // The keys "_ticketID", "_delimiter" and "result" must stay identical to those in
            // WriteToStream.
            result = stream.GetString("result");
        }

        public override void WriteToStream(ObjectWriteStream stream) {
            base.WriteToStream(stream);
            stream.AddValue("_ticketID", ticketID);
            stream.AddValue("_delimiter", delimiter);
            stream.AddValue("result", result);
        }

        public DataDefinition[] GetAddedData() {
            return new DataDefinition[] { new DataDefinition(Result, typeof(string), false) };
        }

        #endregion

        #region Members

        VariableOrValueDataType ticketID = new VariableOrValueDataType(typeof(string));
        VariableOrValueDataType delimiter = new VariableOrValueDataType(typeof(string));
        /// <summary>
        /// This is the default output variable name until another is configured.
        /// </summary>
        string result = "ticket_by_id";

        #endregion
    }
}
