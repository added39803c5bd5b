/*
 * Flip direction for 2D drawing; None is 2, not zero.
 */
namespace MinoLix.Draw2D
{
    public enum TurnOverType
    {
        Vertical = 0,
        Horizontal = 1,
        None = 2,
    }
}
