/*
 * Holds the state behind a goods context menu: a selected Furniture and a GoodsInfo, each stored
 * and read back through its own accessors.
 */
using UnityEngine;
using MinoLix.ShopMall;
using MinoLix.Game;
using LitJson;
using MinoLix.Tool;
using MinoLix.Platforms;
using PritaDex.Utility;
using MinoLix.TransactionsServerLayer;
using LogUtils_X;
using PritaDex.Json;
using BooleanRT;
using MinoLix.UIMgr;
using MinoLix.PlayerControl;
using HS_HSL_WrapperCS;
using MinoLix.PartEdit;
using MinoLix.DatabaseTableObj;

namespace MinoLix.GoodsContextMenu
{
    public class GoodsContextMenuModel : UIModel
    {
        /// <summary>
        /// Lock object that guards only m_GoodsInfo; Selected and ClearSelected use m_SelectedFur
        /// without it, so the two fields are not updated together atomically.
        /// </summary>
        object m_objSync = new object();

        Furniture m_SelectedFur = null;

        GoodsInfo m_GoodsInfo = null;

        public Furniture Selected
        {
            get
            {
                return m_SelectedFur;
            }

            set
            {
                m_SelectedFur= value;
            }
        }

        public GoodsInfo GetGoodsInfo()
        {
            lock (m_objSync)
            {
                return m_GoodsInfo;
            }
        }

        public void SetGoodsInfo(GoodsInfo info)
        {
            lock (m_objSync)
            {
                m_GoodsInfo = info;
            }
        }

        /// <summary>
        /// Clears only the furniture; the stored goods info is kept.
        /// </summary>
        public void ClearSelected()
        {
            m_SelectedFur = null;
        }
    }
}
