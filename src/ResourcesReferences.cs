using UnityEngine;

/// <summary>
/// Serializable wrapper around a Resources path that loads the asset on first request and caches it
/// until Clear is called.
/// </summary>
[System.Serializable]
public class ResourceRef<T> : IResourceRef where T : UnityEngine.Object {
    [SerializeField]
    private string _path = null;

    private T _data = null;

    #region Accessors

    /// <summary>
    /// 返回Link
    /// </summary>
    /// <returns></returns>
    public override string GetPath() {
        return Path;
    }

    /// <summary>
    /// 设置Link
    /// </summary>
    public string Path {
        get {
            return _path;
        }
        set {
            _path = value;
        }
    }

    /// <summary>
    /// 是否有数据
    /// </summary>
    /// <value><c>true</c> if this instance has data; otherwise, <c>false</c>.</value>
    public bool HasData {
        get {
            // True as soon as a path is set, even if nothing can be loaded from it.
            return !string.IsNullOrEmpty(_path);
        }
    }

    #endregion Accessors

    #region Class methods

    /// <summary>
    /// Gets the resource and loads if not already loaded
    /// </summary>
    /// <returns>The data.</returns>
    public T GetData() {
        // A failed load leaves the cache null, so every later call retries Resources.Load.
        if (_data == null) {
            _data = Resources.Load<T>(_path);
        }

        return _data;
    }

    /// <summary>
    /// Clears the cache
    /// </summary>
    public void Clear() {
        // Only drops the cached reference; the path stays, so the next GetData loads again.
        _data = null;
    }

    #endregion Class methods

    // IResourceRef overrides
    #region IResourceRef

    public override System.Type GetTypeOf() {
        return typeof(T);
    }

    #endregion IResourceRef
}

[System.Serializable]
public class ResourceRefTexture2D : ResourceRef<Texture2D> {
}

[System.Serializable]
public class ResourceRefGameObject : ResourceRef<GameObject> {
}

[System.Serializable]
public class ResourceRefObject : ResourceRef<Object> {
}
