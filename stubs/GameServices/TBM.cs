// Stand-in for TBM (game services plugin, turn-based matches): access to the matchmaker.
public static class TBM
{
    private static readonly UM_TBM_Matchmaker _matchmaker = new UM_TBM_Matchmaker();

    public static UM_TBM_Matchmaker Matchmaker
    {
        get { return _matchmaker; }
    }
}
