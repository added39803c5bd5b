/*
 * Holds UI state flags for the 3D editing screen: OpenOrder is guarded by a lock, and
 * IsCameraSwitch acts as a one-shot signal.
 */
using UnityEngine;
using MinoLix.UIMgr;

namespace MinoLix.Edit3D
{
    public class Edit3DModel : UIModel
    {
        /// <summary>
        /// Lock object shared by both accessors of OpenOrder, so reads and writes of m_bOpenOrder
        /// are serialized.
        /// </summary>
        private object  m_objSync = new object();

        private bool m_bOpenOrder = false;
        public bool OpenOrder { //打开右侧的物品清单 或者 流程信息 或 选中家具列表
            get {
                lock (m_objSync) {
                    return m_bOpenOrder;
                }
            }
            set {
                lock (m_objSync)
                {
                    m_bOpenOrder = value;
                }
            }
        }

        bool m_IsChangeMenuList = false;
        public bool IsChangeMenuList {
            get { return m_IsChangeMenuList; } 
           set { m_IsChangeMenuList = value; }
        }

        bool m_bIsCameraSwitch = false;
        public bool IsCameraSwitch
        {
            // Reading consumes the flag: after it is set to true, the first get returns true and
            // clears it, and later gets return false until it is set again.
            get
            {
                if (m_bIsCameraSwitch)
                {
                    m_bIsCameraSwitch = false;
                    return true;
                }
                return false;
            }
            set
            {
                m_bIsCameraSwitch = value;
            }
        }

        //第三人称相机相关
        private bool m_bDrawCamera = true;
        public bool IsDrawCamera {
            get { return m_bDrawCamera; }
            set{ m_bDrawCamera = value; }
        }
    }
}
