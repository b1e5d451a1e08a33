/*
 * Lists the processes related to one change ticket in two steps. It first finds the ticket by its
 * session (tracking) id, then asks the ChangeManagementDataService for the related processes by
 * that ticket's PrimaryKeyID. The result is stored as an array in the process data under
 * RelatedProcessListVariable, which defaults to "RelatedProcessesList". GetAddedData declares that
 * name as a CmRelatedProcess list output. The stream methods persist the tracking-id input and the
 * output name.
 */
using System.Collections.Generic;
using System.Linq;
using LogicBase.Core;
using LogicBase.Core.Data;
using LogicBase.Core.Data.DataTypes;
using LogicBase.Core.Ensemble;
using LogicBase.Core.PropertySheets;
using LogicBase.Framework;
using Alvovio.ServiceDesk.Cm.Core.DataTypes;
using System.ComponentModel;

namespace Alvovio.ServiceDesk.Cm.Core.Components
{
    [ComponentName("List Related Processes")]
    public class ListCmRelatedProcessesComponent : SimpleChangeProcessComponent
    {

        /// <summary>
        /// The input and the output both use PropertyIndex(0), but they sit in different
        /// categories.
        /// </summary>
        [DisplayName("Session (Tracking) Id of Change Ticket")]
        [Category("Input")]
        [VariableType(typeof(string))]
        [PropertyIndex(0)]
        public VariableOrValueDataType ChangeTicketTrackingId
        {
            get { return _changeTicketTrackingId; }
            set { _changeTicketTrackingId = value; }
        }
        private VariableOrValueDataType _changeTicketTrackingId = new VariableOrValueDataType(typeof(string));

        [VariableType(typeof(CmRelatedProcess), true, true)]
        [PropertyIndex(0)]
        [Category("Output")]
        public string RelatedProcessListVariable
        {
            get { return _relatedProcessListVariable; }
            set { _relatedProcessListVariable = value; }
        }
        private string _relatedProcessListVariable = "RelatedProcessesList";

        /// <summary>
        /// Executes the component
        /// </summary>
        /// <param name="cmDataService"></param>
        /// <param name="data"></param>
        public override void DoRun(ChangeManagementDataService cmDataService, IData data)
        {
            // The tracking id must match a stored ticket, because its PrimaryKeyID is read before
            // the second lookup. ToArray copies the returned sequence into an array. This runs any
            // deferred enumeration now and stores an array, which matches the list output declared
            // in GetAddedData.
            string changeTicketTrackingId = ChangeTicketTrackingId.GetString(data);

            // Get the change ticket
            ChangeTicket changeTicket = cmDataService.GetChangeRequestBySessionId(changeTicketTrackingId);
            
            // Get the related processes for the change ticket primary key
            IEnumerable<CmRelatedProcess> relatedProcesses = cmDataService.ListRelatedProcessesForChangeTicket(changeTicket.PrimaryKeyID);

            // Set the value
            data[RelatedProcessListVariable] = relatedProcesses.ToArray();
        }

        public override DataDefinition[] GetAddedData()
        {
            // The base class's added data is kept, and the related-process output is appended with
            // the list flag true.
            return new List<DataDefinition>(base.GetAddedData()) { new DataDefinition(RelatedProcessListVariable, typeof(CmRelatedProcess), true) }.ToArray();
        }

        public override void WriteToStream(ObjectWriteStream info)
        {
            base.WriteToStream(info);
            info.AddValue("ChangeTicketTrackingId", ChangeTicketTrackingId);
            // The keys "ChangeTicketTrackingId" and "RelatedProcessListVariable" must match those
            // in ReadFromStream.
            info.AddValue("RelatedProcessListVariable", RelatedProcessListVariable);
        }

        public override void ReadFromStream(ObjectReadStream info)
        {
            base.ReadFromStream(info);
            ChangeTicketTrackingId = info.GetValue<VariableOrValueDataType>("ChangeTicketTrackingId");
            RelatedProcessListVariable = info.GetString("RelatedProcessListVariable");
        }

    }
}
