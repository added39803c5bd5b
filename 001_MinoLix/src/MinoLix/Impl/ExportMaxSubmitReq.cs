/*
 * Submits an export task for a saved home. InitValues packs the home guid, room name, save period,
 * model count, area and light flag as form values, and it adds the scene file as a binary upload.
 * AnalyseResult then reads the reply. On errorcode "0" the task guid from data.guid is exposed
 * through TaskGuid; otherwise the server message goes to ErrorWebMsg and a warning is logged. Both
 * properties stay null until a reply of the matching kind has been parsed.
 */
using MinoLix.UploadMgr;
using MinoLix.Utility;

namespace MinoLix.Impl
{
    internal class ExportMaxSubmitReq : Uploader
    {
        private int m_SaveTime;       //家保存时间
        private int m_ModelCount;     //模型数量
        private float m_ExportArea;   //房间总面积
        private string m_AreaName;      //导出测量房间名称
        private bool m_bExportLight;   //是否导出灯光
        private string m_homeGuid = string.Empty;
        private string m_SceneFile = string.Empty;
        /// <summary>
        /// Only stores the arguments; nothing is added to the request until InitValues runs, and
        /// the timeout is fixed at 5000.
        /// </summary>
        public ExportMaxSubmitReq(string url, string homeGuid, int saveTime, int ModelCount, float ExportArea, string AreaName, string sceneFile, bool ExportLight) : base(url, 5000)
        {
            m_homeGuid = homeGuid;
            m_SaveTime = saveTime;
            m_SceneFile = sceneFile;
            m_ModelCount = ModelCount;
            m_ExportArea = ExportArea;
            m_AreaName = AreaName;
            m_bExportLight = ExportLight;
        }

        /// <summary>
        /// Holds the raw errorcode text, so success is tested with a string comparison against "0",
        /// not a numeric one.
        /// </summary>
        protected string m_nErrorcode = "";
        public string ErrorWebMsg { get; private set; }
        public string TaskGuid { get; private set; }
        public override void InitValues()
        {
            base.InitValues();
            AddValue("home_guid", new DataVariant(m_homeGuid), true);
            AddValue("space", new DataVariant(m_AreaName), true);
            AddValue("save_day", new DataVariant(m_SaveTime), true);
            AddValue("res_cnt", new DataVariant(m_ModelCount), true);
            AddValue("area", new DataVariant(m_ExportArea), true);
            // The flag is sent as the integer 1 or 0, not as a boolean.
            if (m_bExportLight)
            {
                AddValue("light", new DataVariant(1), true);
            }
            else
            {
                AddValue("light", new DataVariant(0), true);
            }
            // The scene file is attached under the form field "file" with a generic binary content
            // type.
            AddFile(m_SceneFile, "file", false, "application/octet-stream");
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            LitJson.JsonData root = LitJson.JsonMapper.ToObject(strRecieve);
            m_nErrorcode = root["errorcode"].ToString();
            if (m_nErrorcode == "0")
            {
                UnityEngine.Debug.Log("[ExportMaxSubmitReq]   " + root["msg"].ToString());
                TaskGuid = root["data"]["guid"].ToString();
                return UploadState.UpState_Success;
            }
            else
            {
                ErrorWebMsg = root["msg"].ToString();
                UnityEngine.Debug.LogWarning("[ExportMaxSubmitReq] 导出Max任务提交失败！ errorcode:" + root["errorcode"].ToString() + "msg:" + ErrorWebMsg);
                return UploadState.UpState_InvalidData;
            }
        }
    }
}
