namespace MinoLix.Game
{
    /// <summary>
    /// Sent by an object when it is deleted from the scene; panels showing it let it go.
    /// </summary>
    public class ObjDeleteEvent : ObservedEvent
    {
    }
}
