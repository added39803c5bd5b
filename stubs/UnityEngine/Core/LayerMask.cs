// Stand-in for the Unity engine: UnityEngine.LayerMask. The project's layer names (kept in its
// settings, not shipped) get the free user layers 8..31 in the order they are first asked for.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A bit set of layers.</summary>
    public struct LayerMask
    {
        private static readonly List<string> s_lstNames = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        /// <summary>The layer index of layerName: a built-in one, or a user layer given on first use; -1 when all 32 are taken.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_lstNames)
            {
                int i = s_lstNames.IndexOf(layerName);
                if (i >= 0) return i;
                if (s_lstNames.Count >= 32) return -1;
                s_lstNames.Add(layerName);
                return s_lstNames.Count - 1;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}
