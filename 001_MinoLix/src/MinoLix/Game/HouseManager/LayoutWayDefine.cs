/*
 * Gathers house-level definitions: the 2D or 3D house type, a callback that takes one float, the
 * kinds of applied lighting, and a nine-way alignment for areas.
 */
using UnityEngine;
namespace MinoLix.Game.HouseManager
{
    public enum HouseType
    {
        e_None,
        e_2DType,
        e_3DType,
    }

    public delegate void CommonAction(float fValue);

    public enum LightAppliedType
    {
        /// <summary>
        /// 未应用
        /// </summary>
        None,
        /// <summary>
        /// 已应用离线渲染服务灯光
        /// </summary>
        AppliedRenderServer,
        /// <summary>
        /// 已应用3dMax Vary渲染
        /// </summary>
        Applied3dMaxVary
    }

    /// <summary>
    /// Starts at 1 and runs row by row over a 3×3 grid, so Center is 5 and DownRight is 9.
    /// </summary>
    public enum AreaAlignment
    {
        UpLeft = 1,
        Up,
        UpRight,
        Left,
        Center,
        Right,
        DownLeft,
        Down,
        DownRight,
    }
}
