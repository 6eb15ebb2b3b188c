// Stand-in for GP_Snapshot (game services plugin): a saved-game snapshot's bytes and metadata.
public class GP_Snapshot
{
    public byte[] bytes;
    public GP_SnapshotMeta meta = new GP_SnapshotMeta();
}
