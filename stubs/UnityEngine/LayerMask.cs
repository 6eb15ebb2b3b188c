// Stand-in for UnityEngine.LayerMask (Unity engine): layer names, with the game's layer settings in one table.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Index = layer number. Unity's built-in layers, then the game's user layers.
        static readonly string[] LayerNames = new string[32];

        static LayerMask()
        {
            LayerNames[0] = "Default";
            LayerNames[1] = "TransparentFX";
            LayerNames[2] = "Ignore Raycast";
            LayerNames[4] = "Water";
            LayerNames[5] = "UI";
            LayerNames[8] = "Floor";
            LayerNames[9] = "Tree";
            LayerNames[10] = "OutOfBounds";
            LayerNames[11] = "ReflectOnly";
            LayerNames[12] = "LookTest";
            LayerNames[13] = "EditorOnly";
        }

        // The layer index of a name, or -1 when no layer has that name.
        public static int NameToLayer(string layerName)
        {
            if (layerName == null)
            {
                return -1;
            }
            return Array.IndexOf(LayerNames, layerName);
        }
    }
}
