/*
 * Thread-safe in-memory store of byte arrays by string key, held within a size limit. Three
 * parallel lists hold the key, data and use count of each entry at the same index, and every add
 * or remove changes all three together so those indices stay aligned. AddCache replaces any entry
 * with the same key, appends the new one at the end, then calls Collect, which removes entries
 * from the front (the oldest added) until the total size fits the limit. Every public method takes
 * m_syncObj; C# locks are reentrant, so the nested calls between these methods do not block.
 */
using System.Collections.Generic;

namespace MinoLix.Main
{
    ///Cache缓存数据管理
    public class CacheManager : Sington<CacheManager>
    {
        /// <summary>
        /// Number of bytes in one MB, used to convert the limit between MB and bytes.
        /// </summary>
        private const int MB_SIZE = (1024 * 1024);

        //缓存键，value由键存储
        private List<string> m_lstKeys = new List<string>();
        //缓存
        private List<byte[]> m_lstCache = new List<byte[]>();
        //当前缓存已被使用的次数（后续可作为清楚cache的策略参考）
        private List<int> m_lstUsedCount = new List<int>();

        /// <summary>
        /// Limit in MB, 100 by default; setting it runs Collect at once, so lowering it evicts
        /// straight away.
        /// </summary>
        private int m_maxCacheSize_MB = 100;     //最大缓存大小（默认100MB）
        public int MaxCacheSize_MB { 
            get { return this.m_maxCacheSize_MB; }
            set
            {
                this.m_maxCacheSize_MB = value;
                Collect();//设置后即进行清理回收数据操作
            }
        }

        /// <summary>
        /// 最大缓存大小（单位，byte，超过要回收旧的内存）
        /// </summary>
        public long MaxCacheSize_Byte {
            // Casting to long before multiplying keeps large limits from overflowing int; for
            // example 4096 MB is 2^32 bytes.
            get { return  (long)this.m_maxCacheSize_MB * MB_SIZE; }
            set
            {
                // Integer division drops any part of a MB: 1572864 bytes (1.5 MB) becomes 1 MB,
                // and anything under 1 MB becomes 0, after which Collect evicts entries until the
                // total size is zero.
                this.MaxCacheSize_MB = (int)(value / MB_SIZE);
            }
        }

        private object m_syncObj = new object();

        /// <summary>
        /// 添加Cache缓存
        /// </summary>
        /// <param name="key">缓存对应的键</param>
        /// <param name="cache">要缓存的数据（字节流）</param>
        public void AddCache(string key, byte[] cache)
        {
            lock (m_syncObj)
            {
                // Removing first keeps each key in the list once; a re-added key moves to the end,
                // counts as newest, and its use count starts again at 0.
                RemoveCache(key);
                this.m_lstKeys.Add(key);
                this.m_lstCache.Add(cache);
                this.m_lstUsedCount.Add(0);

                //达到缓冲大小进行回收处理
                Collect();
            }
        }

        /// <summary>
        /// 清除指定键的缓存数据
        /// </summary>
        /// <param name="key"></param>
        public void RemoveCache(string key)
        {
            lock (m_syncObj)
            {
                int nIndex = this.m_lstKeys.IndexOf(key);
                if (nIndex >= 0)
                {
                    RemoveCache(nIndex);
                }
            }
        }

        /// <summary>
        /// 清除所有缓存
        /// </summary>
        public void ClearCache()
        {
            lock (m_syncObj)
            {
                this.m_lstKeys.Clear();
                this.m_lstCache.Clear();
                this.m_lstUsedCount.Clear();
            }
        }

        /// <summary>
        /// 统计当前缓存的所有数据占用的总内存大小
        /// </summary>
        /// <returns></returns>
        public long GetCurrentCacheSize()
        {
            lock (m_syncObj)
            {
                long nTotalCount = 0;
                for (int i = 0; i < this.m_lstCache.Count; i++)
                {
                    nTotalCount += this.m_lstCache[i].Length;
                }
                return nTotalCount;
            }
        }

        /// <summary>
        /// 使用键获取缓存数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public byte[] GetCache(string key)
        {
            lock (m_syncObj)
            {
                int nIndex = this.m_lstKeys.IndexOf(key);
                if (nIndex < 0)
                {
                    return null;
                }
                else
                {
                    // Collect does not read this count; eviction depends on position only.
                    this.m_lstUsedCount[nIndex]++;  //累加被应用次数，后续可根据此统计缓存清理策略
                    return this.m_lstCache[nIndex];
                }
            }
        }


        /// <summary>
        /// 从属性列表清除指定下标的缓存
        /// </summary>
        /// <param name="index"></param>
        private void RemoveCache(int index)
        {
            lock (m_syncObj)
            {
                this.m_lstKeys.RemoveAt(index);
                this.m_lstCache.RemoveAt(index);
                this.m_lstUsedCount.RemoveAt(index);
            }
        }

        /// <summary>
        /// 缓存数据回收（策略：先移除索引靠前的（相当于考虑先进先出））
        /// </summary>
        private void Collect()
        {
            lock (m_syncObj)
            {
                long nCurrentSize = GetCurrentCacheSize();
                // Example: with a 100 MB limit and entries of 60, 30 and 20 MB (110 in total), the
                // first 60 MB entry is removed, leaving 50. An entry larger than the limit is
                // removed too, even if it was just added.
                while ((nCurrentSize > this.MaxCacheSize_Byte) && this.m_lstKeys.Count > 0)
                {
                    nCurrentSize -= this.m_lstCache[0].Length;
                    RemoveCache(0);
                }
            }
        }
    }
}
