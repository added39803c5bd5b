/*
 * Empty ObservedEvent subclass, carrying no data beyond its type.
 */
namespace MinoLix.Game.HouseManager
{
    public class WallLengthChanged : ObservedEvent
    {
    }
}
