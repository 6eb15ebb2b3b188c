// Stand-in for the turn-based matchmaker (game services plugin): the server's matches and invitations held in lists, shared by every player who signs in to it.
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

    /// <summary>
    /// Gives the matches that the signed-in player takes part in and has not removed, and the
    /// invitations sent to them.
    /// </summary>
    public void LoadMatchesInfo()
    {
        UM_TBM_MatchesLoadResult result = new UM_TBM_MatchesLoadResult(true,
            Matches.FindAll(m => m.LocalParticipant != null && !m.RemovedBy.Contains(LocalPlayerId)),
            Invitations.FindAll(i => i.InvitedPlayerId == LocalPlayerId));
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
            UM_TBM_Participant local = NewParticipant(LocalPlayerId);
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
    /// An invitation from the player inviterId, with no match data, for the signed-in player.
    /// </summary>
    public void Invite(string inviterId)
    {
        UM_TBM_Invite invite = new UM_TBM_Invite();
        invite.Id = Guid.NewGuid().ToString("N");
        invite.Inviter = NewParticipant(inviterId);
        invite.CreationTimestamp = DateTime.UtcNow;
        invite.InvitedPlayerId = LocalPlayerId;
        Invitations.Add(invite);
    }

    /// <summary>
    /// Puts the local player, with the turn, into another player's match that waits for an
    /// opponent (no one has the turn and no one in it quit); else creates a match holding
    /// the local player, who has the turn, with the other slots open until someone joins.
    /// playersToInvite is not used: the game invites no one.
    /// </summary>
    public void FindMatch(int minPlayers, int maxPlayers, string[] playersToInvite)
    {
        UM_TBM_Match match = Matches.Find(m => m.Status == UM_TBM_MatchStatus.ACTIVE && m.CurrentParticipant == null &&
            m.Participants.Count < maxPlayers && m.LocalParticipant == null && m.Participants.TrueForAll(p => p.Outcome == UM_TBM_Outcome.None));
        if (match == null)
        {
            match = new UM_TBM_Match();
            match.Id = Guid.NewGuid().ToString("N");
            Matches.Add(match);
        }
        UM_TBM_Participant local = NewParticipant(LocalPlayerId);
        match.Participants.Add(local);
        match.CurrentParticipant = local;
        if (MatchFoundEvent != null)
        {
            MatchFoundEvent(new UM_TBM_MatchResult(true, match));
        }
    }

    // A player's display name is their id.
    private static UM_TBM_Participant NewParticipant(string playerId)
    {
        UM_TBM_Participant participant = new UM_TBM_Participant();
        participant.Playerid = playerId;
        participant.DisplayName = playerId;
        return participant;
    }
}
