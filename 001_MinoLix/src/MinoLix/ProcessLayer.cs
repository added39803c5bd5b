/*
 * Processing layers as single bits from 1 to 8; PL_ALL sets the low eight bits, so it includes
 * every layer.
 */
namespace MinoLix
{
    /// <summary>
    /// 几个层级
    /// </summary>
    public enum ProcessLayer
    {
        PL_None = 0,
        PL_Console = (1 << 0),
        PL_UGUI = (1 << 1),
        PL_UI = (1 << 2),
        PL_State = (1 << 3),
        PL_ALL = 0xff
    }
}
