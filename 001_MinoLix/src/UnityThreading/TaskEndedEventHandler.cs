/*
 * Reports the Task that has just ended to its handlers.
 */
namespace UnityThreading
{
	public delegate void TaskEndedEventHandler(Task sender);
}
