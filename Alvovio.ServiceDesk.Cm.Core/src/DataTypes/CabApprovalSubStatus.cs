namespace Alvovio.ServiceDesk.Cm.Core.DataTypes {
	/// <summary>
	/// A sub-status within the CAB Approval status indicating whether the
	/// CAB Approval has been decided and whether it is (still pending, in voting, or could not complete).
	/// </summary>
	public enum CabApprovalSubStatus {
	
	
		/// <summary>
		/// If the proxy has not yet cast an approval **and** the vote has not yet completed
		/// and Change Mgmt has not yet detected a timeout
		/// </summary>
		Pending,
	
		/// <summary>
		/// Proxy outcomes come before InVoting; reordering changes the underlying values of every
		/// later member.
		/// </summary>
		ApprovedByProxy,
	
		DeniedByProxy,
	
		/// <summary>
		/// Set when the first CAB member casts a vote
		/// </summary>
		InVoting,
	
		ApprovedByVote,
	
		DeniedByVote,
	
		/// <summary>
		/// Timeout detected or some other condition that bows out of the CAB process
		/// </summary>
		CouldNotComplete,
	
	}
}
