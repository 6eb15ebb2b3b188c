// Stand-in for GooglePlayTBM (game services plugin): the opponent picker, left to pick automatically, finds a match as the matchmaker's FindMatch does.
using SA.Common.Pattern;

public class GooglePlayTBM : Singleton<GooglePlayTBM>
{
    public void StartSelectOpponentsView(int minOpponents, int maxOpponents, bool allowAutomatch)
    {
        TBM.Matchmaker.FindMatch(minOpponents + 1, maxOpponents + 1, null);
    }
}
