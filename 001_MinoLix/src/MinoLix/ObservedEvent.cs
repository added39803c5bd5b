namespace MinoLix
{
    /// <summary>
    /// Base of the events an IObserved sends to its IObserver; a subclass names the change and
    /// carries its values.
    /// </summary>
    public class ObservedEvent
    {
    }
}
