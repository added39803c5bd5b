/*
 * Names which left panel of the 3D editor shows: goods, lights or none.
 */
using MinoLix.DatabaseTableObj;

namespace MinoLix.Edit3D
{
    internal enum ThreeDLeftPanel
    {
        GoodsPanel,
        LightsPanel,
        None
    }
}
