/*
 * Side panel presenter for the render camera: it switches among roam, overlook and top-view modes,
 * keeps two height sliders, a text field and the live camera or selected camera flag in step, sets
 * the roam camera's FOV, and saves roam viewpoints into the house's list. PostInit wires every UI
 * callback once. OnShow caches the task, 3D and V-Ray web views that the mode-switch methods use,
 * so it must run before them. Each height change, from either slider or the text field, ends in
 * OnCameraHeightUpdate, which routes it to the roam camera or to the selected top-view flag.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game;
using MinoLix.CameraMgr;
using PritaDexWrapper;
using MinoLix.Tool;
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using MinoLix.Game.States;
using MinoLix.HUD;
using MinoLix.Game.HouseManager;
using MinoLix.Exporter;
using DG.Tweening;
using System.Xml.Serialization;
using MinoLix.WebPage;

namespace MinoLix.RenderView
{
    class RenderCameraSettingView : SidePanelViewPresenter
    {
        #region 成员变量
        [SerializeField]
        private Slider m_camrHeightSimpleSlider;
        [SerializeField]
        private Slider m_camrHeightSlider;
        [SerializeField]
        private Slider m_SliderCameraFov;
        [SerializeField]
        private InputField m_camrHeightInput;
        [SerializeField]
        private Text m_topMaxTxt;
        [SerializeField]
        private GameObject m_cameraSettingPanel;
        [SerializeField]
        private GameObject m_CameraFovPanel;
        [SerializeField]
        private GameObject m_cameraPanel;
        /// <summary>
        /// PostInit wires indexes 0 to 2 by hand, so this array needs at least three entries.
        /// </summary>
        [SerializeField]
        private GameObject[] m_panoramaButtons;
        [SerializeField]
        private Button m_loadCamrAngleBtn;
        [SerializeField]
        private Button m_saveCamrAngleBtn;
        [SerializeField]
        private GameObject m_EyesViewBtn;
        [SerializeField]
        private GameObject m_StandardViewBtn;
        [SerializeField]
        private GameObject m_WideViewBtn;
        [SerializeField]
        private GameObject m_cameraAnglePanel;
        [SerializeField]
        private GameObject m_cameraPanoramaPanel;
        [SerializeField]
        private GameObject m_standRulerObj;
        private Vector3 m_cameraSettingPos;
        private RenderTaskPanelView m_renderTaskView;
        private RenderIn3DView m_renderIn3DView;
        private VrayRendingSettingWebView m_VrayRenderSettingWebView;
        /// <summary>
        /// Starts at 60, the same value as the eyes-view preset, and afterwards follows every
        /// change of the FOV slider.
        /// </summary>
        private float m_tempRoamCameraFocalLength = 60f;

        public GameObject[] PanoramaButtons
        {
            get
            {
                return m_panoramaButtons;
            }
        }
        public float tempRoamCameraFocalLength
        {
            get
            {
                return m_tempRoamCameraFocalLength;
            }
        }
        public Slider SliderCameraFov
        {
            get
            {
                return m_SliderCameraFov;
            }
        }
        #endregion

        #region 生命周期
        protected override void PostInit()
        {
            base.PostInit();
            Sington<ButtonSelected>.Instance().AddButtonGroupSpriteCatch(m_panoramaButtons);

            // Each slider handler mirrors its value into the other slider, so the two always show
            // the same height.
            UIEventListener.AddSliderOnValueChanged(m_camrHeightSimpleSlider.gameObject, OnSimpleHeightSliderChange);
            UIEventListener.AddSliderOnValueChanged(m_camrHeightSlider.gameObject, OnHeightSliderChanged);
            UIEventListener.AddInputOnEndEdit(m_camrHeightInput.gameObject, OnInputCamrHeight);
            UIEventListener.AddSliderOnValueChanged(m_SliderCameraFov.gameObject, OnWideFileValueChange);

            // All three buttons share one handler, which finds the clicked button's index by
            // searching the array.
            UIEventListener.Get(m_panoramaButtons[0]).onClick = OnClickPanoramaButton;
            UIEventListener.Get(m_panoramaButtons[1]).onClick = OnClickPanoramaButton;
            UIEventListener.Get(m_panoramaButtons[2]).onClick = OnClickPanoramaButton;
            UIEventListener.Get(m_loadCamrAngleBtn.gameObject).onClick = OnClickLoadCamrAngle;
            UIEventListener.Get(m_saveCamrAngleBtn.gameObject).onClick = OnClickSaveCamrAngle;
            UIEventListener.Get(m_EyesViewBtn).onClick = OnClickEyesView;
            UIEventListener.Get(m_StandardViewBtn).onClick = OnClickStandardView;
            UIEventListener.Get(m_WideViewBtn).onClick = OnClickWideView;
        }

        protected override void OnShow()
        {
            base.OnShow();
            m_renderTaskView = Sington<UIController>.Instance().GetView<RenderTaskPanelView>();
            m_renderIn3DView = Sington<UIController>.Instance().GetView<RenderIn3DView>();
            m_VrayRenderSettingWebView = Sington<UIController>.Instance().GetView<VrayRendingSettingWebView>();
            // The first panorama button is highlighted on every show, whatever was selected
            // before.
            Sington<ButtonSelected>.Instance().SetButtonImgHighLight(m_panoramaButtons, 0, true);
            // This must run before the view init below, because Slider.value is clamped to
            // maxValue and the new floor height has to be in place before a camera height is
            // written into the slider.
            InitCameraHeightUI();
            CameraController curCameraCtrl = Sington<CameraManager>.Instance().Current;
            if (curCameraCtrl is RoamCamera)
                InitRoamView();
            else if (curCameraCtrl is TopViewCamera)
                InitTopView();
            else if (curCameraCtrl is OverlookCamera)
                InitOverlookView();
        }
        /// <summary>
        /// Returns true only while the settings panel is active and ScreenPointTest puts the press
        /// inside its rect, which tells the caller the press belongs to this panel.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            if (m_cameraSettingPanel.gameObject.activeSelf && ScreenPointTest(m_cameraSettingPanel.GetComponent<RectTransform>(), pos))
            {
                return true;
            }
            return false;
        }
        public override bool OnLButtonUp(Vector3 pos)
        {
            if (m_cameraSettingPanel.gameObject.activeSelf && ScreenPointTest(m_cameraSettingPanel.GetComponent<RectTransform>(), pos))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Index 0 is roam, 1 is overlook and 2 is top view. Any other index changes no panel but
        /// still copies the current camera type below.
        /// </summary>
        public void SwitchCameraSettingPanel(int index)
        {
            switch (index)
            {
                case 0:
                    InitRoamView();
                    break;
                case 1:
                    InitOverlookView();
                    break;
                case 2:
                    InitTopView();
                    break;
            }
            // The type copied here is the one the Init method above just set on the task view.
            Sington<VrayRenderSetting>.Instance().CameraType = m_renderTaskView.CameraType;
            // The web view is reloaded only while it is visible, so an open page picks up the new
            // camera type.
            if (m_VrayRenderSettingWebView.IsVisible())
                m_VrayRenderSettingWebView.ReloadUrl();
        }
        #endregion
        #region 相机视角
        private void InitRoamView()
        {
            m_renderIn3DView.InTopView = false;
            m_renderTaskView.CameraType = ECameraType.Roam;
            // The height slider is relative to the floor, as is the roam camera's height: the
            // camera sits in the character, which stands on the current floor.
            float currentValue = (Sington<CameraManager>.Instance().GetCtrl(CameraState.Roam) as RoamCamera).GetCameraHeight();
            m_cameraSettingPanel.SetActive(true);
            m_camrHeightSimpleSlider.value = currentValue;
            m_cameraPanel.SetActive(true);
            m_cameraAnglePanel.SetActive(true);
            m_cameraPanoramaPanel.SetActive(false);
            m_CameraFovPanel.SetActive(true);
            // 告诉UI宽度和高度
            SetSize(new Vector2(230, 401));
        }
        private void InitTopView()
        {
            m_renderIn3DView.InTopView = true;
            m_renderTaskView.CameraType = ECameraType.TopView;
            CameraFlag currentflag = Sington<RenderCameraFlagMgr>.Instance().GetSelectedFlag();
            // With no selected flag, the slider keeps whatever height it held before.
            if (currentflag != null)
                m_camrHeightSimpleSlider.value = currentflag.GetCameraHeight();
            m_cameraPanel.SetActive(true);
            m_cameraSettingPanel.SetActive(true);
            m_cameraAnglePanel.SetActive(false);
            m_cameraPanoramaPanel.SetActive(true);
            m_CameraFovPanel.SetActive(false);
            m_cameraPanoramaPanel.SetActive(true);
            // The top-view panel is shorter than roam's 401 because its angle and FOV panels are
            // hidden.
            SetSize(new Vector2(230, 329));
        }
        private void InitOverlookView()
        {

            // Only the flags and camera type change. The panel layout and sliders are left as they
            // were.
            m_renderIn3DView.InTopView = false;
            m_renderTaskView.CameraType = ECameraType.OverLook;
        }
        #endregion
        #region 相机高度
        private void InitCameraHeightUI()
        {
            // The current floor's height is the top of both sliders and the text shown at the
            // ruler's top.
            float topMaxValue = Sington<House>.Instance().GetCurrentFloor().GetHeight();
            m_topMaxTxt.text = topMaxValue.ToString("f1");
            float ySize = m_standRulerObj.transform.parent.GetComponent<RectTransform>().rect.height;
            // Places the standing ruler at the fraction 1.4 / floor height of its parent's height.
            // For example, a 2.8 floor and a 200-unit parent give 1.4 / 2.8 * 200 = 100.
            float spriteValue = 1.4f / topMaxValue * ySize;
            Vector3 pos = m_standRulerObj.transform.localPosition;
            m_standRulerObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x, spriteValue);
            m_camrHeightSimpleSlider.maxValue = topMaxValue;
            m_camrHeightSlider.maxValue = topMaxValue;
            // This fills the text field from the slider's old value. Once a view init moves the
            // slider, the change event rewrites the text.
            m_camrHeightInput.text = m_camrHeightSimpleSlider.value.ToString("f3");
        }
        #endregion
        private void OnClickEyesView(GameObject obj)
        {
            // Setting the slider fires OnWideFileValueChange, which applies the FOV to the roam
            // camera. Slider.value only raises the event when the value actually changes.
            m_SliderCameraFov.value = 60f;
        }
        private void OnClickStandardView(GameObject obj)
        {
            m_SliderCameraFov.value = 75f;
        }
        private void OnClickWideView(GameObject obj)
        {
            m_SliderCameraFov.value = 88f;
        }
        public void OnClickRenderRoam()
        {
            Sington<RenderCameraFlagMgr>.Instance().HideAllCameraFlag();
            // The panel is switched before the state change is requested, because the state change
            // is asynchronous.
            SwitchCameraSettingPanel(0);
            SwitchToPerspective();
            Sington<UIHelper>.Instance().ShowRenderCameraSettingView(true);
        }
        public void OnClickRenderOverLook()
        {
            Sington<RenderCameraFlagMgr>.Instance().HideAllCameraFlag();
            SwitchCameraSettingPanel(1);
            SwitchToOverLook();
            Sington<UIHelper>.Instance().ShowRenderCameraSettingView(false);
        }
        /// <summary>
        /// Unlike roam and overlook, this path leaves the camera flags visible, since top view
        /// works on them.
        /// </summary>
        public void OnClickRenderPanorama()
        {
            SwitchCameraSettingPanel(2);
            SwitchToTopView();
            Sington<UIHelper>.Instance().ShowRenderCameraSettingView(true);
        }
        private void SwitchToOverLook()
        {
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(Render_OverlookState), null);
        }
        private void SwitchToPerspective(bool IsCalculatePos = false)
        {
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(Render_RoamState), null);
	}
        private void SwitchToTopView()
        {
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(Render_TopView), null);
        }
        private void OnClickSaveCamrAngle(GameObject obj)
        {
            // Saving only works in the roam render state. In any other state the click does
            // nothing.
            if (!(Sington<StateMgr>.Instance().GetCurState() is Render_RoamState)) return;
            CameraVisualStruct visual = new CameraVisualStruct();
            RoamCamera roamCamera = Sington<CameraManager>.Instance().GetCtrl(CameraState.Roam) as RoamCamera;
            ECameraType curType = m_renderTaskView.CameraType;
            Camera camera = roamCamera.GetCamera();
            visual.Rotation = camera.transform.rotation;
            visual.Fov = camera.fieldOfView;
            visual.CamrPosition = camera.transform.position;
            visual.CharaterPosition = roamCamera.Character.transform.position;
            visual.ViewPort = camera.rect;
            // The type is fixed to Roam rather than taken from the task view, because only the
            // roam camera is read here.
            visual.CameraType = ECameraType.Roam;
            visual.Level = m_renderTaskView.GetRenderLevel();
            // Each click appends a new entry, so saving the same view twice stores two identical
            // entries.
            Sington<House>.Instance().CameraVisualDatas.Add(visual);
            m_renderIn3DView.SaveVisual = true;
            Sington<UIHelper>.Instance().LogMessage("视角保存成功！", MessageColor.Black);
        }

        private void OnClickLoadCamrAngle(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowCameraVisualView(true);
        }
        private void OnClickPanoramaButton(GameObject obj)
        {
            // If the sender isn't found in the array, the index stays 0 and the first button is
            // treated as clicked.
            int index = 0;
            for (int i = 0; i < m_panoramaButtons.Length; i++)
            {
                if (obj == m_panoramaButtons[i])
                {
                    index = i;
                    break;
                }
            }
            var indexes = Sington<ButtonSelected>.Instance().GetCurrentSelecteds(m_panoramaButtons);
            var flags = Sington<RenderCameraFlagMgr>.Instance().GetCameraFlags();
            // A click on a button whose flag is inactive does nothing. An active flag flips the
            // button's highlight and selects that flag.
            if (flags[index].IsAvtive)
            {
                if (indexes.Contains(index))
                    Sington<ButtonSelected>.Instance().SetButtonImgNormal(m_panoramaButtons, index);
                else
                    Sington<ButtonSelected>.Instance().SetButtonImgHighLight(m_panoramaButtons, index, true);
                Sington<RenderCameraFlagMgr>.Instance().SelectFlag(index);
            }
        }
        private void OnWideFileValueChange(float fValue)
        {
            m_tempRoamCameraFocalLength = fValue;
            // The FOV is applied to the roam camera in every mode, because the call goes through
            // CameraManager and not the current controller.
            Sington<CameraManager>.Instance().SetRoamCameraFOV(fValue);
        }
        private void OnSimpleHeightSliderChange(float fValue)
        {
            OnCameraHeightUpdate(fValue);
            // The other slider's listeners are removed before its value is set. Otherwise its
            // handler would fire, set this slider back and call OnCameraHeightUpdate a second
            // time. RemoveAllListeners drops every runtime listener on that slider, so only this
            // one handler is re-added.
            m_camrHeightSlider.onValueChanged.RemoveAllListeners();
            m_camrHeightSlider.value = fValue;
            UIEventListener.AddSliderOnValueChanged(m_camrHeightSlider.gameObject, OnHeightSliderChanged);
        }
        private void OnHeightSliderChanged(float fValue)
        {
            OnCameraHeightUpdate(fValue);

            // Same mirroring as in OnSimpleHeightSliderChange, in the opposite direction.
            m_camrHeightSimpleSlider.onValueChanged.RemoveAllListeners();
            m_camrHeightSimpleSlider.value = fValue;
            UIEventListener.AddSliderOnValueChanged(m_camrHeightSimpleSlider.gameObject, OnSimpleHeightSliderChange);
        }

        private void OnCameraHeightUpdate(float height)
        {
            // The text field is always rewritten to three decimals, whichever control caused the
            // change.
            m_camrHeightInput.text = height.ToString("f3");
            if (Sington<CameraManager>.Instance().Current is RoamCamera)
                SetRoamCameraHeight(height);
            else
            {
                // When the current camera isn't the roam camera, only the top-view mode writes the
                // height, to the selected flag. In overlook mode, and in top view with nothing
                // selected, only the text changes.
                if (m_renderIn3DView.InTopView)
                {
                    CameraFlag flag = Sington<RenderCameraFlagMgr>.Instance().GetSelectedFlag();
                    if (flag != null)
                        flag.SetCameraHeight(height);
                }
            }
        }
        private void OnInputCamrHeight(string value)
        {
            // Text that isn't a number (parsed with the current culture) is ignored and stays as
            // typed.
            if (!float.TryParse(value, out float result)) return;
            Floor currentFloor = Sington<House>.Instance().GetCurrentFloor();
            float topMaxValue = currentFloor.GetHeight();
            // The value is clamped to [0, floor height]. With a 2.8 floor, "5" becomes 2.8 and
            // "-1" becomes 0.
            if (result < 0)
                result = 0;
            else if (result > topMaxValue)
                result = topMaxValue;
            // The value goes through the simple slider, whose change event applies the height and
            // reformats the text. If the clamped value equals the slider's current value, no event
            // fires and the typed text is left as is.
            m_camrHeightSimpleSlider.value = result;
        }
        private void SetRoamCameraHeight(float fValue)
        {
            RoamCamera roam = Sington<CameraManager>.Instance().GetCtrl(CameraState.Roam) as RoamCamera;
            // GetCtrl may return a controller that isn't a RoamCamera, and the as cast then yields
            // null.
            if (roam == null)
                return;
            roam.SetCameraHeight(fValue);
        }

        public void UpdateRoamCamera(float height, float fov)
        {
            // If the slider value changes, its event overwrites this two-decimal text with the
            // three-decimal form.
            m_camrHeightInput.text = height.ToString("f2");
            // Setting the sliders also fires their handlers, so the height and FOV are pushed back
            // to the roam camera.
            m_camrHeightSimpleSlider.value = height;
            m_SliderCameraFov.value = fov;
        }
        public void OnEnableCameraUI(int index, bool isEnable)
        {
            // Only the toggle at the given index changes. An index outside the array changes
            // nothing.
            for (int i = 0; i < m_panoramaButtons.Length; i++)
            {
                if (index == i)
                {
                    Toggle toggle = m_panoramaButtons[i].GetComponent<Toggle>();
                    toggle.interactable = isEnable;
                    if (!isEnable)
                    {
                        // Disabling also switches the toggle off, so a disabled camera never stays
                        // selected.
                        toggle.isOn = false;
                    }
                }
            }
        }
        public void OnSelectCameraFlag(CameraFlag flag)
        {
            m_cameraPanel.SetActive(true);
            float height = flag.GetCameraHeight();
            // In top view this slider change flows through OnCameraHeightUpdate and writes the
            // height back to whichever flag is selected.
            m_camrHeightSimpleSlider.value = height;
        }
    }
}
