/*
 * Delegates convert 2D points between meter and screen space and pass a new length. Enums tag the
 * kind of each 2D view item and name what a drag acts on.
 */
namespace MinoLix.Draw2D
{
    public delegate UnityEngine.Vector2 DelMeterToScreen( UnityEngine.Vector2 vec );
    public delegate UnityEngine.Vector2 DelScreenToMeter( UnityEngine.Vector2 vec );

    public delegate void DelSetLength(float fLength);

    public enum View2DFlag
    {
        None = 0,
        Wall = 1,
        WinDoor = 2,
        /// <summary>
        /// These are sequential codes, not bits: WallHole is 3, the same as Wall | WinDoor, so they
        /// must not be OR-ed.
        /// </summary>
        WallHole = 3,
        Room = 4,
        Pillar = 5,
        Area = 6,
        Flue = 7,
        Rail = 8
    }

    /// <summary>
    ///拖拽类型
    /// </summary>
    public enum DragMode
    {
        None = 0,
        Canvas = 1,
        Wall = 2,
        Corner = 3,
        WinDoor = 4,
        WallHole = 5,
        Rail = 6,
        DragItemCorner = 7,
        Room = 8,
        AreaCorner = 9,
        AreaBorder = 10,
        Area = 11,
        Pillar = 12,
        Flue = 13,
        InnerWall = 14,
        /// <summary>
        /// Members are numbered 0 to 16 in order.
        /// </summary>
        BezierCtrlPoint = 15,
        CircleCenterPoint = 16
    }
}
