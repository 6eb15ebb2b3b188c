// Stand-in for the saved-game snapshot metadata (game services plugin).
public class GP_SnapshotMeta
{
    public long TotalPlayedTime;
}
