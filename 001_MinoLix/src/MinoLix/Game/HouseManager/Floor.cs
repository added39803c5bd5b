namespace MinoLix.Game.HouseManager
{
    public class Floor
    {
    }
}
