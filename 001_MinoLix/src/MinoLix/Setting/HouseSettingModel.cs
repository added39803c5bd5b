using System.Collections.Generic;
using MinoLix.UIMgr;

namespace MinoLix.Setting
{
    /// <summary>
    /// Model of the 2D room settings panel (HouseSettingView): the preset room names the server
    /// offers (filled by RoomNameRequest).
    /// </summary>
    public class HouseSettingModel : UIModel
    {
        private List<string> m_lstPresetRoomNames = new List<string>();

        /// <summary>
        /// Replaces the preset names and tells the bound views; null clears them.
        /// </summary>
        public void SetPresetRoomNames(List<string> lstNames)
        {
            m_lstPresetRoomNames = null != lstNames ? lstNames : new List<string>();
            PostChanged();
        }

        /// <summary>
        /// The preset room names; empty until the server has answered.
        /// </summary>
        public List<string> GetPresetRoomNames()
        {
            return m_lstPresetRoomNames;
        }
    }
}
