/*
 * Picks whether the outdoor scene shows day, shows night or is hidden.
 */
namespace MinoLix.Game.HouseManager
{
    public enum OutDoorType
    {
        Day,
        Night,
        Hide,
    }
}
