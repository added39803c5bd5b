/*
 * Pops up one of eight small sub-panels at a screen position and closes the view again when the
 * pointer leaves it. The panels are help, user info, clear options, and display toggles for
 * several edit views. PostInit wires each panel's buttons and toggles to handlers on other views
 * and hands toggle arrays to those views. Callers set PanelPos, Type and optionally a cloned panel
 * before showing. OnShow positions and activates the matching panel and dims or flips the cloned
 * panel; OnHide undoes that and clears the shared references, and Tick closes the view once the
 * mouse is outside the current panel.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix;
using MinoLix.DataMgr;
using MinoLix.UIMgr;
using MinoLix.Tool;
using MinoLix.Game.HouseManager;
using MinoLix.WallFace;
using MinoLix.DatabaseTableObj;
using MinoLix.MainBar;
using MinoLix.SelectionInput;
using MinoLix.TileSpace.Ceiling;
using MinoLix.Edit3D;
using MinoLix.RenderView;
using MinoLix.FloorTile;
using MinoLix.DropCeilings;


public class AlertSubPanelView : ViewPresenter
{
    /// <summary>
    /// Selects which sub-panel OnShow activates; None matches no case, so nothing is shown, and it
    /// is the value passed when hiding.
    /// </summary>
    public enum SubPanelType
    {
        None = 0,
        MainBarHelp = 1,
        MainBarUserInfo = 2,
        Edit3DClear = 3,
        Render3DShow = 4,
        WallFaceShow = 5,
        FloorTileShow = 6,
        DropCeilShow = 7,
        DropPreviewShow = 8,

    }
     
    /// <summary>
    /// Sub-panel roots assigned in the inspector; PostInit, OnShow and Tick all expect each one to
    /// hold its content as child 0.
    /// </summary>
    [SerializeField]
    private GameObject m_HelpPanel;
    [SerializeField]
    private GameObject m_UserInfoPanel;
    [SerializeField]
    private GameObject m_Edit3DClear;
    [SerializeField]
    private GameObject m_Render3DShow;
    [SerializeField]
    private GameObject m_WallFaceShow;
    [SerializeField]
    private GameObject m_FloorTileShow;
    [SerializeField]
    private GameObject m_DropCeilShow;
    [SerializeField]
    private GameObject m_DropPreviewShow;

    /// <summary>
    /// Panel activated by the last OnShow; Tick tests the mouse against it, and while it is null
    /// Tick does nothing.
    /// </summary>
    private GameObject m_CurShowPanel;
    /// <summary>
    /// Panel supplied through SetClonedPanel; OnShow changes its look, and OnHide restores it and
    /// then drops the reference.
    /// </summary>
    private GameObject m_beClonedPanel; 

    /// <summary>
    /// SelectBtn child of a cloned panel named UserInfoPanel, kept so OnHide can undo the y-scale
    /// flip; it stays null for any other cloned panel.
    /// </summary>
    private Transform m_traUserSelect;

    /// <summary>
    /// Screen-space point where the panel should appear; OnShow converts it to a local position
    /// before placing the panel.
    /// </summary>
    public Vector2 PanelPos
    {
        get;
        set;
    }

    public SubPanelType Type
    {
        get;
        set;
    }

    /// <summary>
    /// Must be called before the view is shown, because OnShow reads this reference; OnHide resets
    /// it to null after every hide.
    /// </summary>
    public void SetClonedPanel(GameObject go)
    {
        m_beClonedPanel = go;
    }

    protected override void PostInit()
    {
        base.PostInit();

        #region MainBar Panel
        // Buttons are picked by index in hierarchy order under child 0, so helps[0] to helps[3]
        // map to the four help handlers; reordering the children in the prefab rewires them, and
        // fewer than four buttons makes the indexing throw.
        var helps = m_HelpPanel.transform.GetChild(0).GetComponentsInChildren<Button>();
        // The handlers live on MainBarView, so that view must already be available from
        // UIController when PostInit runs.
        MainBarView mainBarView = Sington<UIController>.Instance().GetView<MainBarView>();
        UIEventListener.Get(helps[0].gameObject).onClick = mainBarView.OnNoviceGuideBtnClick;
        UIEventListener.Get(helps[1].gameObject).onClick = mainBarView.OnOperationManualtnClick;
        UIEventListener.Get(helps[2].gameObject).onClick = mainBarView.OnBeautifulClick;
        UIEventListener.Get(helps[3].gameObject).onClick = mainBarView.OnCalveToNteClick;
    
        var userInfo = m_UserInfoPanel.transform.GetChild(0).GetComponentsInChildren<Button>();
        UIEventListener.Get(userInfo[0].gameObject).onClick = mainBarView.ClickUserInfoBtn;
        UIEventListener.Get(userInfo[1].gameObject).onClick = mainBarView.OnEnterBackStageBtnClick;
        UIEventListener.Get(userInfo[2].gameObject).onClick = mainBarView.OnClickLogout;
        #endregion

        
        #region Edit3D Panel
        Edit3DView edit3dView =  Sington<UIController>.Instance().GetView<Edit3DView>();
        var clears = m_Edit3DClear.transform.GetChild(0).GetComponentsInChildren<Button>();
        UIEventListener.Get(clears[0].gameObject).onClick = edit3dView.ClickClearFurnituresBtn;
        UIEventListener.Get(clears[1].gameObject).onClick = edit3dView.ClickClearObjGroupBtn;
        #endregion


        
        #region Render3DView Panel
        RenderIn3DView renderView = Sington<UIController>.Instance().GetView<RenderIn3DView>();
        // Render3DShow keeps its toggles one level deeper than the other panels, under child 0 of
        // child 0.
        Toggle[] toggles = m_Render3DShow.transform.GetChild(0).GetChild(0).GetComponentsInChildren<Toggle>();

        // The render view receives the same toggle array that the click handlers below are
        // attached to, so both share index order.
        renderView.SetShowFur(toggles);

        UIEventListener.Get(toggles[0].gameObject).onClick = renderView.ClickShowFurniture;
        UIEventListener.Get(toggles[1].gameObject).onClick = renderView.ClickShowDecorativeLighting;
        UIEventListener.Get(toggles[2].gameObject).onClick = renderView.ClickShowDropCelling;
        #endregion

        
        #region WallFace Panel
        WallFaceEditView wallFaceView = Sington<UIController>.Instance().GetView<WallFaceEditView>();
        toggles = m_WallFaceShow.transform.GetChild(0).GetComponentsInChildren<Toggle>();

        wallFaceView.SetShow(toggles);

        UIEventListener.Get(toggles[0].gameObject).onClick = wallFaceView.OnClickSideLengthToggle;
        UIEventListener.Get(toggles[1].gameObject).onClick = wallFaceView.OnClickSideDisToggle;
        UIEventListener.Get(toggles[2].gameObject).onClick = wallFaceView.OnClickRaiseToggle;
        #endregion

        #region FloorTile Panel
        FloorTileEditView floorTileView = Sington<UIController>.Instance().GetView<FloorTileEditView>();
        toggles = m_FloorTileShow.transform.GetChild(0).GetComponentsInChildren<Toggle>();

        floorTileView.SetShow(toggles);

        UIEventListener.Get(toggles[0].gameObject).onClick = floorTileView.OnClickSideLengthToggle;
        UIEventListener.Get(toggles[1].gameObject).onClick = floorTileView.OnClickSideDisToggle;
        UIEventListener.Get(toggles[2].gameObject).onClick = floorTileView.OnClickRaiseToggle;
        #endregion

        #region Drop Panel
        DropCeilingEditView dropCeilView = Sington<UIController>.Instance().GetView<DropCeilingEditView>();
        // Drop-ceiling toggles are only handed to the view here; no click listeners are attached
        // to them in this region.
        toggles = m_DropCeilShow.transform.GetChild(0).GetComponentsInChildren<Toggle>();
        dropCeilView.SetShow(toggles);
        #endregion

        #region Drop Preview Panel
        DropCeilingPreview3DView dropPreviewView = Sington<UIController>.Instance().GetView<DropCeilingPreview3DView>();
        toggles = m_DropPreviewShow.transform.GetChild(0).GetComponentsInChildren<Toggle>();

        dropPreviewView.SetShow(toggles);

        UIEventListener.Get(toggles[0].gameObject).onClick = dropPreviewView.OnClickShowFurnitures;
        UIEventListener.Get(toggles[1].gameObject).onClick = dropPreviewView.OnClickShowDecorativeLights;
        #endregion



        // Leaving any panel hides the whole view through UIHelper, passing type None and no cloned
        // panel.
        UIEventListener.Get(m_HelpPanel).onExit = HideThis;
        UIEventListener.Get(m_UserInfoPanel).onExit = HideThis;
        UIEventListener.Get(m_Edit3DClear).onExit = HideThis;
        UIEventListener.Get(m_Render3DShow).onExit = HideThis;
        UIEventListener.Get(m_WallFaceShow).onExit = HideThis;
        UIEventListener.Get(m_FloorTileShow).onExit = HideThis;
        UIEventListener.Get(m_DropCeilShow).onExit = HideThis;
        UIEventListener.Get(m_DropPreviewShow).onExit = HideThis;

    }

    /// <summary>
    /// Signature matches the UIEventListener callback; the GameObject argument is not used.
    /// </summary>
    private void HideThis(GameObject obj)
    {
        Sington<UIHelper>.Instance().ShowAlertSubPanelView(false, SubPanelType.None, null);
    }

    protected override void OnShow()
    {
        base.OnShow();

        // A cloned UserInfoPanel gets its SelectBtn mirrored vertically (y scale 1 becomes -1);
        // any other cloned panel with an Image is made fully transparent instead. The first branch
        // expects a SelectBtn child to exist.
        if (m_beClonedPanel && m_beClonedPanel.name.Equals("UserInfoPanel"))
        {
            m_traUserSelect = m_beClonedPanel.transform.Find("SelectBtn");
            var Scale = m_traUserSelect.localScale;
            Scale.y = -Scale.y;
            m_traUserSelect.localScale = Scale;  
        }
        else if (m_beClonedPanel && m_beClonedPanel.GetComponent<Image>())
        {
            Color color = m_beClonedPanel.GetComponent<Image>().color;
            color.a = 0;
            m_beClonedPanel.GetComponent<Image>().color = color;
        }
        Vector2 newPos;
        // Converts PanelPos from screen space into the local space of this view's transform with
        // the canvas camera, so the chosen panel can be placed through localPosition.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_objTransform, PanelPos, m_Canvas.worldCamera, out newPos);
        // Each case places, activates and records one panel; panels are only deactivated again in
        // OnHide.
        switch (Type)
        {
            case SubPanelType.MainBarHelp:
                {
                    m_HelpPanel.GetComponent<RectTransform>().localPosition = newPos;
                    m_HelpPanel.SetActive(true);
                    m_CurShowPanel = m_HelpPanel;
                    break;
                }
            case SubPanelType.MainBarUserInfo:
                {
                    m_UserInfoPanel.GetComponent<RectTransform>().localPosition = newPos;
                    m_UserInfoPanel.SetActive(true);
                    m_CurShowPanel = m_UserInfoPanel;
                    break;
                }
            case SubPanelType.Edit3DClear:
                {
                    m_Edit3DClear.GetComponent<RectTransform>().localPosition = newPos;
                    m_Edit3DClear.SetActive(true);
                    m_CurShowPanel = m_Edit3DClear;
                    break;
                }
            case SubPanelType.Render3DShow:
                {
                    m_Render3DShow.GetComponent<RectTransform>().localPosition = newPos;
                    m_Render3DShow.SetActive(true);
                    m_CurShowPanel = m_Render3DShow;
                    break;
                }
            case SubPanelType.WallFaceShow:
                {
                    m_WallFaceShow.GetComponent<RectTransform>().localPosition = newPos;
                    m_WallFaceShow.SetActive(true);
                    m_CurShowPanel = m_WallFaceShow;
                    break;
                }
            case SubPanelType.FloorTileShow:
                {
                    m_FloorTileShow.GetComponent<RectTransform>().localPosition = newPos;
                    m_FloorTileShow.SetActive(true);
                    m_CurShowPanel = m_FloorTileShow;
                    break;
                }

            case SubPanelType.DropCeilShow:
                {
                    m_DropCeilShow.GetComponent<RectTransform>().localPosition = newPos;
                    m_DropCeilShow.SetActive(true);
                    m_CurShowPanel = m_DropCeilShow;
                    break;
                }
            case SubPanelType.DropPreviewShow:
                {
                    m_DropPreviewShow.GetComponent<RectTransform>().localPosition = newPos;
                    m_DropPreviewShow.SetActive(true);
                    m_CurShowPanel = m_DropPreviewShow;
                    break;
                }
            // None and unknown values activate nothing and leave m_CurShowPanel as it was, so Tick
            // has no panel to test.
            default:
                break;
        }

    }

    protected override void OnHide()
    {
        base.OnHide();

        // Every panel is deactivated, not just the current one, so the next OnShow starts from a
        // clean state.
        m_HelpPanel.SetActive(false);
        m_UserInfoPanel.SetActive(false);
        m_Edit3DClear.SetActive(false);
        m_Render3DShow.SetActive(false);
        m_WallFaceShow.SetActive(false);
        m_FloorTileShow.SetActive(false);
        m_DropCeilShow.SetActive(false);
        m_DropPreviewShow.SetActive(false);

        // Flipping y again restores the SelectBtn scale mirrored in OnShow, for example -1 back to
        // 1.
        if (m_traUserSelect)
        {
            var Scale = m_traUserSelect.localScale;
            Scale.y = -Scale.y;
            m_traUserSelect.localScale = Scale;
        }
        else if (m_beClonedPanel && m_beClonedPanel.GetComponent<Image>())
        {
            Color color = m_beClonedPanel.GetComponent<Image>().color;
            // Alpha is set to 1 rather than back to the value the Image had before OnShow.
            color.a = 1;
            m_beClonedPanel.GetComponent<Image>().color = color;
        }

        // Clearing these means a later OnShow only changes a cloned panel if SetClonedPanel is
        // called again first.
        m_CurShowPanel = null;
        m_beClonedPanel = null;
        m_traUserSelect = null;
    }

    public override void Tick(float deltaTime)
    {
        Vector2 screenPos = Input.mousePosition;
        // The view closes when the mouse is over neither the panel root nor its child 0; a point
        // over either one keeps it open.
        if (m_CurShowPanel != null && !ScreenPointTest(m_CurShowPanel.transform as RectTransform, screenPos) &&
            !ScreenPointTest(m_CurShowPanel.transform.GetChild(0) as RectTransform, screenPos))
        {
            Sington<UIHelper>.Instance().ShowAlertSubPanelView(false, SubPanelType.None, null);
        }
    }


}
