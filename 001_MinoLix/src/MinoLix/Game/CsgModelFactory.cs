/*
 * Keeps one BrushManager per name in a static table, so any caller asking for the same name shares
 * the same manager. Get by name creates a manager lazily when none is stored, while Get by polygon
 * only looks one up under the owning model's game object name and never creates.
 */
using System;
using System.Collections.Generic;

using Sellelia.SabreCSG;

using UnityEngine;

namespace MinoLix.Game
{
    public static class CsgModelFactory
    {
        // 用名字做唯一标识(for 建筑物表)
        static Dictionary<string, BrushManager> m_BrushManagers = new Dictionary<string, BrushManager>();

        public static BrushManager Get(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                // An empty name is replaced with a fresh GUID, so the call always gets a newly
                // created manager that no other name lookup can reach.
                name = Guid.NewGuid().ToString();
            }
            BrushManager manager = null;
            m_BrushManagers.TryGetValue(name, out manager);
            if (manager == null)
            {
                manager = Create(name);
            }
            return manager;
        }
        /// 由于历史原因，一些编辑只是通过画flag poly来进行展示，这样逻辑部分可以在2维里一样走，而不指定csg模型
        /// 编辑基类无法响应真实的csg面，因此要求编辑实体指定自身所属的csg
        public static BrushManager Get(FlagPolygon polygon)
        {
            if (polygon == null || null == polygon.Owner)
            {
                return null;
            }
            BrushManager manager = null;
            m_BrushManagers.TryGetValue(polygon.Owner.gameObject.name, out manager);
            return manager;
        }
        /// <summary>
        /// A constructor exception is swallowed and yields null; nothing is stored then, so the
        /// next Get for that name tries again.
        /// </summary>
        static BrushManager Create(string name)
        {
            try
            {
                BrushManager manager = new BrushManager(name);
                if(manager != null)
                {
                    m_BrushManagers[name] = manager;
                }
                return manager;
            }
            catch
            {
                return null;
            }
        }
    }
}
