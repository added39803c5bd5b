/*
 * None is -1, so ascending is 0 and descending is 1.
 */
namespace MinoLix.Tool
{
    public enum SortType
    {
        None = -1,
        ASC,
        DESC
    }
}
