// Stand-in for UM_TBM_MatchStatus (game services plugin): state of a turn-based match.
public enum UM_TBM_MatchStatus
{
    ACTIVE,
    COMPLETE,
    // Same value as COMPLETE; both spellings are used by the scripts.
    Complete = COMPLETE
}
