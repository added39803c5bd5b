/*
 * A flags enum holds the modifier keys and mouse buttons that are held down, and two more enums
 * give a three-step performance level and the four quadrants. Each PressedKey key has its own bit,
 * so bitwise OR combines them.
 */
using System;

namespace MinoLix
{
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
        /// <summary>
        /// Nine bits, from 1 to 256; Left Ctrl held with the left mouse button is 1 | 64 = 65.
        /// </summary>
        PK_MiddleMouseButton = 1 << 8,

        // The key handlers' callers name the plain key state (no modifier held) under these names.
        None = PK_None,
        /// <summary>
        /// Every alias equals 0, so HasFlag with any of them returns true, and they can't be told
        /// apart from each other.
        /// </summary>
        PK_Null = PK_None,
        PK_NO_Down = PK_None,
        PK_Unknown = PK_None,
        PK_Key = PK_None,
        PK_KeyDown = PK_None,
        PK_KEYUP = PK_None,
        PK_Down = PK_None,
        PK_Hold = PK_None,
        KEY_DOWN = PK_None,
        KeyState_Nothing = PK_None,
        Pressed = PK_None,
        SingleKey = PK_None
    }

    public enum PerformanceLevel
    {
        /// <summary>
        /// Values start at 1, so a zero PerformanceLevel matches no member.
        /// </summary>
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
