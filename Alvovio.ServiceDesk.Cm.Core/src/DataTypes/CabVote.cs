using System;
using LogicBase.Core.Messaging.Implementations;
using LogicBase.Framework;

namespace Alvovio.ServiceDesk.Cm.Core.DataTypes
{

    /// <summary>
    /// Because of the data structure we must define quite a bit of redunant informationn. To define the configuration of our AbstractRelationalMappingObject we include 
    /// a RelationalMappingTable attribute at the class level. This informs the architecture to map each class instance to an entry in the CmCabVote table. Next we must define
    /// which object properties get mapped to which database fields. Since no simple mapping (direct 1:1 of type) exists between the database and object we must do 
    /// so explicitly by using the RelationalMappingField attribute for eash public property when mapping. For properties with no attribute defined no mapping occurs.
    /// </summary>
    [Serializable]
    [RelationalMappingTable("CmCabVote")]
    public class CabVote : AbstractRelationalMappingObject
    {
        /// <summary>
        /// Each property with a RelationalMappingField maps to a column of the same name in
        /// CmCabVote.
        /// </summary>
        private string _cabMemberUserId;
        private string _ticketNumber;
        private string _workflowTrackingId;
        private string _taskId;

        /// <summary>
        /// cab vote
        /// </summary>
        public CabVote()
        {
        }

        /// <summary>
        /// cab vote
        /// </summary>
        /// <param name="cabMemberUserId"></param>
        /// <param name="ticketNumber"></param>
        /// <param name="workflowTrackingId"></param>
        /// <param name="taskId"></param>
        public CabVote(string cabMemberUserId, string ticketNumber, string workflowTrackingId, string taskId)
        {
            // A new vote starts as HasNotVoted with empty comments, from the field initializers
            // below.
            _cabMemberUserId = cabMemberUserId;
            _ticketNumber = ticketNumber;
            _workflowTrackingId = workflowTrackingId;
            _taskId = taskId;
        }

        [RelationalMappingField("CabMemberUserId")]
        public string CabMemberUserId
        {
            get { return _cabMemberUserId; }
            set { _cabMemberUserId = value; }
        }

        [RelationalMappingField("TicketNumber")]
        public string TicketNumber
        {
            get { return _ticketNumber; }
            set { _ticketNumber = value; }
        }

        [RelationalMappingField("WorkflowTrackingId")]
        public string WorkflowTrackingId
        {
            get { return _workflowTrackingId; }
            set { _workflowTrackingId = value; }
        }

        [RelationalMappingField("TaskId")]
        public string TaskId
        {
            get { return _taskId; }
            set { _taskId = value; }
        }

        /// <summary>
        /// HasNotVoted is the default for both constructors until a vote is recorded.
        /// </summary>
        private CabVoteStatus _voteStatus = CabVoteStatus.HasNotVoted;

        [RelationalMappingField("VoteStatus")]
        public CabVoteStatus VoteStatus
        {
            get { return _voteStatus; }
            set { _voteStatus = value; }
        }

        /// <summary>
        /// The comments start empty, not null, and map to an ntext column so long text fits.
        /// </summary>
        private string _voteComments = string.Empty;

        [RelationalMappingField("VoteComments", "ntext")]
        public string VoteComments
        {
            get { return _voteComments; }
            set { _voteComments = value; }
        }


        /// <summary>
        /// No validation: every field combination, including null IDs, counts as valid.
        /// </summary>
        protected override InvalidReason[] RunValidation()
        {
            return new InvalidReason[0];
        }
    }
}
