/*
 * Declares an ObservedEvent subtype with no members; the type itself is the notification.
 */
namespace MinoLix.Game
{
    public class RailWallHeightChanged : ObservedEvent
    {
    }
}
