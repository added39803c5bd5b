namespace MinoLix.Game
{
    /// <summary>
    /// Sent by a deleted object when it is brought back (undo); the house takes it in again.
    /// </summary>
    public class ObjRecoverEvent : ObservedEvent
    {
    }
}
