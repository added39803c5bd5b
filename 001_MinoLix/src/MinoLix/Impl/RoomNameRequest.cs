/*
 * Fetches a list of preset room names and gives them to a HouseSettingModel. AnalyseResult expects
 * data to be a JSON array, converts every element to a string and passes the list to
 * SetPresetRoomNames when errorcode is 0. Otherwise it stores the numeric errorcode. A null reply
 * is invalid data, and parse exceptions return UpState_ExceptionBase.
 */
using MinoLix.DatabaseDBHelper;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.DownloadMgr;
using MinoLix.Http;
using MinoLix.Tool;
using MinoLix.UploadMgr;
using MinoLix.Utility;
using LitJson;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Setting;
using System.Collections.Generic;
using System;
using Mono.Data.Sqlite;
using UnityEngine;
using MinoLix.Game.Event;

namespace MinoLix.Impl
{
    class RoomNameRequest : Uploader
    {
        protected int m_nErrorcode;
        /// <summary>
        /// Receives the parsed room names through SetPresetRoomNames on a successful reply.
        /// </summary>
        protected HouseSettingModel m_model = null;
        protected RoomNameListEvent m_event = null;
        public RoomNameRequest(string url, HouseSettingModel model) : base(url)
        {
            // Uses a connect timeout of 5000 and read and write timeouts of 10000, as the other
            // list requests do.
            m_strUrl = url;
            m_nTimeout = 5000;
            m_nReadTimeout = 10000;
            m_nWriteTimeout = 10000;
            m_model = model;
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (null != strRecieve)
            {
                try
                {
                    // A new list is built for each reply and passed to the model only after every
                    // entry has been read, so a failure partway through leaves the model
                    // unchanged.
                    List<string> roomNames = new List<string>();
                    JsonData json = JsonMapper.ToObject(strRecieve);
                    if (json["errorcode"].ToString() == "0")
                    {
                        for (int i = 0; i < json["data"].Count; i++)
                        {
                            // Each element goes through ToString, so a numeric element such as 3
                            // is added as "3".
                            roomNames.Add(json["data"][i].ToString());
                        }
                        m_model.SetPresetRoomNames(roomNames);
                        return UploadState.UpState_Success;
                    }
                    else
                    {
                        // Convert.ToInt32 throws on a non-numeric code, which the catch below
                        // turns into UpState_ExceptionBase.
                        m_nErrorcode = Convert.ToInt32(json["errorcode"].ToString());
                        return UploadState.UpState_InvalidData;
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.Log("GoodsListRequest::  " + e.Message);
                    return UploadState.UpState_ExceptionBase;
                }
            }
            else
            {
                return UploadState.UpState_InvalidData;
            }
        }
        /// <summary>
        /// Passes obj to ThreadHelper unchanged and discards the created uploader.
        /// </summary>
        public static void PostRequest(object[] obj)
        {
            ThreadHelper.CreateUploader<RoomNameRequest>(obj);
        }
    }
}
