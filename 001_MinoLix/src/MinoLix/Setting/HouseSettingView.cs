using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseManager;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.UIMgr;

namespace MinoLix.Setting
{
    /// <summary>
    /// The 2D side panel of the selected room ("地面"): names the room from the preset room names
    /// the server offers (asked once, when the view is bound; the fast material view sits inside
    /// it). Choosing a name renames the room.
    /// </summary>
    public class HouseSettingView : SidePanelViewPresenter
    {
        [SerializeField]
        private Dropdown m_ddRoomName = null;//房间名称

        private Room m_Room = null;
        private bool m_bFilling = false;

        protected override void PostInit()
        {
            base.PostInit();
            m_ddRoomName.onValueChanged.AddListener(OnRoomNameChanged);
            RoomNameRequest.PostRequest(new object[] { Sington<URLconfig>.Instance().RoomTypeUrl, m_Model });
        }

        /// <summary>
        /// Shows the settings of room; null leaves the panel empty.
        /// </summary>
        public void InitData(Room room)
        {
            m_Room = room;
            FillRoomNames();
        }

        public override void ApplyModelChanged()
        {
            FillRoomNames();
        }

        /// <summary>
        /// The preset names, with the room's own name first when it is not one of them.
        /// </summary>
        private void FillRoomNames()
        {
            List<string> lstNames = new List<string>(m_Model.Cast<HouseSettingModel>().GetPresetRoomNames());
            if (null != m_Room && !lstNames.Contains(m_Room.RoomName))
            {
                lstNames.Insert(0, m_Room.RoomName);
            }
            m_bFilling = true;
            m_ddRoomName.options.Clear();
            m_ddRoomName.AddOptions(lstNames);
            m_ddRoomName.value = null != m_Room ? lstNames.IndexOf(m_Room.RoomName) : 0;
            m_bFilling = false;
        }

        private void OnRoomNameChanged(int nIndex)
        {
            if (m_bFilling || null == m_Room || nIndex < 0 || nIndex >= m_ddRoomName.options.Count)
            {
                return;
            }
            m_Room.RoomName = m_ddRoomName.options[nIndex].text;
        }
    }
}
