/*
 * Looks up resource info by goods id instead of guid, reusing DownloadResInfo's parsing and
 * accessors.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Tool;
using MinoLix.Game.Event;
using MinoLix.UploadMgr;
using MinoLix.Utility;
using MinoLix.UIMgr;
using MinoLix.Net;
using MinoLix.DatabaseTableObj;
using MinoLix.DownloadMgr;
using MinoLix.DatabaseOption;
using LitJson;

namespace MinoLix.Impl
{
    public class DownloadGoodsInfo : DownloadResInfo
    {
        public DownloadGoodsInfo(string url, string goodsId) : base(url, "")
        {
            // Replaces the dictionary the base constructor built from an empty guid, so the
            // request carries goods_id and the shared type value but no guid.
            m_Dic = new Dictionary<string, string>();
            m_Dic.Add("goods_id", goodsId);
            m_Dic.Add("type", s_strType);
        }

        public static DownloadGoodsInfo PostRequestDownloadResInfoByGoodsId(string strGuid)
        {
            return ThreadHelper.CreateUploader<DownloadGoodsInfo>(Sington<Manager.ConfigMgr.URLconfig>.Instance().ResourcesInfoByIdUrl, strGuid);
        }
    }
}
