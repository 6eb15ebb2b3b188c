// Stand-in for UM_TBM_Match (game services plugin): a turn-based match held by the matchmaker; taking a turn, winning, losing and quitting change it, removing takes it off the player's list.
using System.Collections.Generic;

public class UM_TBM_Match
{
    public string Id { get; set; }
    public byte[] Data { get; set; }
    public UM_TBM_MatchStatus Status { get; set; }
    public List<UM_TBM_Participant> Participants { get; } = new List<UM_TBM_Participant>();

    // Players who took the match off their list; the server keeps it for the others.
    internal readonly List<string> RemovedBy = new List<string>();

    /// <summary>
    /// The participant whose turn it is; null while the turn waits for an open slot to be filled.
    /// </summary>
    public UM_TBM_Participant CurrentParticipant { get; set; }

    /// <summary>
    /// The participant whose id is the matchmaker's LocalPlayerId.
    /// </summary>
    public UM_TBM_Participant LocalParticipant
    {
        get
        {
            string localId = TBM.Matchmaker.LocalPlayerId;
            return Participants.Find(p => p.Playerid == localId);
        }
    }

    /// <summary>
    /// The first participant other than the local one, or null before an opponent joins.
    /// </summary>
    public UM_TBM_Participant Competitor
    {
        get
        {
            string localId = TBM.Matchmaker.LocalPlayerId;
            return Participants.Find(p => p.Playerid != localId);
        }
    }

    public bool IsLocalPlayerTurn
    {
        get
        {
            UM_TBM_Participant local = LocalParticipant;
            return local != null && CurrentParticipant != null && CurrentParticipant.Playerid == local.Playerid;
        }
    }

    /// <summary>
    /// A null next player gives the turn to the competitor, or to nobody while the slot is open.
    /// </summary>
    public void TakeTrun(byte[] data, UM_TBM_Participant next)
    {
        Data = data;
        CurrentParticipant = next ?? Competitor;
    }

    public void Win(byte[] data)
    {
        Finish(data, UM_TBM_Outcome.WIN, UM_TBM_Outcome.LOSS);
    }

    public void Lose(byte[] data)
    {
        Finish(data, UM_TBM_Outcome.LOSS, UM_TBM_Outcome.WIN);
    }

    public void Tie(byte[] data)
    {
        Finish(data, UM_TBM_Outcome.TIE, UM_TBM_Outcome.TIE);
    }

    public void QuitInTurn(UM_TBM_Participant next)
    {
        Quit();
        CurrentParticipant = next;
    }

    public void QuitOutOfTurn()
    {
        Quit();
    }

    public void Remove()
    {
        RemovedBy.Add(TBM.Matchmaker.LocalPlayerId);
    }

    // Participants that already have an outcome (one who quit) keep it.
    private void Finish(byte[] data, UM_TBM_Outcome localOutcome, UM_TBM_Outcome othersOutcome)
    {
        Data = data;
        Status = UM_TBM_MatchStatus.COMPLETE;
        CurrentParticipant = null;
        UM_TBM_Participant local = LocalParticipant;
        foreach (UM_TBM_Participant participant in Participants)
        {
            if (participant == local)
            {
                participant.Outcome = localOutcome;
            }
            else if (participant.Outcome == UM_TBM_Outcome.None)
            {
                participant.Outcome = othersOutcome;
            }
        }
    }

    // The match goes on for those still in it.
    private void Quit()
    {
        UM_TBM_Participant local = LocalParticipant;
        if (local != null)
        {
            local.Outcome = UM_TBM_Outcome.Quit;
        }
    }
}
