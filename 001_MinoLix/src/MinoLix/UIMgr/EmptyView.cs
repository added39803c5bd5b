/*
 * Supplies placeholder ViewPresenter components whose Show does nothing, so callers always get a
 * view object even when no real window exists.
 */
using MinoLix.TimerMgr;
using UnityEngine;

namespace MinoLix.UIMgr
{
    /// <summary>
    /// 空白视图，如果没有窗口，什么也不做
    /// </summary>
    class EmptyView : ViewPresenter
    {
        static GameObject s_FakeMain = null;
        static GameObject s_FakeStateMain = null;

        static EmptyView s_FakeMainView = null;
        static EmptyView s_FakeStateMainView = null;

        /// <summary>
        /// Index 0 returns the main placeholder; every other index, negative ones included, returns
        /// the state placeholder.
        /// </summary>
        public static ViewPresenter View(int nIndex)
        {
            if (0 == nIndex)
            {
                return GetMain();
            }
            else
            {
                return GetStateMain();
            }
        }

        public override void Show(bool active, ViewType eType)
        {
        }

        /// <summary>
        /// Each placeholder is created once on a new GameObject and cached in the statics. Unity's
        /// null comparison makes a destroyed object or component be rebuilt on the next call.
        /// </summary>
        static EmptyView GetMain()
        {
            if (null == s_FakeMainView)
            {
                if (null == s_FakeMain)
                {
                    s_FakeMain = new GameObject();
                }
                s_FakeMainView = s_FakeMain.AddComponent<EmptyView>();

            }
            return s_FakeMainView;
        }

        static EmptyView GetStateMain()
        {
            if (null == s_FakeStateMainView)
            {
                if (null == s_FakeStateMain)
                {
                    s_FakeStateMain = new GameObject();
                }
                s_FakeStateMainView = s_FakeStateMain.AddComponent<EmptyView>();
            }

            return s_FakeStateMainView;
        }
    }//EmptyView
}
