/*
 * Shows and edits the current house's blueprint details in a popup view. PreShow fills the title,
 * room, hall and bathroom counts, area and timestamps from a copy of the house info. OnShow then
 * starts a coroutine that posts a details request and waits for it to finish. On success, the
 * preview image is read from a local file, which is downloaded first when it is missing, while a
 * wait animation covers the image area. Closing validates the edited title and writes the updated
 * info back to the house before hiding the view.
 */
using MinoLix.CameraMgr;
using MinoLix.Net;
using MinoLix.UIMgr;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;



namespace MinoLix.Edit3D
{   


    public class BluePrintInfoView : ViewPresenter
    {
        public GameObject m_CloseBtn;
        public InputField m_Title;
        public Text m_House;
        public Text m_Hall;
        public Text m_Toilet;
        public Text m_Area;
        public Image m_Img;
        public GameObject m_waitPrefab;
        public Text m_CreateTiem;
        public Text m_ModifyTiem;


        /// <summary>
        /// Holds the details request from the moment it is posted until its result has been read;
        /// HouseModelDetailsReq sets it back to null afterwards.
        /// </summary>
        Impl.HouseModelDetailsRequest m_reqHouseModelDetails = null;

        protected override void PostInit()
        {    
            UIEventListener.Get(m_CloseBtn).onClick = ClickCloseBtn;
        }
        protected override void PreShow()
        {
            Game.HouseManager.HouseInfo info = Sington<Game.HouseManager.House>.Instance().GetHouseInfoCopy();
            m_Title.text = info.m_strName;
            m_House.text = info.m_nRoomCount.ToString();
            m_Hall.text = info.m_nHallCount.ToString();
            m_Toilet.text = info.m_nBathRoomCount.ToString();
            // Area is written with three decimals, so 85.5 shows as "85.500".
            m_Area.text = info.m_fArea.ToString( "f3");
            m_CreateTiem.text = info.m_strCreateTime;
            m_ModifyTiem.text = info.m_strModifyTime;
        }
        protected override void OnShow()
        {
            base.OnShow();

            StartCoroutine(HouseModelDetailsReq());
        }


        private void ClickCloseBtn(GameObject obj)
        {
            Game.HouseManager.HouseInfo info = Sington<Game.HouseManager.House>.Instance().GetHouseInfoCopy();
            // A title containing any character from GetInvalidFileNameChars is rejected with a
            // message and the view stays open. For example, "Room/1" has '/' at index 4, so
            // IndexOfAny returns 4 and nothing is saved.
            if (m_Title.text != null)
            {
                // 部分非法文件名
                char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
                if (invalidFileNameChars != null)
                {
                    int nLength = m_Title.text.IndexOfAny(invalidFileNameChars);
                    if (nLength != -1)
                    {
                        

                        Sington<Tool.UIHelper>.Instance().LogMessage("名称存在不合法字符",HUD.MessageColor.Black);
                        return;
                    }
                    info.m_strName = m_Title.text;
                }
             }
            else
            {
                info.m_strName = "";
            }
            // Reached only when the title passed the check, so the edited copy replaces the house
            // info before the view is closed.
            Sington<Game.HouseManager.House>.Instance().SetHouseInfo(info, true);
            Sington<Tool.UIHelper>.Instance().ShowBluePrintInfo(false);
        }

        /// <summary>
        /// Passed into the request, and read back after success through GetHouseModelImgUrl and
        /// GetHouseDetails.
        /// </summary>
        DesignNav.DesignNavModel m_DesignNavModel = new DesignNav.DesignNavModel();

        private IEnumerator HouseModelDetailsReq()
        {
            // Shows the wait animation over the image's parent; DownloadHoseModelImg hides it once
            // the image is loaded or the download fails.
            Sington<Tool.LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, m_Img.transform.parent, true);
            Game.HouseManager.HouseInfo info = Sington<Game.HouseManager.House>.Instance().GetHouseInfoCopy();
            Game.Event.HouseModelDetailsEvent _event = new Game.Event.HouseModelDetailsEvent(null);
            _event.Img = m_Img;

