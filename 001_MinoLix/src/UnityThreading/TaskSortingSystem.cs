/*
 * Decides whether queued tasks are reordered when added, when executed, or never.
 */
namespace UnityThreading 
{
	public enum TaskSortingSystem 
	{
		NeverReorder = 0,
		ReorderWhenAdded = 1,
		ReorderWhenExecuted = 2,
	}
}
