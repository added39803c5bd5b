/*
 * Fetches a nested category tree as JSON, flattens it into CategoryList, and passes the result to
 * both the edit model and the local database. AnalyseResult checks the errorcode field, turns the
 * top-level data object into a key-to-node dictionary and hands it to GetCategoryDataObjList. That
 * method walks the tree recursively and gives each node its depth and a leaf flag. The first leaf
 * met in the walk is reported to the model through SetFirstCatId. On a nonzero errorcode, the code
 * and message are stored under a lock on this instance, and parse exceptions yield
 * UpState_ExceptionBase.
 */
using System.Collections.Generic;
using MinoLix.CupboardTool;
using MinoLix.DatabaseTableObj;
using MinoLix.DatabaseOption;
using MinoLix.Tool;
using MinoLix.UploadMgr;
using MinoLix.Utility;
using LitJson;
using UnityEngine;
using System;
namespace MinoLix.Impl
{
    public class NewCupboardCategoryRequest : Uploader
    {
        /// <summary>
        /// Holds the server error code from the last nonzero reply. GetErrorCode reads it under the
        /// same lock on this instance that AnalyseResult takes when writing it.
        /// </summary>
        protected int m_nErrorcode;
        protected string m_strErrorMsg = string.Empty;
        protected NewCupboardEditModel m_model = null;
        /// <summary>
        /// Flattened output of the category walk. Each node is added only after its children have
        /// been walked, so every parent appears after all of its descendants.
        /// </summary>
        public List<NewCupboardGoods> CategoryList=new List<NewCupboardGoods>();
        /// <summary>
        /// Counts the leaves seen during the walk. Only the leaf that brings the count to 1 is
        /// passed to SetFirstCatId.
        /// </summary>
        private int m_First = 0;
        /// <summary>
        /// Replaces the timeouts with 5000 for m_nTimeout and 10000 for the read and write
        /// timeouts, the same values the other list requests here use.
        /// </summary>
        public NewCupboardCategoryRequest(string url, NewCupboardEditModel model) : base(url)
        {
            m_strUrl = url;
            m_nTimeout = 5000;
            m_nReadTimeout = 10000;
            m_nWriteTimeout = 10000;
            m_model = model;
        }

        public int GetErrorCode()
        {
            lock (this)
            {
                return m_nErrorcode;
            }
        }

        /// <summary>
        /// Adds no form values and does not call base.InitValues, unlike most other requests here.
        /// </summary>
        public override void InitValues()
        {

        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            // A null reply is reported as invalid data without attempting a parse.
            if (null == strRecieve)
            {
                return UploadState.UpState_InvalidData;
            }

            try
            {
                JsonData json = JsonMapper.ToObject(strRecieve);
                if (json["errorcode"].ToString() == "0")
                {
                    JsonData data = json["data"];
                    // Starts the walk at index 0, which the method increments to 1, so top-level
                    // categories get Level 1. The id and pid arguments start empty.
                    GetCategoryDataObjList(System.Linq.Enumerable.ToDictionary(data.Keys, k => k, k => data[k]), 0, "", "");
                    // The model and the database fill receive the same list instance, in that
                    // order.
                    m_model.SetGoodsCategory(CategoryList);
                    Sington<DatabaseHelper>.Instance().NewCupboardGoodsDataFill(CategoryList);
                    return UploadState.UpState_Success;
                }
                else
                {

                    lock (this)
                    {
                        m_nErrorcode = Convert.ToInt32(json["errorcode"].ToString());
                    }
                    lock (this)
                    {
                        m_strError = json["msg"].ToString();
                    }
                    Debug.LogWarning("[CategoryRequest.AnalyseResult] error code: " + m_nErrorcode);
                    return UploadState.UpState_InvalidData;
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("[CategoryRequest.AnalyseResult] " + e.Message + "\n" + e.StackTrace);
                m_strError = e.Message;
                return UploadState.UpState_ExceptionBase;
            }
        }

        /// <summary>
        /// Recursive walk over one level of the tree. index is the parent's depth, and each node at
        /// this level gets index + 1.
        /// </summary>
        private void GetCategoryDataObjList(IDictionary<string, JsonData> Dic, int index, string id, string pid)
        {
            // Example: the root call passes 0, so top nodes get level 1; their children are walked
            // with 1 and get level 2.
            index++;
            JsonData values = null;
            foreach (string key in Dic.Keys)
            {
                Dic.TryGetValue(key, out values);
                if (values != null)
                {
                    NewCupboardGoods info = new NewCupboardGoods();
                    bool isson = false;
                    // Scans the node's keys only to detect a child key. The id, pid and title
                    // branches do nothing, and the loop stops as soon as child is found.
                    foreach (string ckey in values.Keys)
                    {
                        if (ckey == "id")
                        {
                        }
                        else if (ckey == "pid")
                        {
                        }
                        else if (ckey == "title")
                        {
                        }
                        else if (ckey == "child")
                        {
                            isson = true;
                            break;
                        }
                    }
                    // These fields are read directly. A node lacking pid, id, title, hide, sort or
                    // official, or with a non-numeric id or official, throws, and the whole parse
                    // ends in the catch of AnalyseResult.
                    info.ParentId = values["pid"].ToString();
                    info.GoodsCategoryId = values["id"].ToString();
                    info.CategoryName = values["title"].ToString();
                    info.Level = index;
                    info.ServerId = int.Parse(values["id"].ToString());
                    info.Hide = values["hide"].ToString();
                    info.Sort = values["sort"].ToString();
                    info.Official = int.Parse(values["official"].ToString());
                    // Nodes with a child key get IsEnd 0, and their children are walked one level
                    // deeper before the node itself is added.
                    if (isson)
                    {
                        info.IsEnd = 0;
                        GetCategoryDataObjList(System.Linq.Enumerable.ToDictionary(values["child"].Keys, k => k, k => values["child"][k]), index, info.GoodsCategoryId, info.ParentId);
                    }
                    else
                    {
                        // Leaves get IsEnd 1. Example: for a tree A with child B with child C, C
                        // is the first leaf and is reported with level 3.
                        info.IsEnd = 1;
                         m_First++;
                        if(m_First ==1)
                        {
                            m_model.SetFirstCatId(values["id"].ToString(),index);
                        }
                    }
                    // Because this runs after the recursion, the tree A → B → C ends up in the
                    // list as C, B, A.
                    CategoryList.Add(info);
                }
            }
        }
    }
}
