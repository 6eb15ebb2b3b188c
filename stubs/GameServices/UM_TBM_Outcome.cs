// Stand-in for UM_TBM_Outcome (game services plugin): a participant's result in a turn-based match.
public enum UM_TBM_Outcome
{
    None,
    WIN,
    LOSS,
    TIE,
    Quit
}
