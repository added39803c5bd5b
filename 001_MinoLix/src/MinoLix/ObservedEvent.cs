namespace MinoLix
{
    /// <summary>
    /// Base of the events an IObserved object sends its observers (Notify / OnNotify). An event
    /// carries no data of its own: observers tell events apart by their type.
    /// </summary>
    public class ObservedEvent
    {
    }
}
