/*
 * Defines the drag directions and what the cursor is hovering over on a wall face.
 */
using UnityEngine;

namespace MinoLix.WallFace
{
    /// <summary>
    /// Has no access modifier, so it stays internal to the assembly.
    /// </summary>
    enum Direction
    {
        Up,
        Down,
        Left,
        Right,
        None
    }
    public enum HoverState
    {
        Corner,
        Line,
        Canvas,
        None
    }
}
