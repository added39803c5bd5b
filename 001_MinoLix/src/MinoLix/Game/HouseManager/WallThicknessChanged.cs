/*
 * Empty ObservedEvent subclass that observers tell apart only by type.
 */
namespace MinoLix.Game.HouseManager
{
    public class WallThicknessChanged : ObservedEvent
    {
    }
}
