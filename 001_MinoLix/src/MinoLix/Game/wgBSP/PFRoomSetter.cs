using wgModule.wgBSP;
using UnityEngine;
namespace MinoLix.Game.wgBSP
{
    /// <summary>
    /// Sets fixed polygon flags on the faces of a brush: bottom faces get 1, top faces 2 and side
    /// faces 3, each with uv mode 0.
    /// </summary>
    public class PFRoomSetter : IPolyFlagsSetter
    {
        #region IPolyFlagsSetter 成员

        /// <summary>
        /// Each method leaves the smoothing mask, material id and material name as they are and
        /// returns true.
        /// </summary>
        public bool OnBottomCreated(UnityEngine.Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            uvMode = 0;
            polyFlags = 1u;
            return true;
        }

        /// <summary>
        /// The side index is not read, so every side face gets the same values.
        /// </summary>
        public bool OnSideCreated(int nIndex, UnityEngine.Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            uvMode = 0;
            polyFlags = 3u;
            return true;
        }

        public bool OnTopCreated(UnityEngine.Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            uvMode = 0;
            polyFlags = 2u;
            return true;
        }

        #endregion
    }
}