            object[] obj = 
                {
                    Sington<Manager.ConfigMgr.URLconfig>.Instance().HouseModelDetailsUrl,
                    info.m_strHouseGuid,
                    m_DesignNavModel
                };
            m_reqHouseModelDetails = Impl.HouseModelDetailsRequest.PostRequest(obj);
            yield return new AsyncNetOp(m_reqHouseModelDetails);//完成一次
           
            // Must run before the field is cleared below, because it reads the finished request's
            // state and error code from m_reqHouseModelDetails.
            RequestHouseModelDetailsData();
            m_reqHouseModelDetails = null;
            yield break;
        }

        private void RequestHouseModelDetailsData()
        {
            if (m_reqHouseModelDetails == null)
            {
                return;
            }

            UploadMgr.UploadState eState = m_reqHouseModelDetails.GetState();
            switch (eState)
            {
                case UploadMgr.UploadState.Succeed:
                    string ImgUrl = m_DesignNavModel.GetHouseModelImgUrl();
                    DatabaseTableObj.HouseModelDetails houseModelDetails = m_DesignNavModel.GetHouseDetails();
                    StartCoroutine(DownloadHoseModelImg(ImgUrl, houseModelDetails.ImgPath, m_Img, houseModelDetails));
                    break;

                default://请求失败
                    // Error code 40001 gets its own data-not-found message; any other non-success
                    // state logs the generic failure text.
                    if (m_reqHouseModelDetails.GetErrorCode() == 40001)
                    {
                        Sington<Tool.UIHelper>.Instance().LogMessage("数据不存在(~@~)  ErrorCode ： 40001",HUD.MessageColor.Black);
                        return;
                    }
                    Sington<Tool.UIHelper>.Instance().LogMessage("详细信息请求失败(~@~)",HUD.MessageColor.Black);
                    break;
            }
        }

        private IEnumerator DownloadHoseModelImg(string  url, string ImgPath, Image img, DatabaseTableObj.HouseModelDetails info)
        {
            bool bState = false;
            // A file already at ImgPath is reused without downloading; otherwise bState takes the
            // download's success flag.
            if (File.Exists(ImgPath))
            {
                bState = true;
            }
            else
            {
                object[] obj2 = { url, ImgPath, 10000, info };
                Impl.HouseModelDetailsImgDowload houseModelImgDownload = Impl.HouseModelDetailsImgDowload.Download(obj2);
                yield return new AsyncNetOp(houseModelImgDownload);//完成一次
                bState = houseModelImgDownload.IsDownloadSuccess();
            }

            if (bState)
            {
                // The target Image is passed as the callback's state object and cast back, so the
                // sprite goes to the image given to this coroutine. The sprite spans the whole
                // texture with a centred pivot, and the wait animation is hidden only when a
                // texture was loaded.
                Sington<Tool.LoadImg>.Instance().LoadTexture(ImgPath, (string path, Texture2D texture, System.Object obj) =>
                {
                    if (texture != null)
                    {
                        Image img1 = obj as Image;
                        img1.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                        Sington<Tool.LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, img1.transform.parent, false);
                    }
                    else
                    {
                        Debug.LogWarning("LoadTexture Error!!!");
                    }
                }, img);
            }
            else
            {
                Sington<Tool.LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, img.transform.parent, false);
            }
            yield break;
        }



        private void HouseModelInfoShow(Game.Event.EventBase eBase)
        {
            Game.Event.HouseModelListEvent _Event = eBase as Game.Event.HouseModelListEvent;
            Sington<Tool.LoadImg>.Instance().LoadTexture(_Event.ImgPath, (string path, Texture2D texture, System.Object obj) =>
            {
                if (texture != null)
                {
                    m_Img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            }, null);
        }

    }
}
