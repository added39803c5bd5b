/*
 * Uploads an object group together with an image to URLconfig.HSLightsGroupAddUrl and stores the
 * id returned by the server on the group. The constructor flattens the given JSON and the group's
 * DataInfo into string fields. InitValues posts those fields with the image file, and
 * AnalyseResult reads the reply and writes the Guid back.
 */
using MinoLix.Game;
using LitJson;
using System.Collections.Generic;
using MinoLix.Utility;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tool;
using MinoLix.UploadMgr;

namespace MinoLix.Impl
{
    internal class LightsGroupUpload : Uploader
    {
        /// <summary>
        /// Form fields collected once in the constructor and posted by InitValues.
        /// </summary>
        Dictionary<string, string> m_Dic = new Dictionary<string, string>();
        ObjectGroup m_ObjectGroup;
        JsonData m_jsonData;
        string m_strFilePath = "";

        public LightsGroupUpload(ObjectGroup obj, string imagePath, JsonData jsonData)
            : base(Sington<URLconfig>.Instance().HSLightsGroupAddUrl, 50000)
        {
            // Write and read limits are set to the same 50000 ms that is passed to the base.
            SetWriteTimeout(50000);
            SetReadTimeout(50000);

            m_strFilePath = imagePath;
            m_jsonData = jsonData;
            m_ObjectGroup = obj;
            // With a null group, no fields are collected and jsonData is never read, so only the
            // image is posted.
            if (m_ObjectGroup != null)
            {
                // Each top-level entry becomes a string field through JsonData.ToString. jsonData
                // must be a JSON object and must not already contain an ext key, or the Add below
                // throws.
                foreach (KeyValuePair<string, JsonData> pair in System.Linq.Enumerable.ToDictionary(m_jsonData.Keys, k => k, k => m_jsonData[k]))
                {
                    m_Dic.Add(pair.Key, pair.Value.ToString());
                }
                string ext = m_ObjectGroup.DataInfo.ToJson();
                m_Dic.Add("ext", ext);
            }
        }


        #region 重写父类的方法
        public override void InitValues()
        {
            base.InitValues();

            foreach (string key in m_Dic.Keys)
            {
                AddValue(key, new DataVariant(m_Dic[key]), true);
            }
            // The image is posted as form field img with type image/jpeg, whatever its actual
            // format.
            AddFile(m_strFilePath, "img", false, "image/jpeg");
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            try
            {
                JsonData jsonData = JsonMapper.ToObject(strRecieve);
                if (jsonData["errorcode"].ToString() == "0")
                {
                    Sington<UIHelper>.Instance().LogMessage("打组上传成功", HUD.MessageColor.Black);
                    if (m_ObjectGroup != null)
                    {
                        // On a successful reply, the data value becomes the group's Guid.
                        m_ObjectGroup.DataInfo.Guid = jsonData["data"].ToString();
                    }
                    return UploadState.UpState_Success;
                }
                string msg = string.Format("打组上传失败(错误码{0}):{1}", jsonData["errorcode"].ToString(), jsonData["msg"].ToString());
                Sington<UIHelper>.Instance().LogMessage(msg, HUD.MessageColor.Black);
            }
            catch
            {
                // Reached on unparsable JSON or a missing errorcode, msg or data key, which all
                // end as invalid data.
                Sington<UIHelper>.Instance().LogMessage("打组上传发生数据流异常，请稍后重试", HUD.MessageColor.Black);
                return UploadState.UpState_InvalidData;
            }

            return UploadState.UpState_InvalidData;
        }
        #endregion
        public static LightsGroupUpload Create(ObjectGroup obj, string imagePath, JsonData jsonData)
        {
            return MinoLix.Tool.ThreadHelper.CreateUploader<LightsGroupUpload>(new object[] { obj, imagePath, jsonData });
        }
    }
}
