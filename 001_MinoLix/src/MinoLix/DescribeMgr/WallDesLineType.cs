/*
 * Names the kinds of wall description line, from None through DontDisplay.
 */
namespace MinoLix.DescribeMgr
{
    public enum WallDesLineType
    {
        None,
        Center,
        Inter,
        Divide,
        DontDisplay
    }
}
