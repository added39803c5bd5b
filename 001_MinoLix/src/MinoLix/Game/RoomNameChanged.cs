namespace MinoLix.Game
{
    /// <summary>
    /// Sent by a room when its name changes.
    /// </summary>
    public class RoomNameChanged : ObservedEvent
    {
    }
}
