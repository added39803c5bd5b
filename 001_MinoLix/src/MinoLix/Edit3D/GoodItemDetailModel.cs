/*
 * Holds two string-keyed dictionaries of good detail and tip models; the read-only properties
 * return the live dictionaries, so callers fill and read them directly.
 */
using MinoLix.Exporter;
using MinoLix.Game.HouseManager;
using MinoLix.Manager;
using MinoLix.UIMgr;
using MinoLix.Utility;
using MinoLix.WebPage;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Edit3D
{
    class GoodItemDetailModel : UIModel
    {
        Dictionary<string, GoodDetailModel> m_dicGoodItemDetails = new Dictionary<string, GoodDetailModel>();
        Dictionary<string, GoodTipModel> m_dicGoodItemTips = new Dictionary<string, GoodTipModel>();
        public Dictionary<string, GoodDetailModel> DicGoodsItemDetails
        {
            get { return m_dicGoodItemDetails; }
        }
        public Dictionary<string, GoodTipModel> DicGoodsItemTips
        {
            get { return m_dicGoodItemTips; }
        }
    }
}
