/*
 * Requests one page of goods in a category and reconciles it with the local image cache.
 * InitValues sends the category id, the page number and size, an optional keyword and the resource
 * kind. AnalyseResult parses every list entry into a GoodsListInfo, then builds a GoodsItem from
 * each one. It looks up a stored record by ResGuid to decide whether the cached image can be
 * reused, then hands the whole page and the total count to the ModelInterface. A server error sets
 * the error code, and any exception during parsing is logged and reported as ExceptionBase.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Edit3D;
using MinoLix.Tool;
using MinoLix.UploadMgr;
using MinoLix.Utility;

namespace MinoLix.Impl
{
    //{"data":{"count":"0","list":[]},"errorcode":0,"msg":"操作成功"}

    public class GoodsListInfo
    {
        public string guid { get; set; }
        public string title { get; set; }
        public string img { get; set; }
        /// <summary>
        /// Modification time as an integer; it is compared with the stored UpdateTime to decide
        /// whether a cached image is stale.
        /// </summary>
        public int mdy_time { get; set; }
        public string cid0 { get; set; }
        public string cid1 { get; set; }
        public string cid2 { get; set; }
        public string goods_id { get; set; }

        /// <summary>
        /// Size read from the entry's 3d_ext X, Y and Z; it is zero when any part of 3d_ext cannot
        /// be read.
        /// </summary>
        public UnityEngine.Vector3 vSize { get; set; }

        /// <summary>
        /// Placement from 3d_ext cast to PlaceType, or Invalid when the extension data cannot be
        /// read.
        /// </summary>
        public MinoLix.Game.PlaceType ePlaceType { get; set; }
    }

    internal class GoodsListRequest : Uploader
    {
        protected int m_nErrorcode = 0;
        protected ModelInterface m_Model;
        protected string m_categoryId;
        protected string m_keyword;
        protected int m_level;
        protected int m_ResourceKind;

        protected string m_strErrorMsg = string.Empty;
        protected int m_pageNum = 1;
        protected int m_pageSize = 10;

        public GoodsListRequest(string url, ModelInterface model, string categoryId, int pageNum, int pageSize, string keyword, int level, int kind)
            : base(url, 5000)
        {
            m_strUrl = url;
            m_nTimeout = 5000;
            m_nReadTimeout = 10000;
            m_nWriteTimeout = 10000;
            m_Model = model;
            m_categoryId = categoryId;
            m_pageNum = pageNum;
            m_pageSize = pageSize;
            m_keyword = keyword;
            m_level = level;
            m_ResourceKind = kind;
        }

        public int GetErrorCode()
        {
            lock (this)
            {
                return m_nErrorcode;
            }
        }

        public void SetErrorCode(int nErrorCode)
        {
            lock (this)
            {
                m_nErrorcode = nErrorCode;
            }
        }

        public override void InitValues()
        {
            // Level 2 filters by cid1; any other level sends the id as cid2.
            if (m_level == 2)
            {
                AddValue("cid1", new DataVariant(m_categoryId), true);
            }
            else
            {
                AddValue("cid2", new DataVariant(m_categoryId), true);
            }
            AddValue("p", new DataVariant(m_pageNum), true);
            AddValue("size", new DataVariant(m_pageSize), true);
            // A null or empty keyword is left out of the request entirely.
            if (!string.IsNullOrEmpty(m_keyword))
            {
                AddValue("keyword", new DataVariant(m_keyword), true);
            }

            AddValue("official", new DataVariant(m_ResourceKind), true);
        }

        
        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {
                try
                {
                    IList<GoodsListInfo> lListInfo = new List<GoodsListInfo>();
                    LitJson.JsonData root = LitJson.JsonMapper.ToObject(strRecieve);
                    if (root["errorcode"].ToString() == "0")
                    {

                        // count goes to GoodsPager as totalCnt together with the page number and
                        // size, separately from the number of entries in list.
                        int totalCnt = Convert.ToInt32(root["data"]["count"].ToString());
                        LitJson.JsonData list = root["data"]["list"];
                        for (int i = 0; i < list.Count; i++)
                        {
                            GoodsListInfo goodsInfo = new GoodsListInfo();
                            goodsInfo.guid = list[i]["guid"].ToString();
                            goodsInfo.title = list[i]["title"].ToString();
                            goodsInfo.img = list[i]["img"].ToString();
                            goodsInfo.mdy_time = int.Parse(list[i]["mdy_time"].ToString());
                            goodsInfo.goods_id = list[i]["goods_id"].ToString();
                            goodsInfo.cid0 = list[i]["cid0"].ToString();
                            goodsInfo.cid1 = list[i]["cid1"].ToString();
                            goodsInfo.cid2 = list[i]["cid2"].ToString();
                            // The inner try makes 3d_ext optional: any failure while reading it
                            // gives PlaceType.Invalid and a zero size instead of dropping the
                            // entry. If the size parses but Placement fails, the catch still
                            // resets the size to zero.
                            try
                            {
                                UnityEngine.Vector3 vSize = UnityEngine.Vector3.zero;
                                vSize.x = float.Parse(list[i]["3d_ext"]["X"].ToString());
                                vSize.y = float.Parse(list[i]["3d_ext"]["Y"].ToString());
                                vSize.z = float.Parse(list[i]["3d_ext"]["Z"].ToString());
                                goodsInfo.vSize = vSize;

                                goodsInfo.ePlaceType = (MinoLix.Game.PlaceType)int.Parse(list[i]["3d_ext"]["Placement"].ToString());
                            }
                            catch
                            {
                                goodsInfo.ePlaceType = MinoLix.Game.PlaceType.Invalid;
                                goodsInfo.vSize = UnityEngine.Vector3.zero;
                            }

                            lListInfo.Add(goodsInfo);
                        }

                        IList<GoodsItem> lGoodsItem = new List<GoodsItem>();
                        foreach (GoodsListInfo info in lListInfo)
                        {
                            // Same file-name rule as the other requests here. For
                            // ".../abc.jpg?t=1", the last segment splits on '.' and the extension
                            // loses its query, giving abc.jpg under the user's goods image folder.
                            string[] imgLinkStrSplit = info.img.Split('/');
                            string[] imgFileNameStrSplit = imgLinkStrSplit[imgLinkStrSplit.Length - 1].Split('.');
                            string[] imgNameStrSplit = imgFileNameStrSplit[1].Split('?');
                            string strLocalPath = System.IO.Path.Combine(Sington<UserHelper>.Instance().GetGoodImagePath(), imgFileNameStrSplit[0] + "." + imgNameStrSplit[0]);

                            GoodsItem Item = new GoodsItem();
                            // The deepest nonzero category wins. With cid0 "3", cid1 "17" and cid2
                            // "0", CategoryId is "17" and CategoryPath is "3/17/0"; when cid1 and
                            // cid2 are both "0", cid0 is used.
                            Item.CategoryId = (info.cid2 != "0" ? (info.cid2) : (info.cid1 != "0" ? (info.cid1) : (info.cid0)));
                            Item.CategoryPath = (info.cid0 + "/" + info.cid1 + "/" + info.cid2);
                            Item.Name = info.title;
                            Item.GoodsGuid = info.goods_id;
                            Item.ImgUrl = info.img;
                            Item.LocalPath = strLocalPath;
                            Item.ResGuid = info.guid;
                            Item.X = info.vSize.x;
                            Item.Y = info.vSize.y;
                            Item.Z = info.vSize.z;
                            Item.Position = (int)info.ePlaceType;
                            Item.UpdateTime = info.mdy_time;

                            Dictionary<string, object> search = new Dictionary<string, object>();
                            search.Add("ResGuid", Item.ResGuid);
                            // A stored record for the same ResGuid decides whether the image file
                            // at strLocalPath can be reused.
                            GoodsItem newItem = Sington<DatabaseHelper>.Instance().SelectDataOne<GoodsItem>(Item.GetTableName(), search);

                            if (newItem != null)
                            {
                                // A matching UpdateTime means the stored record is current, so
                                // IsExists only reflects whether the file is actually on disk.
                                if (Item.UpdateTime == newItem.UpdateTime)
                                {
                                    if (File.Exists(strLocalPath))
                                    {
                                        Item.IsExists = true;
                                    }
                                    else
                                    {
                                        Item.IsExists = false;
                                    }
                                }
                                else
                                {
                                    // A changed UpdateTime marks the local image as outdated: any
                                    // file there is deleted and IsExists is false.
                                    Item.IsExists = false;
                                    if (File.Exists(strLocalPath))
                                    {
                                        EmFile.Delete(strLocalPath);
                                    }
                                }
                            }
                            else
                            {
                                // With no stored record, any file already at that path is deleted
                                // and IsExists is false.
                                Item.IsExists = false;
                                if (File.Exists(strLocalPath))
                                {
                                    EmFile.Delete(strLocalPath);
                                }
                            }

                            lGoodsItem.Add(Item);
                        }

                        // The model receives the page only after every item has been checked. An
                        // exception in any item skips this call and returns ExceptionBase instead.
                        m_Model.GoodsPager(lGoodsItem, m_categoryId, totalCnt, m_pageNum, m_pageSize);
                        return UploadState.UpState_Success;
                    }
                    else
                    {
                        // Server-side failures return InvalidData, unlike parse exceptions, which
                        // return ExceptionBase.
                        SetErrorCode(Convert.ToInt32(root["errorcode"].ToString()));
                        m_strErrorMsg = root["msg"].ToString();
                        return UploadState.UpState_InvalidData;
                    }
                }
                catch (System.Exception ex)
                {

                    UnityEngine.Debug.Log("GoodsListRequest::  " + ex.Message);
                    return UploadState.UpState_ExceptionBase;
                }
            }
            else
            {
                // A null reply returns InvalidData without logging anything.
                return UploadState.UpState_InvalidData;
            }
        }
    }
}
