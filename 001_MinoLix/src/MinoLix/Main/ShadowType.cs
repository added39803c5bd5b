/*
 * Tells whether a shadow belongs to furniture or to a window or door.
 */
namespace MinoLix.Main
{
    public enum ShadowType
    {
        Furniture,
        WinDoor,
    }
}
