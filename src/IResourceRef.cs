/// <summary>
/// Non-generic base of ResourceRef&lt;T&gt;: a Resources path and the type of asset it loads.
/// </summary>
[System.Serializable]
public abstract class IResourceRef
{
    public abstract string GetPath();

    public abstract System.Type GetTypeOf();
}
