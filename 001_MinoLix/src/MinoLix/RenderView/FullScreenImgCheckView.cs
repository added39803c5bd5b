/*
 * Displays a list of images full screen, with paging, zooming and dragging. The caller passes
 * guid-URL pairs to InitGuidToUrlList and can choose the first image with InitStartPicGuid. OnShow
 * then calls ShowImg, which takes the sprite from an in-memory cache, loads a file recorded in the
 * database, or downloads the URL to a new file and records that file. Each loaded sprite goes
 * through SetImgSprite, which fits the image to the canvas and restarts the fade of the bottom
 * buttons. Zoom requests set a target scale that Tick eases toward each frame, and CloseView
 * destroys the cached sprites and textures and empties the list before asking UIHelper to hide the
 * view.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Impl;
using MinoLix.Net;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace MinoLix.RenderView
{
    public class FullScreenImgCheckView : ViewPresenter
    {
        [SerializeField] private Image m_BigImg;
        [SerializeField] private GameObject m_ScrollRatePanel;
        [SerializeField] private Text m_txtScrollRate;
        [SerializeField] private RectTransform m_BackImgTrans;
        [SerializeField] private GameObject m_BottomBtnsPanel;
        [SerializeField] private RectTransform m_BottomBtnsPanelTrans;
        [SerializeField] private GameObject m_ZoomInBtn;
        [SerializeField] private GameObject m_ZoomOutBtn;
        [SerializeField] private GameObject m_MoveLastBtn;
        [SerializeField] private GameObject m_MoveNextBtn;
        [SerializeField] private GameObject m_CloseBtn;
        [SerializeField] private Text m_PageText;
        [SerializeField] private GameObject m_waitPrefab;

        private RectTransform m_BigImgRectTrans;
        /// <summary>
        /// Ordered guid-URL pairs; this order sets the paging, and m_curImgIndex indexes into it.
        /// </summary>
        private List<KeyValuePair<string, string>> m_lstGuidToUrl = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Sprites built from loaded files, keyed by guid, so returning to an image skips the disk
        /// and the network; this view owns them and destroys them in CloseView.
        /// </summary>
        private Dictionary<string, Sprite> m_dicGuidToSprite = new Dictionary<string, Sprite>();
        private int m_curImgIndex = 0;

        private Vector2 m_vDefaultPivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Press position and time, which OnLButtonUp compares to tell a quick click from a drag.
        /// </summary>
        private Vector2 m_vLeftClickPos = Vector2.zero;
        private float m_fLeftClickTime = 0f;

        //button states
        private bool m_bOnDownZoomInBtn = false;
        /// <summary>
        /// Hold state for the zoom buttons: the down handlers set these flags and stamp
        /// m_fZoomLastInvokeTime, and Tick repeats a step every m_fZoomInterval seconds while a
        /// flag is set.
        /// </summary>
        private bool m_bOnDownZoomOutBtn = false;
        private float m_fZoomLastInvokeTime = 0f;
        private float m_fZoomInterval = 0.2f;

        /// <summary>
        /// Seconds since the last BeginImgScale; ImgScaleTick derives its easing fraction from it.
        /// </summary>
        private float m_fZoomTimer;

        /// <summary>
        /// m_fTargetScale is where the zoom is heading, clamped to 0.1–20; m_fCurScale is the
        /// applied scale relative to m_vImgInitSize.
        /// </summary>
        private float m_fTargetScale = 1f;
        private float m_fCurScale = 1f;

        /// <summary>
        /// True while HideBottomBtnsPanel is fading, so Tick does not start a new fade on every
        /// frame.
        /// </summary>
        private bool m_bOnHideBottomPanel = false;
        private Coroutine m_OnHideBottomPanelCor;
        private Coroutine m_HideScrollRatePanelCor;

        /// <summary>
        /// Native sprite size; every scale is multiplied against it.
        /// </summary>
        private Vector2 m_vImgInitSize = Vector2.zero;

        /// <summary>
        /// Offset from the cursor to the image position at press time, so a drag keeps the grabbed
        /// point under the cursor.
        /// </summary>
        private Vector3 m_vImgPosDelta = Vector2.zero;
        private bool m_bLeftPressOnImg = false;
        /// <summary>
        /// True while ImgScaleTick is still easing toward the target scale.
        /// </summary>
        private bool m_bOnScroll = false;


        #region override
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_ZoomInBtn).onClick = OnClickZoomInBtn;
            UIEventListener.Get(m_ZoomInBtn).onDown = OnDownZoomInBtn;
            UIEventListener.Get(m_ZoomInBtn).onUp = OnUpZoomInBtn;
            UIEventListener.Get(m_ZoomOutBtn).onClick = OnClickZoomOutBtn;
            UIEventListener.Get(m_ZoomOutBtn).onDown = OnDownZoomOutBtn;
            UIEventListener.Get(m_ZoomOutBtn).onUp = OnUpZoomOutBtn;
            UIEventListener.Get(m_MoveLastBtn).onClick = OnClickLastBtn;
            UIEventListener.Get(m_MoveNextBtn).onClick = OnClickNextBtn;
            UIEventListener.Get(m_CloseBtn).onClick = OnClickCloseBtn;
            m_BigImgRectTrans = m_BigImg.GetComponent<RectTransform>();
        }

        protected override void OnShow()
        {
            base.OnShow();
            EventSystem.current.SetSelectedGameObject(null);
            ShowImg();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // The down handlers stamp the time, so the first repeated 0.2 step comes one interval
            // after the press and later steps come every 0.2 seconds.
            if (m_bOnDownZoomInBtn || m_bOnDownZoomOutBtn)
            {
                if (Time.time - m_fZoomLastInvokeTime > m_fZoomInterval)
                {
                    float delta = m_bOnDownZoomInBtn ? 0.2f : -0.2f;
                    BeginImgScale(delta, false);
                    m_fZoomLastInvokeTime = Time.time;
                }
            }
            if (m_bOnScroll)
            {
                ImgScaleTick();
            }

            // Starts a one-second fade when the cursor is off the bottom panel. While the cursor
            // is over it, any fade is stopped and the panel is shown again at full opacity; this
            // branch runs on every frame the cursor stays there.
            if (!m_bOnHideBottomPanel && m_BottomBtnsPanel.activeInHierarchy &&
                !ScreenPointTest(m_BottomBtnsPanelTrans, Input.mousePosition))
            {
                m_OnHideBottomPanelCor = StartCoroutine(HideBottomBtnsPanel(1f));
            }
            else if (ScreenPointTest(m_BottomBtnsPanelTrans, Input.mousePosition))
            {
                if (m_OnHideBottomPanelCor != null)
                {
                    StopCoroutine(m_OnHideBottomPanelCor);
                }
                Image[] imgs = m_BottomBtnsPanel.GetComponentsInChildren<Image>();
                Text[] txts = m_BottomBtnsPanel.GetComponentsInChildren<Text>();
                SetImgsAlpha(imgs, 1f);
                SetTextAlpha(txts, 1f);
                m_bOnHideBottomPanel = false;
                m_BottomBtnsPanel.SetActive(true);
            }
        }
        #endregion

        #region customer operate

        #region ButtonEvents

        private void OnClickLastBtn(GameObject obj)
        {
            ShowLastImg();
        }

        private void OnClickNextBtn(GameObject obj)
        {
            ShowNextImg();
        }

        private void OnClickZoomInBtn(GameObject obj)
        {
            // A click also clears the hold flag and applies a smaller 0.1 step.
            m_bOnDownZoomInBtn = false;
            BeginImgScale(0.1f, false);
        }

        private void OnDownZoomInBtn(GameObject obj)
        {
            m_bOnDownZoomInBtn = true;
            m_fZoomLastInvokeTime = Time.time;
        }

        private void OnUpZoomInBtn(GameObject obj)
        {
            m_bOnDownZoomInBtn = false;
        }

        private void OnClickZoomOutBtn(GameObject obj)
        {
            // Same as zoom-in, with a negative step.
            m_bOnDownZoomOutBtn = false;
            BeginImgScale(-0.1f, false);
        }

        private void OnDownZoomOutBtn(GameObject obj)
        {
            m_bOnDownZoomOutBtn = true;
            m_fZoomLastInvokeTime = Time.time;
        }

        private void OnUpZoomOutBtn(GameObject obj)
        {
            m_bOnDownZoomOutBtn = false;
        }

        private void OnClickCloseBtn(GameObject obj)
        {
            CloseView();
        }

        #endregion

        public void InitGuidToUrlList(List<KeyValuePair<string, string>> lstGuidToUrl)
        {
            // Copies the list, so later changes to the caller's list do not affect paging.
            m_lstGuidToUrl = new List<KeyValuePair<string, string>>(lstGuidToUrl);
        }

        public void InitStartPicGuid(string guid)
        {
            // If no key matches, m_curImgIndex keeps its previous value.
            for (int i = 0; i < m_lstGuidToUrl.Count; i++)
            {
                if (m_lstGuidToUrl[i].Key == guid)
                {
                    m_curImgIndex = i;
                    break;
                }
            }
        }

        private void UpdatePageText()
        {
            // One-based page number, e.g. index 2 of 10 shows "3 / 10".
            m_PageText.text = (m_curImgIndex + 1).ToString() + " / " + m_lstGuidToUrl.Count.ToString();
        }

        private void ShowLastImg()
        {
            // Moving back from index 0 wraps to the last image. With an empty list the index
            // becomes -1, and ShowImg's range check then skips loading.
            int nextIndex = m_curImgIndex - 1;
            if (nextIndex < 0)
            {
                nextIndex = m_lstGuidToUrl.Count - 1;
            }
            m_curImgIndex = nextIndex;
            ShowImg();
        }

        private void ShowNextImg()
        {
            int nextIndex = m_curImgIndex + 1;
            // Moving forward from the last index wraps to 0.
            if (nextIndex > m_lstGuidToUrl.Count - 1)
            {
                nextIndex = 0;
            }
            m_curImgIndex = nextIndex;
            ShowImg();
        }

        private void ShowImg()
        {
            // Hides the image and shows the wait animation; SetImgSprite reverses both once a
            // sprite is ready.
            m_BigImg.gameObject.SetActive(false);
            Sington<LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, m_BackImgTrans, true);
            // Loads only when m_curImgIndex lies inside a non-empty list.
            if (m_lstGuidToUrl.Count >= (m_curImgIndex + 1) && m_lstGuidToUrl.Count > 0)
            {
                string guid = m_lstGuidToUrl[m_curImgIndex].Key;

                if (m_dicGuidToSprite.ContainsKey(guid) && m_dicGuidToSprite[guid] != null)
                {
                    SetImgSprite(m_dicGuidToSprite[guid]);
                }
                else
                {
                    ScreenShotInfo info = new ScreenShotInfo();
                    Dictionary<string, object> con = new Dictionary<string, object>();
                    con.Add("Guid", guid);
                    // Looks up the database record for this guid to find a file saved on an
                    // earlier visit.
                    ScreenShotInfo screenShotInfo = Sington<DatabaseHelper>.Instance().SelectDataOne<ScreenShotInfo>(info.GetTableName(), con);
                    if (screenShotInfo != null && File.Exists(screenShotInfo.File))
                    {
                        StartCoroutine(LoadImg(guid, screenShotInfo.File));
                    }
                    else
                    {
                        string imgUrl = m_lstGuidToUrl[m_curImgIndex].Value;
                        // Saves the download under a new random file name and records that path
                        // under the guid before downloading, so a later visit finds the file once
                        // it exists.
                        string imgPath = Sington<UserHelper>.Instance().GetScreenShotPath(System.Guid.NewGuid() + ".jpg");
                        info.Guid = guid;
                        info.File = imgPath;
                        Sington<DatabaseHelper>.Instance().ScreenShotDataOne(info);
                        StartCoroutine(DownloadImg(guid, imgUrl, imgPath));
                    }
                }
            }
        }



        private void MoveImg(Vector3 vPos)
        {
            // Keeps the grab offset recorded at press time, so the image follows the cursor
            // without jumping.
            m_BigImgRectTrans.position = vPos + m_vImgPosDelta;
        }

        private void BeginImgScale(float delta, bool bZoomByMousePos)
        {
            // Squares the step while keeping its sign, caps it, then weights it by the current
            // scale. For example, a 0.1 click at scale 1 becomes 0.1*0.1*10 = 0.1, then
            // 0.1*(0.5+1)/2 = 0.075. A held 0.2 step becomes 0.4, is capped to 0.3, then becomes
            // 0.225.
            delta = delta * Mathf.Abs(delta) * 10f;
            delta = Mathf.Clamp(delta, -0.3f, 0.3f);
            delta *= (Mathf.Abs(m_fCurScale - 0.5f) + 1f) / 2f;

            m_fTargetScale += delta;
            m_fTargetScale = Mathf.Clamp(m_fTargetScale, 0.1f, 20f);
            
            // Snaps targets within 0.05 of 1 to exactly 100%.
            if (CGMath.IsZeroFloat(m_fTargetScale - 1f, 0.05f))
            {
                m_fTargetScale = 1f;
            }

            Vector2 vMousePos = Input.mousePosition;

            //adjust position
            if (bZoomByMousePos && ScreenPointTest(m_BigImgRectTrans, vMousePos))
            {
                Vector2 vImgSize = m_BigImgRectTrans.sizeDelta;
                Vector2 vImgPivot = m_BigImgRectTrans.pivot;
                Vector2 vChaPos = vMousePos - (Vector2) m_BigImgRectTrans.position;
                Vector2 vNewPivot = vImgPivot + new Vector2(vChaPos.x / vImgSize.x, vChaPos.y / vImgSize.y);
                SetImgPivot(vNewPivot);
            }
            else
            {
                SetImgPivot(m_vDefaultPivot);
            }

            // Restarts the easing timer, so each new request eases from the current scale.
            m_fZoomTimer = 0f;
            m_bOnScroll = true;
            m_ScrollRatePanel.SetActive(true);
        }

        private void SetImgPivot(Vector2 vNewPivot)
        {
            // Moves the position by the pivot change times the size, so the image stays in place
            // on screen. For example, a pivot shift of 0.25 on a 200-wide image moves the position
            // 50 units.
            Vector2 vPivotOld = m_BigImgRectTrans.pivot;
            Vector2 vPivotDelta = vNewPivot - vPivotOld;
            Vector2 vSize = m_BigImgRectTrans.sizeDelta;

            m_BigImgRectTrans.pivot = vNewPivot;
            m_BigImgRectTrans.position = m_BigImgRectTrans.position + new Vector3(vPivotDelta.x * vSize.x, vPivotDelta.y * vSize.y);
        }

        private void ImgScaleTick()
        {
            // Each frame closes the fraction m_fZoomTimer/1.5 of the remaining gap, so 0.15 s in
            // it closes 10% and the pull strengthens over time. Once the gap is under 0.001 it
            // stops and hides the rate panel.
            if (!CGMath.IsZeroFloat(m_fTargetScale - m_fCurScale, 0.001f))
            {
                m_fZoomTimer += Time.deltaTime;
                float livePercent = m_fZoomTimer/1.5f;
                m_fCurScale = m_fCurScale + (m_fTargetScale - m_fCurScale) * livePercent;
                m_BigImgRectTrans.sizeDelta = m_vImgInitSize * m_fCurScale;

                UpdateScrollRateText();
            }
            else
            {
                m_ScrollRatePanel.SetActive(false);
                m_bOnScroll = false;
            }
        }

        private void UpdateScrollRateText()
        {
            // For example, a scale of 1.25 reads "125%".
            float nPercent = m_fCurScale * 100f;
            m_txtScrollRate.text = nPercent.ToString("f0") + "%";
        }

        private void SetImgSprite(Sprite sp)
        {
            // Resets the pivot before SetNativeSize, so the zero anchoredPosition set below
            // centres the image.
            m_BigImgRectTrans.pivot = m_vDefaultPivot;
            m_BigImg.sprite = sp;
            m_BigImg.SetNativeSize();
            
            m_vImgInitSize = m_BigImgRectTrans.sizeDelta;
            
            // Shrinks to fit the canvas but never enlarges. For example, a 3840x1080 image on a
            // 1920x1080 canvas gives width ratio 0.5 and height ratio 1, so it is shown at
            // 1920x540 and 50%.
            Vector2 vCanvasSize = m_Canvas.GetComponent<RectTransform>().sizeDelta;
            Vector2 vSpSize = m_vImgInitSize;
            float ScaleByW = vCanvasSize.x/vSpSize.x;
            float ScaleByH = vCanvasSize.y/vSpSize.y;
            float minScale = Mathf.Min(ScaleByW, ScaleByH);
            if (minScale < 1f)
            {
                vSpSize *= minScale;
                m_fCurScale = minScale;
            }
            else
            {
                m_fCurScale = 1f;
            }
            m_BigImgRectTrans.sizeDelta = vSpSize;

            m_BigImgRectTrans.anchoredPosition = Vector2.zero;

            // Setting the target equal to the current scale means no easing starts on a new image.
            m_fTargetScale = m_fCurScale;

            m_BigImg.gameObject.SetActive(true);
            OnSetImgSprite();
            Sington<LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, m_BackImgTrans, false);
        }

        private void OnSetImgSprite()
        {
            // Stops the running fades, leaving pending loads alone, before starting new fades.
            if (m_OnHideBottomPanelCor != null)
            {
                // Stops the running fades, then starts new ones, so each new image shows the
                // bottom buttons and the scale briefly.
                StopCoroutine(m_OnHideBottomPanelCor);
            }
            if (m_HideScrollRatePanelCor != null)
            {
                StopCoroutine(m_HideScrollRatePanelCor);
            }
            m_BottomBtnsPanel.SetActive(true);
            m_OnHideBottomPanelCor = StartCoroutine(HideBottomBtnsPanel(1f));
            UpdateScrollRateText();
            m_ScrollRatePanel.SetActive(true);
            m_HideScrollRatePanelCor = StartCoroutine(HideScrollRatePanel(0.3f));
            UpdatePageText();
        }

        private void CloseView()
        {
            // Destroys the cached sprites created by Sprite.Create and their textures.
            foreach (var sprite in m_dicGuidToSprite)
            {
                // The texture is read from the sprite, so it has to be destroyed before the
                // sprite.
                DestroyImmediate(sprite.Value.texture);
                DestroyImmediate(sprite.Value);
            }
            m_dicGuidToSprite.Clear();
            m_lstGuidToUrl.Clear();
            m_curImgIndex = 0;
            Sington<UIHelper>.Instance().ShowFullScreenImgCheckView(false);
        }

        private IEnumerator HideBottomBtnsPanel(float delayTime)
        {
            // Linear fade. With delayTime 1, alpha is 0.5 after half a second; at the end the
            // panel is deactivated and the flag is cleared.
            m_bOnHideBottomPanel = true;
            float fTimer = 0f;
            Image[] imgs = m_BottomBtnsPanel.GetComponentsInChildren<Image>();
            Text[] txts = m_BottomBtnsPanel.GetComponentsInChildren<Text>();
            while (fTimer < delayTime)
            {
                fTimer += Time.deltaTime;
                float alpha = 1 - (fTimer / delayTime);
                SetImgsAlpha(imgs, alpha);
                SetTextAlpha(txts, alpha);
                yield return 0;
            }
            m_bOnHideBottomPanel = false;
            m_BottomBtnsPanel.SetActive(false);
        }

        private IEnumerator HideScrollRatePanel(float delayTime)
        {
            float fTimer = 0f;
            while (fTimer < delayTime)
            {
                fTimer += Time.deltaTime;
                yield return 0;
            }
            // Waits the delay, then hides the rate panel without fading it.
            m_ScrollRatePanel.SetActive(false);
        }

        private void SetImgsAlpha(Image[] imgs, float alpha)
        {
            for (int i = 0; i < imgs.Length; i++)
            {
                Color col = imgs[i].color;
                col.a = alpha;
                imgs[i].color = col;
            }
        }

        private void SetTextAlpha(Text[] txts, float alpha)
        {
            for (int i = 0; i < txts.Length; i++)
            {
                Color col = txts[i].color;
                col.a = alpha;
                txts[i].color = col;
            }
        }

        /// <summary>
        /// download img from url to local path
        /// </summary>
        /// <param name="imgUrl"></param>
        /// <param name="imgPath"></param>
        /// <returns></returns>
        private IEnumerator DownloadImg(string guid, string imgUrl, string imgPath)
        {
            // LoadImg starts only when the download succeeds; otherwise the wait animation stays
            // up.
            ImageDownload imgDownload = ImageDownload.ImgDownload(imgUrl, imgPath, 3000, null);
            yield return new AsyncNetOp(imgDownload);
            if (imgDownload.IsDownloadSuccess)
            {
                StartCoroutine(LoadImg(guid, imgPath));
            }
        }

        private IEnumerator LoadImg(string guid, string imgPath)
        {
            WWW www = new WWW("file://" + imgPath);
            yield return www;
            if (www != null && string.IsNullOrEmpty(www.error))
            {
                Texture2D t2d = www.texture;
                Sprite sp;
                // Keeps the sprite already cached when two loads for the same guid both finish.
                if (m_dicGuidToSprite.TryGetValue(guid, out sp) && sp != null)
                {
                    Destroy(t2d);
                }
                else
                {
                    sp = Sprite.Create(t2d, new Rect(0f, 0f, t2d.width, t2d.height), new Vector2(0.5f, 0.5f));
                    m_dicGuidToSprite[guid] = sp;
                }
                // Shows the sprite only if the user is still on this guid; otherwise the sprite is
                // just cached for later.
                if (m_curImgIndex < m_lstGuidToUrl.Count && m_lstGuidToUrl[m_curImgIndex].Key == guid)
                {
                    SetImgSprite(sp);
                }
            }
        }

        #endregion

        public override bool OnLButtonDown(Vector3 pos)
        {
            // Only presses on the image start a drag, but every press records the position and
            // time for click detection.
            if (ScreenPointTest(m_BigImgRectTrans, pos))
            {
                m_bLeftPressOnImg = true;
                m_vImgPosDelta = m_BigImgRectTrans.position - pos;
            }
            m_vLeftClickPos = pos;
            m_fLeftClickTime = Time.time;
            return true;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            m_bLeftPressOnImg = false;

            //check click action
            Vector2 vDelta = (Vector2)pos - m_vLeftClickPos;
            // A release within 0.5 units of the press and under 0.3 seconds after it counts as a
            // click and closes the view, wherever the click was.
            if (CGMath.IsZeroVector2(vDelta, 0.5f) && (Time.time - m_fLeftClickTime < 0.3f))
            {
                CloseView();
            }

            return true;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // Drags only while the press began on the image and the image is showing.
            if (m_bLeftPressOnImg && m_BigImg.gameObject.activeInHierarchy)
            {
                MoveImg(pos);
            }
            return true;
        }

        public override bool OnMouseScroll(float delta)
        {
            // Ignores the wheel while an image is still loading.
            if (m_BigImg.gameObject.activeInHierarchy)
            {
                BeginImgScale(delta, true);
            }
            return true;
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            // Left and right arrows page through the images and Escape closes the view; every key
            // is reported as handled.
            if (key == KeyCode.LeftArrow)
            {
                ShowLastImg();
            }
            else if (key == KeyCode.RightArrow)
            {
                ShowNextImg();
            }
            else if (key == KeyCode.Escape)
            {
                CloseView();
            }
            return true;
        }
    }


}
