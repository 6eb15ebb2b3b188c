// Stand-in for UM_TBM_Participant (game services plugin): a player in a turn-based match.
public class UM_TBM_Participant
{
    public string Playerid { get; set; }
    public string DisplayName { get; set; }
    public UM_TBM_Outcome Outcome { get; set; }
}
