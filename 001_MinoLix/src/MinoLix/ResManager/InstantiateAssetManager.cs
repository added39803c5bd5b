using System.Collections.Generic;
using MinoLix.DatabaseTableObj;

namespace MinoLix.ResManager
{
    /// <summary>
    /// Spreads the making of loaded models over frames: items wait in order and each frame's
    /// Update hands one to its callback, so a house full of goods does not stall one frame.
    /// </summary>
    public class InstantiateAssetManager : SingtonWithComponent<InstantiateAssetManager>
    {
        public delegate void OnInstantiate(Resource res, object userData);

        Queue<InstantiateItem> m_Items = new Queue<InstantiateItem>();

        /// <summary>
        /// Queues the item; a null item is ignored.
        /// </summary>
        public void AddItem(InstantiateItem item)
        {
            if (item != null)
                m_Items.Enqueue(item);
        }

        public int Count
        {
            get { return m_Items.Count; }
        }

        void Update()
        {
            if (m_Items.Count == 0)
                return;
            InstantiateItem item = m_Items.Dequeue();
            if (item.Callback != null)
                item.Callback(item.Res, item.UserData);
        }
    }
}
