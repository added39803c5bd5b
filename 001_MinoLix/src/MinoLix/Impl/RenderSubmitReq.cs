/*
 * Submits a render task as a multipart form built from a RenderTask and a home guid. The form
 * carries the scene file, level and engine, fields that depend on the camera type, a JSON ext
 * value with the output size and scene statistics, and a preview thumbnail. AnalyseResult keeps
 * the errorcode as a string and, on failure, exposes the server message through ErrorWebMsg.
 */
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.DownloadMgr;
using MinoLix.Http;
using MinoLix.Tool;
using MinoLix.UploadMgr;
using MinoLix.Utility;
using LitJson;
using MinoLix.Manager.ConfigMgr;
using System;
using UnityEngine;

namespace MinoLix.Impl
{
    class RenderSubmitReq : Uploader
    {
        private RenderTask m_task;
        private string m_homeGuid = string.Empty;
        /// <summary>
        /// Raw errorcode string from the reply, where "0" means success.
        /// </summary>
        protected string m_nErrorcode = "";
        /// <summary>
        /// Set only when the errorcode is not "0".
        /// </summary>
        public string ErrorWebMsg { get; private set; }
        public RenderSubmitReq(string url, string homeGuid,RenderTask task) : base(url)
        {
            m_task = task;
            m_homeGuid = homeGuid;
        }

        public override void InitValues()
        {
            base.InitValues();
            AddValue("home_guid", new DataVariant(m_homeGuid));
            AddFile(m_task.Scene.File, "file", false, "application/octet-stream");
            // Level is sent as given, and Engine is sent as its integer enum value.
            AddValue("level", new DataVariant(m_task.Level));
            AddValue("engine", new DataVariant((int)m_task.Engine));
            
            // The title field is sent only when RoomName is non-empty.
            if (!string.IsNullOrEmpty(m_task.RoomName))
            {
                AddValue("title", new DataVariant(m_task.RoomName));
            }
            // Top-view cameras send the house preview as hx_file and a position made of x and y
            // joined by a pipe, for example 120|45. Other camera types send their enum value as
            // type instead.
            if (m_task.Camera.Type == ECameraType.TopView)
            {
                AddFile(m_task.HousePreviewImg, "hx_file", false, "image/jpeg");
                AddValue("position", new DataVariant(m_task.Vect2Pixels.x + "|" + m_task.Vect2Pixels.y));
            }
            else
            {
                AddValue("type", new DataVariant((int)m_task.Camera.Type));
            }
            JsonData data = new JsonData();
            // Only HRAY and VRAY set width, height and render_level. For any other engine those
            // keys are absent from ext, while the scene counts below are still added.
            switch(m_task.Engine)
            {
                case ERenderEngine.HRAY:
                    data["width"] = m_task.Hray.Width;
                    data["height"] = m_task.Hray.Height;
                    data["render_level"] = m_task.Level;
                    break;
                case ERenderEngine.VRAY:
                    data["width"] = m_task.Vray.Width;
                    data["height"] = m_task.Vray.Height;
                    data["render_level"] = m_task.Level;
                    break;
            }
            data["vertex"] = m_task.Scene.VertexCount;
            data["triangle"] = m_task.Scene.TriCount;
            data["material"] = m_task.Scene.MaterialsCount;
            data["directionalLight"] = m_task.Scene.DirectionalLightCount;
            data["areaLight"] = m_task.Scene.AreaLightCount;
            data["spotLight"] = m_task.Scene.SpotLightCount;
            data["pointLight"] = m_task.Scene.PointLightCount;
            // The whole object is serialised into one string field, so ext holds the size and
            // statistics as JSON text.
            AddValue("ext", new DataVariant(data.ToJson()));

            // The thumbnail is added last, with true as the flag, where the scene and preview
            // files above pass false.
            AddFile(m_task.ThumbnailImg, "preview", true, "image/jpeg");
        }
        
        protected override UploadState AnalyseResult(string strRecieve)
        {
            // There is no null check or try, so a null or non-JSON reply throws.
            JsonData json = JsonMapper.ToObject(strRecieve);
            m_nErrorcode = json["errorcode"].ToString();
            if (m_nErrorcode == "0")
            {
                UnityEngine.Debug.Log("[RenderSubmitReq]   " + json["msg"].ToString());
                return UploadState.UpState_Success;
            }
            else
            {
                ErrorWebMsg = json["msg"].ToString();
                UnityEngine.Debug.LogWarning("[RenderSubmitReq] 渲染任务提交失败！ errorcode:" + json["errorcode"].ToString() + "msg:" + ErrorWebMsg);
                return UploadState.UpState_InvalidData;
            }
        }

    }
}
