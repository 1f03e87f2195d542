// Stand-in for the Unity engine: layer names of the project.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The engine's built-in layers and the ones the game sets up (8 "Game", 9 "Nyanko UI").
        static readonly Dictionary<string, int> sLayers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Game", 8 }, { "Nyanko UI", 9 },
        };

        public static int NameToLayer(string layerName)
        {
            int layer;
            return layerName != null && sLayers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }
}
