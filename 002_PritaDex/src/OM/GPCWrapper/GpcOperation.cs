/*
 * Lists four set operations, numbered 0 to 3 in declared order.
 */
namespace PritaDex.OM.GPCWrapper
{
    public enum GpcOperation
    {
        Difference,
        Intersection,
        XOr,
        Union
    }
}
