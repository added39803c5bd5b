using System;

namespace MinoLix
{
    /// <summary>
    /// Each value is its own bit, so states combine with |; left Ctrl plus left mouse is 1 | 64 =
    /// 65. Test with &amp;, not ==.
    /// </summary>
    [Flags]
    public enum PressedKey
    {
        PK_None = 0,
        PK_LeftCtrl = 1,
        PK_RightCtrl = 1 << 1,
        PK_LeftShift = 1 << 2,
        PK_RightShift = 1 << 3,
        PK_LeftAlt = 1 << 4,
        PK_RightAlt = 1 << 5,
        PK_LeftMouseButton = 1 << 6,
        PK_RightMouseButton = 1 << 7,
        PK_MiddleMouseButton = 1 << 8
    }

    /// <summary>
    /// Levels start at 1, so a default of 0 matches no level.
    /// </summary>
    public enum PerformanceLevel
    {
        PL_LOW = 1,
        PL_MIDDLE = 2,
        PL_HIGH = 3
    }

    /// <summary>
    /// 象限
    /// </summary>
    public enum Quadrant
    {
        First,
        Second,
        Third,
        Fourth
    } 
}
