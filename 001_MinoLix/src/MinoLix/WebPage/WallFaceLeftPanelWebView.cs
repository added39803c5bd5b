using System.Collections;
using System.Collections.Generic;
using MinoLix.UIMgr;
using MinoLix.WallFace;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The left panel of the wall-face editor: a page of wall materials and tool buttons. The
    /// draw buttons start a new polyline, rectangle or waistline in WallFaceOperation. Clicking a
    /// material starts dragging it (its picture follows the mouse); WallFaceEditView ends the
    /// drag on button up, which lays the material on the area under the mouse, or puts a
    /// waistline of it there when no area is under the mouse, and keeps an undo snapshot. A right
    /// click drops the drag.
    /// </summary>
    public class WallFaceLeftPanelWebView : WebView
    {
        [SerializeField]
        private RawImage m_DragItemImg;
        [SerializeField]
        private RawImage m_BigImg;

        /// <summary>
        /// Picture address of each material the page listed, by guid.
        /// </summary>
        private Dictionary<string, string> m_dicResImgUrl = new Dictionary<string, string>();
        private string m_strDragGuid;

        public override string WebName
        {
            get { return "wallface_left_panel_url"; }
        }

        /// <summary>
        /// Whether a material of the page is being dragged onto the wall face.
        /// </summary>
        public bool IsDragMoveItemImg { get; private set; }

        protected override void PostInit()
        {
            base.PostInit();
            m_DragItemImg.gameObject.SetActive(false);
            m_BigImg.gameObject.SetActive(false);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            if (IsDragMoveItemImg)
            {
                m_DragItemImg.transform.position = Input.mousePosition;
            }
        }

        public void OnClickDrawLineBtn(JSONNode node)
        {
            BeginCreateArea(WallFaceOperation.OpMode.OM_NewLine);
        }

        public void OnClickDrawRectBtn(JSONNode node)
        {
            BeginCreateArea(WallFaceOperation.OpMode.OM_NewRect);
        }

        public void OnClickDrawWaistLineBtn(JSONNode node)
        {
            BeginCreateArea(WallFaceOperation.OpMode.OM_NewWaistLine);
        }

        private void BeginCreateArea(WallFaceOperation.OpMode eMode)
        {
            ClearDragItemImgData();
            Sington<WallFaceOperation>.Instance().BeginCreateArea(eMode);
        }

        /// <summary>
        /// The page's material list: node[0] is an array of {"guid", "img"}; later lists add to
        /// and replace the earlier entries.
        /// </summary>
        public void UpdateResInfo(JSONNode node)
        {
            for (int i = 0; i < node[0].Count; ++i)
            {
                JSONNode res = node[0][i];
                m_dicResImgUrl[(string)res["guid"]] = (string)res["img"];
            }
        }

        /// <summary>
        /// The page's click on a material: node[0] is its guid. Starts dragging it.
        /// </summary>
        public void OnClickResItem(JSONNode node)
        {
            m_strDragGuid = (string)node[0];
            IsDragMoveItemImg = true;
            m_DragItemImg.texture = null;
            m_DragItemImg.gameObject.SetActive(true);
            string strUrl;
            if (m_dicResImgUrl.TryGetValue(m_strDragGuid, out strUrl))
            {
                StartCoroutine(LoadImage(strUrl, m_DragItemImg));
            }
        }

        /// <summary>
        /// Drops the dragged material at the mouse (see the class summary); a drop that lays
        /// nothing changes nothing.
        /// </summary>
        public void EndDragGoodsItem()
        {
            WallFaceEditView editView = Sington<UIController>.Instance().GetView<WallFaceEditView>();
            Vector2 vMeterPos = editView.ScreenToMeter(Input.mousePosition);
            WallFaceArea area = editView.GetHoveredArea(vMeterPos);
            bool bDone;
            if (area != null)
            {
                bDone = Sington<WallFaceAreaMgr>.Instance().CreateCustomModelByTileStyleInfo(area, Sington<WallFaceAreaMgr>.Instance().GetDefaultTileStyleInfo(m_strDragGuid));
            }
            else
            {
                bDone = Sington<WallFaceOperation>.Instance().CreateWaistlineOnBlankSpace(vMeterPos, m_strDragGuid) != null;
            }
            if (bDone)
            {
                Sington<WallFaceOperation>.Instance().TempSave();
            }
            ClearDragItemImgData();
        }

        /// <summary>
        /// Ends a drag without laying anything.
        /// </summary>
        public void ClearDragItemImgData()
        {
            IsDragMoveItemImg = false;
            m_strDragGuid = null;
            m_DragItemImg.gameObject.SetActive(false);
        }

        /// <summary>
        /// The page's hover on a material: node[0] is the address of its big picture.
        /// </summary>
        public void ShowBigImg(JSONNode node)
        {
            m_BigImg.texture = null;
            m_BigImg.gameObject.SetActive(true);
            StartCoroutine(LoadImage((string)node[0], m_BigImg));
        }

        public void HideBigImg(JSONNode node)
        {
            m_BigImg.gameObject.SetActive(false);
        }

        private IEnumerator LoadImage(string strUrl, RawImage img)
        {
            WWW www = new WWW(strUrl);
            yield return www;
            // A failed load leaves the picture blank.
            if (www.error == null)
            {
                img.texture = www.texture;
            }
        }
    }
}
