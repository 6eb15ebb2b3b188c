// Stand-in for UM_TBM_MatchesLoadResult (game services plugin): the loaded list of matches and invitations.
using System.Collections.Generic;

public class UM_TBM_MatchesLoadResult
{
    internal UM_TBM_MatchesLoadResult(bool isSucceeded, List<UM_TBM_Match> matches, List<UM_TBM_Invite> invitations)
    {
        IsSucceeded = isSucceeded;
        Matches = matches;
        Invitations = invitations;
    }

    public bool IsSucceeded { get; private set; }
    public List<UM_TBM_Match> Matches { get; private set; }
    public List<UM_TBM_Invite> Invitations { get; private set; }
}
