// Stand-in for GP_SpanshotLoadResult (game services plugin): result of loading or saving a snapshot.
public class GP_SpanshotLoadResult
{
    internal GP_SpanshotLoadResult(bool isSucceeded, GP_Snapshot snapshot)
    {
        IsSucceeded = isSucceeded;
        Snapshot = snapshot;
    }

    public bool IsSucceeded { get; private set; }
    public GP_Snapshot Snapshot { get; private set; }
}
