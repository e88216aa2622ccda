// Stand-in for UnityEngine's LayerMask (UnityEngine.CoreModule): only what src/ uses.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // The project's layer table: Unity's built-in layers and the one src/ names. "Tilemap" is 15, the number
        // WallEntity also sets on the collision tilemap right after naming it.
        private static readonly string[] Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "", "", "", "", "", "", "", "Tilemap",
            "", "", "", "", "", "", "", "",
            "", "", "", "", "", "", "", ""
        };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        // -1 for a name that is not in the table.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return Array.IndexOf(Names, layerName);
        }
    }
}
