/*
 * The four polygon clipping operations, starting with Difference at zero.
 */
namespace MinoLix.GPCWrapper
{
    public enum GpcOperation
    {
        Difference = 0,
        Intersection,
        XOr,
        Union
    }
}
