// Stand-in for GP_SnapshotConflict (game services plugin): this device's new snapshot against the stored one; resolving stores the chosen snapshot.
public class GP_SnapshotConflict
{
    private readonly string _name;
    private bool _resolved;

    internal GP_SnapshotConflict(string name, GP_Snapshot snapshot, GP_Snapshot conflictingSnapshot)
    {
        _name = name;
        Snapshot = snapshot;
        ConflictingSnapshot = conflictingSnapshot;
    }

    public GP_Snapshot Snapshot { get; private set; }
    public GP_Snapshot ConflictingSnapshot { get; private set; }

    // A conflict is resolved once; later calls are ignored.
    public void Resolve(GP_Snapshot chosen)
    {
        if (_resolved)
        {
            return;
        }
        _resolved = true;
        GooglePlaySavedGamesManager.Instance.Resolve(_name, chosen);
    }
}
