namespace Alvovio.ServiceDesk.Cm.Core.DataTypes {
    /// <summary>
    /// The status of the vote for CAB reviewers on emergency requests
    /// </summary>
    public enum CabVoteStatus {
        /// <summary>
        /// HasNotVoted is first, so an unset vote reads as not yet cast.
        /// </summary>
        HasNotVoted,
        Approve,
        Deny
    }
}
