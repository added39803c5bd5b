/*
 * Runs a BrushCache intersection recalculation on a thread-pool thread, and lets a Unity coroutine
 * yield on this object until that work ends. The constructor queues the work at once, so the
 * coroutine's wait only polls the cache's IsRecalculating flag.
 */
using System.Threading;
using UnityEngine;

namespace Sellelia.SabreCSG
{
    public class AsyncBrushCacheUpdator : CustomYieldInstruction
    {
        BrushCache m_OperateCache;
        System.Collections.Generic.List<BrushCache> m_TestCaches;
        bool m_bRootChange;
        public override bool keepWaiting
        {
            get
            {
                // A missing, destroyed or disabled cache ends the wait, so the coroutine cannot
                // hang on it.
                if (m_OperateCache == null || m_OperateCache.Destroyed || !m_OperateCache.Enabled)
                    return false;
                return m_OperateCache.IsRecalculating;
            }
        }
        
        public AsyncBrushCacheUpdator( BrushCache cache , System.Collections.Generic.List<BrushCache> caches , bool bRootChange )
        {
            m_OperateCache = cache;
            m_TestCaches = caches;
            m_bRootChange=bRootChange;
            ThreadPool.QueueUserWorkItem(AsyncUpdate , this);
        }
        internal static void AsyncUpdate(object state)
        {
            AsyncBrushCacheUpdator updator = state as AsyncBrushCacheUpdator;
            // The cache may be destroyed or disabled before the worker runs.
            if (updator?.m_OperateCache != null && !updator.m_OperateCache.Destroyed && updator.m_OperateCache.Enabled)
            {
                updator.m_OperateCache.RecalculateIntersections(updator.m_TestCaches,updator.m_bRootChange);
            }
        }
    }
}
