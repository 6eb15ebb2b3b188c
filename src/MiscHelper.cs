using UnityEngine;

public static class MiscHelper
{
    /// <summary>
    /// Bit mask of the named layer, for Physics queries; an unknown name gives 0 (no layer).
    /// </summary>
    public static int GetLayerMask(string layerName)
    {
        int layer = LayerMask.NameToLayer(layerName);
        return layer < 0 ? 0 : 1 << layer;
    }
}
