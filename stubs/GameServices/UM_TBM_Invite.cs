// Stand-in for UM_TBM_Invite (game services plugin): an invitation to a turn-based match; accepting it makes a match with the same id.
using System;

public class UM_TBM_Invite
{
    public string Id { get; set; }
    public UM_TBM_Participant Inviter { get; set; }
    public DateTime CreationTimestamp { get; set; }

    /// <summary>
    /// The player the invitation is sent to.
    /// </summary>
    public string InvitedPlayerId { get; set; }

    /// <summary>
    /// Match data the inviter sent with the invitation (null when none).
    /// </summary>
    public byte[] Data { get; set; }
}
