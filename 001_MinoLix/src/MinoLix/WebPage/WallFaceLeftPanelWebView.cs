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
    /// click drops the drag. Big pictures and the downloaded marks are WebPanel's.
    /// </summary>
    public class WallFaceLeftPanelWebView : WebView
    {
        [SerializeField]
        private RawImage m_DragItemImg;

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
        /// The page's click on a material: node[0] is its guid, node[1] (if given) the address of
        /// its picture, which follows the mouse. Starts dragging it.
        /// </summary>
        public void OnClickResItem(JSONNode node)
        {
            m_strDragGuid = (string)node[0];
            IsDragMoveItemImg = true;
            m_DragItemImg.texture = null;
            m_DragItemImg.gameObject.SetActive(true);
            if (node.Count > 1)
            {
                StartCoroutine(LoadImage((string)node[1], m_DragItemImg));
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
    }
}
