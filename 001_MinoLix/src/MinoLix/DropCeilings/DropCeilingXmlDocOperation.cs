/*
 * Keeps an undo/redo history of a room's drop-ceiling layout as XML snapshots, with m_xmlIndex on
 * the snapshot now shown (-1 when empty). TempSave serializes the room after cutting off redo
 * entries; Undo, Recover and RecoverToOrigin move the index and load that snapshot back. SetRoom
 * must come first, and every step updates the undo and redo buttons on DropCeilingEditView.
 */
using System.Collections.Generic;
using System.Xml;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using MinoLix.Utility;

namespace MinoLix.DropCeilings
{
    /// <summary>
    /// 使用XML记录临时保存的操作
    /// </summary>
    public class DropCeilingXmlDocOperation : Sington<DropCeilingXmlDocOperation>
    {
        private Room m_Room;
        private List<XmlDocument> m_lstXmlDocument = new List<XmlDocument>();
        private int m_xmlIndex = -1;
        public void SetRoom(Room room)
        {
            m_Room = room;
        }

        /// <summary>
        /// 是否刚进入就编辑悬挂吊顶
        /// </summary>
        /// <returns></returns>
        public bool HasDirty()
        {
            // After TempSaveReset the index is 0 of 1 (false); one TempSave later it is 1 of 2
            // (true); Undo back to 0 gives false again.
            return m_xmlIndex != 0 && m_lstXmlDocument.Count > 1;
        }
        /// <summary>
        /// 清除临时保存记录
        /// </summary>
        public void ClearTempSave()
        {
            m_lstXmlDocument.Clear();
            m_xmlIndex = -1;
            SetUnDoBtnInteractable(false);
            SetRecoverBtnInteractable(false);
        }
        /// <summary>
        /// 重置所有的临时记录，只保留当前操作的编辑状态
        /// </summary>
        public void TempSaveReset()
        {
            ClearTempSave();
            TempSave();
        }
        public void TempSave()
        {
            // 设置新记录点
            int nIndex = m_xmlIndex;
            // nIndex stays fixed while the list shrinks; e.g. at index 0 of 3, entries 1 and 2 are
            // dropped and the new snapshot becomes index 1.
            while (nIndex < m_lstXmlDocument.Count - 1)
            {
                m_lstXmlDocument.RemoveAt(m_xmlIndex + 1);
            }
            XmlDocument xmlDocument = new XmlDocument();
            m_Room.SerializeOutDropCeilingDataToDoc(xmlDocument);
            m_lstXmlDocument.Add(xmlDocument);
            m_xmlIndex++;
            SetUnDoBtnInteractable(m_xmlIndex >= 1);
            SetRecoverBtnInteractable(false);

        }

        private void TempLoad()
        {
            m_Room.SerializeInDropCeilingDataFromDoc(m_lstXmlDocument[m_xmlIndex]);
            SetUnDoBtnInteractable(m_xmlIndex >= 1);
            SetRecoverBtnInteractable(m_xmlIndex < m_lstXmlDocument.Count - 1);
        }

        public void Undo()
        {
            // Clamped at 0, so repeated Undo reloads the first snapshot; TempLoad needs at least
            // one snapshot in the list.
            --m_xmlIndex;
            if (m_xmlIndex < 0)
            {
                m_xmlIndex = 0;
            }
            TempLoad();
        }

        public void Recover()
        {
            ++m_xmlIndex;
            // Clamped to the last snapshot, so Recover at the end reloads the current one.
            if (m_xmlIndex > m_lstXmlDocument.Count - 1)
            {
                m_xmlIndex = m_lstXmlDocument.Count - 1;
            }
            TempLoad();
        }

        public void RecoverToOrigin()
        {
            m_xmlIndex = 0;
            TempLoad();
        }

        void SetUnDoBtnInteractable(bool bInteractable)
        {
            Sington<UIController>.Instance().GetView<DropCeilingEditView>().ChangeUndoBtn(bInteractable);
        }

        void SetRecoverBtnInteractable(bool bInteractable)
        {
            Sington<UIController>.Instance().GetView<DropCeilingEditView>().ChangeRedoBtn(bInteractable);
        }
    }
}
