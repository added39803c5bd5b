/*
 * Empty ObservedEvent subclass; its type alone identifies this event.
 */
namespace MinoLix.Game.HouseManager
{
    public class WallStructType : ObservedEvent
    {
    }
}
