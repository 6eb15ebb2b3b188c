// Stand-in for the turn-based matchmaker (game services plugin): the server's matches and invitations held in lists that a test or the host fills.
using System;
using System.Collections.Generic;

public class UM_TBM_Matchmaker
{
    /// <summary>
    /// The signed-in player, used for the local participant of matches.
    /// </summary>
    public string LocalPlayerId = "local";

    public readonly List<UM_TBM_Match> Matches = new List<UM_TBM_Match>();
    public readonly List<UM_TBM_Invite> Invitations = new List<UM_TBM_Invite>();

    public event Action<UM_TBM_MatchesLoadResult> MatchesListLoadedEvent;
    public event Action<UM_TBM_MatchResult> InvitationAccepted;
    public event Action<UM_TBM_MatchResult> MatchUpdatedEvent;
    public event Action<UM_TBM_MatchResult> MatchFoundEvent;

    public void LoadMatchesInfo()
    {
        UM_TBM_MatchesLoadResult result = new UM_TBM_MatchesLoadResult(true,
            new List<UM_TBM_Match>(Matches), new List<UM_TBM_Invite>(Invitations));
        if (MatchesListLoadedEvent != null)
        {
            MatchesListLoadedEvent(result);
        }
    }

    public void LoadMatch(string matchId)
    {
        UM_TBM_Match match = Matches.Find(m => m.Id == matchId);
        if (MatchUpdatedEvent != null)
        {
            MatchUpdatedEvent(new UM_TBM_MatchResult(match != null, match));
        }
    }

    /// <summary>
    /// The invitation becomes an active match with the same id, inviter and data, and it is the
    /// local player's turn.
    /// </summary>
    public void AcceptInvite(UM_TBM_Invite invite)
    {
        UM_TBM_Match match = null;
        if (invite != null && Invitations.Remove(invite))
        {
            match = new UM_TBM_Match();
            match.Id = invite.Id;
            if (invite.Inviter != null)
            {
                match.Participants.Add(invite.Inviter);
            }
            UM_TBM_Participant local = NewLocalParticipant();
            match.Participants.Add(local);
            match.CurrentParticipant = local;
            match.Data = invite.Data;
            Matches.Add(match);
        }
        if (InvitationAccepted != null)
        {
            InvitationAccepted(new UM_TBM_MatchResult(match != null, match));
        }
    }

    public void DeclineInvite(UM_TBM_Invite invite)
    {
        Invitations.Remove(invite);
    }

    /// <summary>
    /// Creates a match holding the local player, who has the turn; the other slots stay open
    /// until someone joins. playersToInvite is not used: the game invites no one.
    /// </summary>
    public void FindMatch(int minPlayers, int maxPlayers, string[] playersToInvite)
    {
        UM_TBM_Match match = new UM_TBM_Match();
        match.Id = Guid.NewGuid().ToString("N");
        UM_TBM_Participant local = NewLocalParticipant();
        match.Participants.Add(local);
        match.CurrentParticipant = local;
        Matches.Add(match);
        if (MatchFoundEvent != null)
        {
            MatchFoundEvent(new UM_TBM_MatchResult(true, match));
        }
    }

    private UM_TBM_Participant NewLocalParticipant()
    {
        UM_TBM_Participant local = new UM_TBM_Participant();
        local.Playerid = LocalPlayerId;
        local.DisplayName = "You";
        return local;
    }
}
