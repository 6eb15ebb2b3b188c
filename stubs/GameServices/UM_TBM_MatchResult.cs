// Stand-in for UM_TBM_MatchResult (game services plugin): result of a matchmaker request about one match.
public class UM_TBM_MatchResult
{
    internal UM_TBM_MatchResult(bool isSucceeded, UM_TBM_Match match)
    {
        IsSucceeded = isSucceeded;
        Match = match;
    }

    public bool IsSucceeded { get; private set; }
    public UM_TBM_Match Match { get; private set; }
}
