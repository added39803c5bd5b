/*
 * Enums tag what a brush stands for, whether its structure is normal or curved, and whether a
 * ceiling line segment is straight, convex or concave.
 */
using UnityEngine;

namespace MinoLix.Game
{
    public enum BrushFlag
    {
        None = 0,
        Wall,       //墙
        Floor,      //地
        Ceiling,    //顶    
        WallHole,   //墙洞

        Area,       //面积
        Outer,      //带计算到结构里头的物体
        DropCeiling,//吊顶
        HalfWallHole, //半高墙洞
        Flue,         //烟道
        /// <summary>
        /// The SC_ members continue the count after Flue (9), so SC_Body is 10 and SC_CoveredEdge
        /// is 15.
        /// </summary>
        SC_Body,
        SC_Delete,
        SC_Indent,
        SC_Lamp,
        SC_LampSide,
        SC_CoveredEdge,
    }

    public enum BrushStructType
    {
        Normal,
        Curver
    }

    /// <summary>
    /// 天花板线段的类型
    /// </summary>
    public enum CeilingLineType
    {
        Line = 0,
        Convex,
        Concave
    }
}
