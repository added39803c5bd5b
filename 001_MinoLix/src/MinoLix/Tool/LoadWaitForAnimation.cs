using System.Collections.Generic;
using MinoLix.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Tool
{
    /// <summary>
    /// Puts a waiting animation (or a reply message) over a panel while its data is being fetched:
    /// an instance of the given prefab under the parent, made on first show and reused, hidden
    /// again on hide. Each parent has at most one animation and one message.
    /// </summary>
    public class LoadWaitForAnimation : Sington<LoadWaitForAnimation>
    {
        private Dictionary<Transform, GameObject> m_dicWaits = new Dictionary<Transform, GameObject>();
        private Dictionary<Transform, GameObject> m_dicMessages = new Dictionary<Transform, GameObject>();

        /// <summary>
        /// Shows or hides the waiting animation over parent.
        /// </summary>
        public void LoadWaite(GameObject prefab, Transform parent, bool bShow)
        {
            Show(m_dicWaits, prefab, parent, bShow);
        }

        /// <summary>
        /// Shows or hides the message over parent; its text says what eMsg reports.
        /// </summary>
        public void LoadResponseMsg(GameObject prefab, Transform parent, bool bShow, ResMessages eMsg)
        {
            GameObject obj = Show(m_dicMessages, prefab, parent, bShow);
            Text text = null == obj ? null : obj.GetComponentInChildren<Text>();
            if (bShow && null != text)
            {
                text.text = GetMessage(eMsg);
            }
        }

        private static string GetMessage(ResMessages eMsg)
        {
            switch (eMsg)
            {
                case ResMessages.Success: return "加载成功";
                case ResMessages.Unsuccess: return "加载失败，请稍后重试";
                default: return "暂无数据";
            }
        }

        private static GameObject Show(Dictionary<Transform, GameObject> dic, GameObject prefab, Transform parent, bool bShow)
        {
            if (null == parent)
            {
                return null;
            }
            GameObject obj;
            if (!dic.TryGetValue(parent, out obj) || null == obj)
            {
                if (!bShow || null == prefab)
                {
                    return null;
                }
                obj = Object.Instantiate(prefab, parent);
                obj.transform.SetAsLastSibling();
                dic[parent] = obj;
            }
            obj.SetActive(bShow);
            return obj;
        }
    }
}
