/*
 * Shows an icon panel at a chosen screen point. Callers set ImgPos and Sprite, and then showing
 * the view runs InitPos. InitPos turns the screen point into a local point of this view's rect
 * through the canvas camera, puts the sprite on the panel's Image and moves the panel there before
 * it is activated. Hiding only deactivates the panel, so both values must be set before each show
 * to take effect.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.Manager;
namespace MinoLix.MainBar
{
    /// <summary>
    /// Alert弹框的View
    /// </summary>
    class AlertImgView : ViewPresenter
    {
        [SerializeField]
        private GameObject m_imgPanel;
        #region 属性
        /// <summary>
        /// 弹框的屏幕坐标位置
        /// </summary>
        public Vector2 ImgPos
        {
            get { return m_impPos; }
            set { m_impPos = value; }
        }

        /// <summary>
        /// 弹框的图标
        /// </summary>
        public Sprite Sprite { get; set; }

        #endregion
        protected override void OnShow()
        {
            base.OnShow();
            InitPos();
            m_imgPanel.SetActive(true);
        }

        protected override void OnHide()
        {
            base.OnHide();
            m_imgPanel.SetActive(false);
        }
        // <summary>
        /// 初始化弹框的图标以及坐标位置
        /// </summary>
        public void InitPos()
        {
            Vector2 retPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_objTransform, ImgPos,m_Canvas.worldCamera, out retPos);
            Image img = m_imgPanel.GetComponent<Image>();
            img.sprite = Sprite;
            RectTransform rect = img.GetComponent<RectTransform>(); ;
            rect.localPosition = retPos;
        }
        /// <summary>
        /// Starts at the screen origin, so an alert shown before ImgPos is set appears at the
        /// bottom-left corner of the screen.
        /// </summary>
        private Vector2 m_impPos = Vector2.zero;
    }
}
