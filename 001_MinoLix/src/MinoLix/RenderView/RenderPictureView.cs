/*
 * Shows a finished render image and lets the user zoom it. The path has to be given through
 * SetPicturePath before the view is shown, because showing starts a coroutine that loads that file
 * through WWW and swaps it into the panel's Image. The sprite and texture from the previous load
 * are destroyed as the new one is installed. Scrolling scales the image between 0.5 and 3, and
 * closing hides the view and turns minimap drawing back on.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Actions;
using MinoLix.UIMgr;
using MinoLix.Tool;
using UnityEngine.UI;
using System.Collections;

namespace MinoLix.RenderView
{
    public class RenderPictureView : ViewPresenter
    {
        #region - variable -
        [SerializeField]
        GameObject m_panelPic;
        [SerializeField]
        GameObject m_btnClose;
        
        string m_PicturePath;
        /// <summary>
        /// The lock object is taken around the load in LoadImg.
        /// </summary>
        object m_AsyncObj = new object();
        Image m_Image;
        /// <summary>
        /// Kept so the next load can destroy this sprite and its texture.
        /// </summary>
        Sprite m_LoadedSprite;
        #endregion

        #region - method -

        /// <summary>
        /// Scroll zoom changes this transform's local scale.
        /// </summary>
        RectTransform m_rectImg;
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_btnClose).onClick = OnClickClose;
            m_Image = m_panelPic.GetComponent<Image>();
            m_rectImg = m_panelPic.GetComponent<RectTransform>();

        }

        protected override void OnShow()
        {
            base.OnShow();
            Enter();
        }

        void OnClickClose(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowRenderPictureView(false);
            Sington<UIController>.Instance().GetView<MinoLix.Edit3D.MiniMapView>().SetDrawCamera(true);
        }
        void Enter()  //显示渲染结束的图片 （渲染结束时调用）
        {
            // Reads m_PicturePath when the view is shown, so a path set afterwards is not loaded
            // until the next show.
            StartCoroutine(LoadImg(m_PicturePath, m_Image));
        }

        private IEnumerator LoadImg(string file, Image img)
        {
            lock (m_AsyncObj)
            {
                WWW www = new WWW("file://" + file);
                yield return www;
                // On error the Image keeps whatever sprite it already had.
                if (null != www && string.IsNullOrEmpty(www.error))
                {
                    var texture = www.texture;
                    if (m_LoadedSprite != null)
                    {
                        // The previous texture and sprite are destroyed before being replaced.
                        Destroy(m_LoadedSprite.texture);
                        Destroy(m_LoadedSprite);
                    }
                    // The sprite covers the whole texture with a centred pivot.
                    m_LoadedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    img.sprite = m_LoadedSprite;
                }
            }
        }
        public void SetPicturePath(string path)
        {
            m_PicturePath = path;
        }

        /// <summary>
        /// Adds delta to the uniform scale, then clamps it to [0.5, 3]; e.g. 2.9 with delta 0.3
        /// becomes 3.2 and is clamped to 3. At 3 or above, positive scrolling is skipped. Always
        /// returns true.
        /// </summary>
        public override bool OnMouseScroll(float delta)
        {
            // With a multiplier of 1 the loop runs once and applies the whole delta.
            int deltaMulti = 1;
            float deltaNormal = delta / deltaMulti;
            for (int i = 0; i < deltaMulti; i++)
            {
                if (!(m_rectImg.localScale.x >= 3.0f && delta > 0))
                {
                    float s = m_rectImg.localScale.x;
                    m_rectImg.localScale = new Vector3(s + deltaNormal, s + deltaNormal, s + deltaNormal);
                }
                if (m_rectImg.localScale.x < 0.5)
                {
                    m_rectImg.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    return true;
                }
                else if (m_rectImg.localScale.x > 3.0f)
                {
                    m_rectImg.localScale = new Vector3(3.0f, 3.0f, 3.0f);
                    return true;
                }
            }
            return true;
        }
        #endregion
    }
}
