using UnityEngine;
using MinoLix.FloorTile;

namespace MinoLix.FloorTile
{
    enum Direction
    {
        /// <summary>
        /// Up is 0 and the default; None is 4, after the four directions.
        /// </summary>
        Up = 0,
        Down = 1,
        Left = 2,
        Right = 3,
        None = 4,
    }

    public enum PaveStyle
    {
        lianxuzhipu = 0,
        gongzipu,
        fengchepu,
        wujiaozhuan,
        youjiaozhuan,
        /// <summary>
        /// None sits at 5 between styles, so the next styles are 6 and 7, and the default 0 is
        /// lianxuzhipu, not None.
        /// </summary>
        None,
        /// <summary>
        /// The name the area operations use for None.
        /// </summary>
        none = None,
        jiaocuopu,
        sanliujiupu,

    }
}
