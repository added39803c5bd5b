// Stand-in for the UnityThreading plug-in's Task (only the members the project calls).
namespace UnityThreading
{
    /// <summary>
    /// A unit of work of the threading plug-in; TaskEndedEventHandler reports its end.
    /// </summary>
    public class Task
    {
    }
}
