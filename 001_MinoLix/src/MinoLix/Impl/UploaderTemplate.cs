/*
 * Minimal uploader that shows which hooks a subclass overrides: an extra header in InitHeaders,
 * two values and a file in InitValues, logging in FinishUpload, and an AnalyseResult that reports
 * success for any reply. TestUpload creates one through ThreadHelper.
 */
using MinoLix.UploadMgr;
using MinoLix.Utility;
using LitJson;
using System;
using MinoLix.Tool;
using UnityEngine;
namespace MinoLix.Impl
{
    public class UploaderTemplate : Uploader
    {
        private string m_uploadData = "this is a test string.";

        public UploaderTemplate() : base("https://rc.render-service.example/index.php?r=api/test.upload")
        {
        }

        /// <summary>
        /// Adds the header myhead with value 1 after the base headers.
        /// </summary>
        public override void InitHeaders()
        {
            base.InitHeaders();
            AddHeader("myhead", new DataVariant(1));
        }

        /// <summary>
        /// Does not call base.InitValues, unlike most request classes here.
        /// </summary>
        public override void InitValues()
        {
            AddValue("data", new DataVariant(m_uploadData));
            AddValue("test1", new DataVariant(1024));
            // Attaches a fixed local file path with the true flag.
            AddFile("D:\\test.jpg", "file", true, "image/jpeg");
        }

        protected override void FinishUpload(UploadState eState)
        {
            UnityEngine.Debug.Log(GetName() + " finish with " + eState + " Exception: " + m_strError);
        }

        /// <summary>
        /// Any reply, including null, is logged and treated as success.
        /// </summary>
        protected override UploadState AnalyseResult(string strRecieve)
        {
            UnityEngine.Debug.Log(GetName() + " return " + strRecieve);
            return UploadState.UpState_Success;
        }

        public static void TestUpload()
        {
            // The created uploader is kept only in a local variable and is not used further.
            UploaderTemplate uploader = ThreadHelper.CreateUploader<UploaderTemplate>();
        }
    }
}
