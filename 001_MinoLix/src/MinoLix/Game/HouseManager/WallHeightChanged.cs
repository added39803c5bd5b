/*
 * Empty ObservedEvent subclass; observers tell it apart only by its type.
 */
namespace MinoLix.Game.HouseManager
{
    public class WallHeightChanged : ObservedEvent
    {
    }
}
