/*
 * Runs the side panel that edits the selected furniture piece. It also shows that piece's shop
 * details. Slider, arrow-button and text-field input all end as writes to a slider's value, and
 * the slider's change listener applies that value to the Furniture through SetRotation, SetScale
 * or SetPosition. Each change is wrapped by BeginAction/EndAction on the 3D action manager, so it
 * becomes one undoable step. The panel observes the Furniture and refreshes its sliders from
 * OnNotify when the object changes elsewhere. It removes the slider listeners around every
 * programmatic refresh, so writing a value back does not move the object again. Opening the panel
 * also starts a network request for the goods details and a download of the goods image.
 */
using System;
using System.Text;
using UnityEngine;
using System.IO;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.Game.HouseManager;

using MinoLix.Tool;
using MinoLix.Impl;
using MinoLix.Config;
using MinoLix.DatabaseTableObj;
using MinoLix.Net;
using MinoLix.UploadMgr;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Edit3D;
using MinoLix.Actions;

namespace MinoLix.GoodsContextMenu
{
    internal class GoodsContextMenuView : SidePanelViewPresenter,IObserver
    {
        [SerializeField]
        Slider            m_RotateSlider          ;
        [SerializeField]
        Slider            m_ScaleSlider           ;
        [SerializeField]
        Slider            m_GroundHeightSlider    ;
        [SerializeField]
        GameObject        m_goRotateSlider        ;
        [SerializeField]
        GameObject        m_goScaleSlider         ;
        [SerializeField]
        GameObject        m_goGroundHeightSlider  ;
        [SerializeField]
        GameObject        m_RotateUpBtn           ;
        [SerializeField]
        GameObject        m_RotateDnBtn           ;
        [SerializeField]
        GameObject        m_ScaleUpBtn            ;
        [SerializeField]
        GameObject        m_ScaleDnBtn            ;
        [SerializeField]
        GameObject        m_GroundHeightUpBtn     ;
        [SerializeField]
        GameObject        m_GroundHeightDnBtn     ;
        [SerializeField]
        GameObject        m_txtRotate             ;
        [SerializeField]
        GameObject        m_txtScale              ;
        [SerializeField]
        GameObject        m_txtGroundHeight       ;
        [SerializeField]
        GameObject        m_txtName               ;
        [SerializeField]
        GameObject        m_DetailPanel           ;

        [SerializeField]
        GameObject        m_SizeEditBtn           ;
        [SerializeField]
        GameObject        m_SizeEditPanel         ;
        [SerializeField]
        Slider            m_LengthSlider          ;
        [SerializeField]
        Slider            m_ThinknessSlider       ;
        [SerializeField]
        Slider            m_HeightSlider          ;
        [SerializeField]
        GameObject        m_goLengthSlider        ;
        [SerializeField]
        GameObject        m_goThinknessSlider     ;
        [SerializeField]
        GameObject        m_goHeightSlider        ;
        [SerializeField]
        GameObject        m_LengthUpBtn           ;
        [SerializeField]
        GameObject        m_LengthDnBtn           ;
        [SerializeField]
        GameObject        m_ThinknessUpBtn        ;
        [SerializeField]
        GameObject        m_ThinknessDnBtn        ;
        [SerializeField]
        GameObject        m_HeightUpBtn           ;
        [SerializeField]
        GameObject        m_HeightDnBtn           ;
        [SerializeField]
        GameObject        m_txtLength             ;
        [SerializeField]
        GameObject        m_txtThinkness          ;
        [SerializeField]
        GameObject        m_txtHeight             ;
        [SerializeField]
        GameObject        m_CloseSizePanelBtn     ;


        [SerializeField]
        GameObject        m_GoodsImg              ;
        [SerializeField]
        GameObject        m_txtGoodsName          ;
        [SerializeField]
        GameObject        m_txtGoodsSpec          ;
        [SerializeField]
        GameObject        m_txtGoodsBrand         ;
        [SerializeField]
        GameObject        m_txtGoodsPrice         ;
        [SerializeField]
        GameObject        m_GoodsPurchaseBtn      ;
        [SerializeField]
        GameObject        m_waitPrefab            ;
        [SerializeField]
        GameObject        m_waitPanel             ;
        [SerializeField]
        GameObject        m_errorMsgPanel         ;
        [SerializeField]
        Text              m_txtErrorMsg           ;

        /// <summary>
        /// Reused for each spec line in InitGoodsInfo; it is cleared before each build instead of
        /// being reallocated.
        /// </summary>
        StringBuilder       m_sbSpec                = new StringBuilder();
        /// <summary>
        /// The most recent goods-info request. RequestGoodsInfo compares against it so that a reply
        /// to an older request, replaced when the selection changed, is dropped.
        /// </summary>
        GoodsInfoRequest    m_reqGoodsInfo          = null;
        Furniture           m_Current           = null;
        /// <summary>
        /// Sign of the object's X and Z scale, taken in SetValues. The length and thickness sliders
        /// hold only magnitudes, and these signs are multiplied back in so a mirrored object stays
        /// mirrored.
        /// </summary>
        float               m_SignX             = 1.0f;
        float               m_SignZ             = 1.0f;

        Furniture Current
        {
            get
            {
                return m_Current;
            }
            set
            {
                m_Current = value;
            }
        }
        
        /// <summary>
        /// Hides the base Model with a typed view of m_Model. It returns null if the model is not a
        /// GoodsContextMenuModel.
        /// </summary>
        public new GoodsContextMenuModel  Model
        {
            get { return m_Model as GoodsContextMenuModel; }
        }


        #region implement SidePanelViewPresenter
        /// <summary>
        /// Wires the fixed step sizes. Rotation steps by 5 and uniform scale by 0.1, both in slider
        /// units. Ground height steps by 0.1 in slider units. Length, thickness and height step by
        /// 0.01 of real size before conversion by UNIT_RATIO.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_RotateUpBtn).onClick      = delegate (GameObject obj) { OnAddRotateBtn(5f); };
            UIEventListener.Get(m_RotateDnBtn).onClick      = delegate (GameObject obj) { OnAddRotateBtn(-5f); };
            UIEventListener.Get(m_ScaleUpBtn).onClick       = delegate (GameObject obj) { OnAddScaleBtn(0.1f); };
            UIEventListener.Get(m_ScaleDnBtn).onClick       = delegate (GameObject obj) { OnAddScaleBtn(-0.1f); };
            UIEventListener.Get(m_GroundHeightUpBtn).onClick = delegate (GameObject obj) { OnAddGroundHeightBtn(0.1f); };
            UIEventListener.Get(m_GroundHeightDnBtn).onClick = delegate (GameObject obj) { OnAddGroundHeightBtn(-0.1f); };

            // Pressing a slider opens an undo action and releasing it closes it, so a whole drag
            // is recorded as one step rather than one per value change.
            UIEventListener.Get(m_goRotateSlider).onDown    = delegate (GameObject obj) { BeginAction<Obj3DRotateAction>();};
            UIEventListener.Get(m_goRotateSlider).onUp      = OnSliderButtonUp;
            UIEventListener.Get(m_goScaleSlider).onDown     = delegate (GameObject obj) { BeginAction<Obj3DScaleAction>(); };
            UIEventListener.Get(m_goScaleSlider).onUp       = OnSliderButtonUp;
            UIEventListener.Get(m_goGroundHeightSlider).onDown = delegate (GameObject obj) { BeginAction<Obj3DMoveAction>(); };
            UIEventListener.Get(m_goGroundHeightSlider).onUp   = OnSliderButtonUp;

            UIEventListener.Get(m_LengthUpBtn).onClick      = delegate (GameObject obj) { OnAddLengthBtn(0.01f); };
            UIEventListener.Get(m_LengthDnBtn).onClick      = delegate (GameObject obj) { OnAddLengthBtn(-0.01f); };
            UIEventListener.Get(m_ThinknessUpBtn).onClick      = delegate (GameObject obj) { OnAddThinknessBtn(0.01f); };
            UIEventListener.Get(m_ThinknessDnBtn).onClick      = delegate (GameObject obj) { OnAddThinknessBtn(-0.01f); };
            UIEventListener.Get(m_HeightUpBtn).onClick      = delegate (GameObject obj) { OnAddHeightBtn(0.01f); };
            UIEventListener.Get(m_HeightDnBtn).onClick      = delegate (GameObject obj) { OnAddHeightBtn(-0.01f); };
            // The three size sliders all change scale, so they share the scale action type.
            UIEventListener.Get(m_goLengthSlider).onDown    = delegate (GameObject obj) { BeginAction<Obj3DScaleAction>(); };
            UIEventListener.Get(m_goLengthSlider).onUp      = OnSliderButtonUp;
            UIEventListener.Get(m_goThinknessSlider).onDown = delegate (GameObject obj) { BeginAction<Obj3DScaleAction>(); };
            UIEventListener.Get(m_goThinknessSlider).onUp   = OnSliderButtonUp;
            UIEventListener.Get(m_goHeightSlider).onDown    = delegate (GameObject obj) { BeginAction<Obj3DScaleAction>(); };
            UIEventListener.Get(m_goHeightSlider).onUp      = OnSliderButtonUp;

            UIEventListener.Get(m_SizeEditBtn).onClick      = ShowSizeEditPanel;
            UIEventListener.Get(m_CloseSizePanelBtn).onClick = HideSizeEditPanel;
        }

        /// <summary>
        /// Fills the panel only when something is selected; otherwise the controls keep whatever
        /// they last showed.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            if (Model.Selected != null)
            {
                Current = Model.Selected;
                InitData();
            }
        }

        /// <summary>
        /// Drops the slider listeners and stops observing, so a hidden panel neither moves the
        /// object nor reacts to its events. Current is cleared so the next show or model change
        /// starts fresh.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            m_RotateSlider.onValueChanged.RemoveAllListeners();
            m_ScaleSlider.onValueChanged.RemoveAllListeners();
            m_GroundHeightSlider.onValueChanged.RemoveAllListeners();
            m_LengthSlider.onValueChanged.RemoveAllListeners();
            m_ThinknessSlider.onValueChanged.RemoveAllListeners();
            m_HeightSlider.onValueChanged.RemoveAllListeners();
            if (Current != null)
            {
                Current.RemoveObserver(this);
                Current = null;
            }
        }

        /// <summary>
        /// Accepts any requested panel position unchanged.
        /// </summary>
        protected override Vector2 ValidPosition(Vector2 vPos)
        {
            return vPos;
        }

        /// <summary>
        /// Copies the object's angle about its rotate axis into the slider and shows it rounded to
        /// whole degrees.
        /// </summary>
        private void UpdateRotate()
        {
            m_RotateSlider.value = Current.GetAxisAngle();
            m_txtRotate.GetComponent<InputField>().text = m_RotateSlider.value.ToString("f0");
        }

        /// <summary>
        /// The uniform scale slider shows the mean of the three axis scales. For example, scales
        /// (1.2, 0.9, 0.9) give (1.2 + 0.9 + 0.9) / 3 = 1.00.
        /// </summary>
        private void UpdateScale()
        {
            Vector3 vSize = Current.GetSpawnInfo().GetSize();
            Vector3 vScale = Current.GetAbsScale();
            float fScale = (Mathf.Abs(vScale.x) + vScale.y + Mathf.Abs(vScale.z)) / 3.0f;
            m_ScaleSlider.value = fScale;
            m_txtScale.GetComponent<InputField>().text = fScale.ToString("f2");

            // The size sliders hold scale factors, while their text fields show base size times
            // scale. For example, a base length of 2 at scale 1.5 shows 3 before the input field
            // formats it.
            m_LengthSlider.value = vScale.x;
            m_ThinknessSlider.value = vScale.z;
            m_HeightSlider.value = vScale.y;
            float fX = vSize.x * vScale.x;
            float fZ = vSize.z * vScale.z;
            float fY = vSize.y * vScale.y;
            m_txtLength.GetComponent<EmInputField>().SetText(fX);
            m_txtThinkness.GetComponent<EmInputField>().SetText(fZ);
            m_txtHeight.GetComponent<EmInputField>().SetText(fY);
        }

        /// <summary>
        /// Sets the ground-height slider range and value from the current floor. The range starts
        /// at 0, and the value is measured from the floor's start height.
        /// </summary>
        private void UpdateDistance()
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            SpawnInfo info = Current.GetSpawnInfo();
            Vector3 pos = Current.GetPosition();
            float fCeilHeight = floor.GetHeight();
            float fFloorHeight = floor.GetStartHeight();
            Vector3 vSize = info.GetSize();
            Vector3 vScale = Current.GetAbsScale();
            float fHeight = vSize.y * vScale.y;
            m_GroundHeightSlider.minValue = 0f;
            switch (info.GetPlaceType())
            {
                // For wall and ceiling types, pos.y is treated as the object's top, so the scaled
                // height is subtracted. For example, pos.y 2.4, floor start 0 and height 0.6 give
                // a distance of 1.8. GroundHeightValueCheck adds the height back.
                case PlaceType.Wall:
                case PlaceType.DropCeiling:
                case PlaceType.Ceiling:
                    {
                        float fDis = pos.y - fFloorHeight - fHeight;
                        // The maximum is the floor height minus the object's height. If that is
                        // zero or less, the maximum falls back to the current distance, so the
                        // slider cannot be pushed above where the object already is.
                        m_GroundHeightSlider.maxValue = fCeilHeight - fHeight > 0f ? fCeilHeight - fHeight : fDis;
                        m_GroundHeightSlider.value = fDis;
                        break;
                    }
                default:
                    {
                        // For other place types, pos.y is used as the object's base, so the
                        // distance is simply its height above the floor start.
                        float fDis = pos.y - fFloorHeight;
                        m_GroundHeightSlider.maxValue = fCeilHeight - fHeight > 0f ? fCeilHeight - fHeight : fDis;
                        m_GroundHeightSlider.value = fDis;
                        break;
                    }
            }
            m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_GroundHeightSlider.value);
        }

        /// <summary>
        /// Called with listeners removed, so writing slider values here only displays them and does
        /// not move the object.
        /// </summary>
        private void SetValues()
        {
            // Mathf.Sign returns 1 for zero, so an axis scale of 0 is treated as positive.
            m_SignX = Mathf.Sign(Current.GetScale().x);
            m_SignZ = Mathf.Sign(Current.GetScale().z);
            UpdateRotate();
            UpdateScale();
            UpdateDistance();

            string strName = m_Current.GetName();
            // Shows only the part after the last dot. For example, "a.b.Chair" shows "Chair"; a
            // name with no dot has index -1 and is shown whole.
            int nIndex = strName.LastIndexOf(".");
            m_txtName.GetComponent<Text>().text = strName.Substring(nIndex + 1);
            Resource res = Current.GetSpawnInfo().GetUserData() as Resource;
            // The resource's Guid identifies the goods to fetch. A new request supersedes any
            // request still pending.
            StartCoroutine(RequestGoodsInfo(res.Guid));
        }

        /// <summary>
        /// Order matters: listeners are cleared before values are written and added back
        /// afterwards. The observer is attached last, so the object's own events only arrive once
        /// the controls are consistent.
        /// </summary>
        private void InitData()
        {
            ShowWaitPanel(false);
            ShowErrorMsg(false);
            ClearListener();
            if (Current != null) {
                SetValues();
            }
            AddListener();
            if(Current != null)
            {
                Current.AddObserver(this);
            }
        }

        /// <summary>
        /// Passing null to AddInputOnEndEdit detaches the end-edit handler of each text field; the
        /// slider listeners are removed outright.
        /// </summary>
        private void ClearListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtRotate, null);
            UIEventListener.AddInputOnEndEdit(m_txtScale, null);
            UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, null);
            m_RotateSlider.onValueChanged.RemoveAllListeners();
            m_ScaleSlider.onValueChanged.RemoveAllListeners();
            m_GroundHeightSlider.onValueChanged.RemoveAllListeners();

            UIEventListener.AddInputOnEndEdit(m_txtLength, null);
            UIEventListener.AddInputOnEndEdit(m_txtThinkness, null);
            UIEventListener.AddInputOnEndEdit(m_txtHeight, null);
            m_LengthSlider.onValueChanged.RemoveAllListeners();
            m_ThinknessSlider.onValueChanged.RemoveAllListeners();
            m_HeightSlider.onValueChanged.RemoveAllListeners();
        }

        /// <summary>
        /// The slider lambdas ignore the new value and read the slider again inside each handler.
        /// </summary>
        private void AddListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtRotate, OnSetRotateText);
            UIEventListener.AddInputOnEndEdit(m_txtScale, OnSetScaleText);
            UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, OnSetGroundHeightText);
            m_RotateSlider.onValueChanged.AddListener((a) => { RotateValueChangeCheck(); });
            m_ScaleSlider.onValueChanged.AddListener((a) => { ScaleValueChangeCheck(); });
            m_GroundHeightSlider.onValueChanged.AddListener((a) => { GroundHeightValueCheck(); });

            UIEventListener.AddInputOnEndEdit(m_txtLength, OnSetLengthText);
            UIEventListener.AddInputOnEndEdit(m_txtThinkness, OnSetThinknessText);
            UIEventListener.AddInputOnEndEdit(m_txtHeight, OnSetHeightText);
            m_LengthSlider.onValueChanged.AddListener((a) => { LengthValueCheck(); });
            m_ThinknessSlider.onValueChanged.AddListener((a) => { ThinknessValueCheck(); });
            m_HeightSlider.onValueChanged.AddListener((a) => { HeightValueCheck(); });
        }

        /// <summary>
        /// Text out of the slider range or not parseable as a float restores the field to the
        /// slider's value. A valid entry is applied as one undoable rotation by setting the slider,
        /// which fires RotateValueChangeCheck.
        /// </summary>
        private void OnSetRotateText(string strValue)
        {
            float fNewValue = 0.0f;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_RotateSlider.maxValue || fNewValue < m_RotateSlider.minValue)
            {
                m_txtRotate.GetComponent<InputField>().text = m_RotateSlider.value.ToString();
                return;
            }
            DoAction<Obj3DRotateAction>(() => { m_RotateSlider.value = fNewValue; });
        }

        private void OnSetScaleText(string strValue)
        {
            float fNewValue = 0.0f;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_ScaleSlider.maxValue || fNewValue < m_ScaleSlider.minValue)
            {
                m_txtScale.GetComponent<InputField>().text = m_ScaleSlider.value.ToString();
                return;
            }
            DoAction<Obj3DScaleAction>(() => { m_ScaleSlider.value = fNewValue; });
        }

        /// <summary>
        /// The field is in display units, which are slider units times UNIT_RATIO. An entry N is
        /// accepted when it lies within minValue·UNIT_RATIO to maxValue·UNIT_RATIO, and is stored
        /// as N / UNIT_RATIO.
        /// </summary>
        private void OnSetGroundHeightText(string strValue)
        {
            float fNewValue = 0.0f;
            if (!float.TryParse(strValue, out fNewValue) ||
                fNewValue > m_GroundHeightSlider.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_GroundHeightSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_GroundHeightSlider.value);
                return;
            }
            DoAction<Obj3DMoveAction>(() => { m_GroundHeightSlider.value = fNewValue / DefaultProperty.UNIT_RATIO; });
        }

        /// <summary>
        /// The field shows real length, so the bounds are the slider's scale bounds times the base
        /// X size times UNIT_RATIO. An accepted entry is turned back into a scale factor by
        /// dividing by the same product. On rejection the field is restored from the same
        /// unconverted length that UpdateScale passes to SetText.
        /// </summary>
        private void OnSetLengthText(string strValue)
        {
            float fSizeX = Current.GetSpawnInfo().GetSize().x;
            float fNewValue = 0.0f;
            if (!float.TryParse(strValue, out fNewValue) ||
                fNewValue > m_LengthSlider.maxValue * fSizeX * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_LengthSlider.minValue * fSizeX * DefaultProperty.UNIT_RATIO)
            {
                fSizeX *= m_LengthSlider.value;
                m_txtLength.GetComponent<EmInputField>().SetText(fSizeX);
                return;
            }
            DoAction<Obj3DScaleAction>(() => { m_LengthSlider.value = fNewValue / (fSizeX * DefaultProperty.UNIT_RATIO); });
        }

        /// <summary>
        /// Same as OnSetLengthText, applied to the Z size and the thickness slider.
        /// </summary>
        private void OnSetThinknessText(string strValue)
        {
            float fSizeZ = Current.GetSpawnInfo().GetSize().z;
            float fNewValue = 0.0f;
            if (!float.TryParse(strValue, out fNewValue) ||
                fNewValue > m_ThinknessSlider.maxValue * fSizeZ * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_ThinknessSlider.minValue * fSizeZ * DefaultProperty.UNIT_RATIO)
            {
                fSizeZ *= m_ThinknessSlider.value;
                m_txtThinkness.GetComponent<EmInputField>().SetText(fSizeZ);
                return;
            }
            DoAction<Obj3DScaleAction>(() => { m_ThinknessSlider.value = fNewValue / (fSizeZ * DefaultProperty.UNIT_RATIO); });
        }

        /// <summary>
        /// Same as the length check, but it tolerates overshooting either bound by up to 0.0001.
        /// This keeps a value that landed exactly on a limit, after the float round trip through
        /// text, from being rejected.
        /// </summary>
        private void OnSetHeightText(string strValue)
        {
            float fSizeY = Current.GetSpawnInfo().GetSize().y;
            float fNewValue = 0.0f;
            if (!float.TryParse(strValue, out fNewValue) ||
                fNewValue - m_HeightSlider.maxValue * fSizeY * DefaultProperty.UNIT_RATIO > 0.0001f ||
                m_HeightSlider.minValue * fSizeY * DefaultProperty.UNIT_RATIO - fNewValue > 0.0001f)
            {
                fSizeY *= m_HeightSlider.value;
                m_txtHeight.GetComponent<EmInputField>().SetText(fSizeY);
                return;
            }
            DoAction<Obj3DScaleAction>(() => { m_HeightSlider.value = fNewValue / (fSizeY * DefaultProperty.UNIT_RATIO); });
        }

        /// <summary>
        /// Applies the change as a relative rotation. For example, a slider at 90 with a current
        /// axis angle of 45 rotates by 45 about the rotate axis. The new rotation is composed in
        /// front of the existing one.
        /// </summary>
        private void RotateValueChangeCheck()
        {
            if (Current != null) { 
                Quaternion quaternion = Quaternion.AngleAxis(m_RotateSlider.value - Current.GetAxisAngle(), Current.GetRotateAxis()) * Current.GetRotation();
                Current.SetRotation(quaternion);
                m_txtRotate.GetComponent<InputField>().text = m_RotateSlider.value.ToString("f0");
                Sington<House>.Instance().MarkDirty(true);
            }
        }

        /// <summary>
        /// Copies the uniform value into the three size sliders. Each assignment fires that
        /// slider's own listener, which is what actually sets the axis scale and updates its text.
        /// </summary>
        private void ScaleValueChangeCheck()
        {
            if (Current != null) {
                m_LengthSlider.value = m_ScaleSlider.value;
                m_ThinknessSlider.value = m_ScaleSlider.value;
                m_HeightSlider.value = m_ScaleSlider.value;
                m_txtScale.GetComponent<InputField>().text = Mathf.Abs(m_ScaleSlider.value).ToString("f2");
                Sington<House>.Instance().MarkDirty(true);
            }
        }

        /// <summary>
        /// Inverts UpdateDistance. For example, a slider value of 0.5 over a floor starting at 3.0
        /// gives y = 3.5 for floor-standing types. For wall or ceiling types the scaled height, say
        /// 0.6, is added as well, giving 4.1. X and Z are kept.
        /// </summary>
        private void GroundHeightValueCheck()
        {
            if (Current != null) { 
                Floor floor = Sington<House>.Instance().GetCurrentFloor();
                SpawnInfo info = Current.GetSpawnInfo();
                float fFloorHeight = floor.GetStartHeight();

                Vector3 vSize = info.GetSize();
                Vector3 vScale = Current.GetAbsScale();
                float fHeight = vSize.y * vScale.y;
                float fNewHeight = 0.0f;
                switch (info.GetPlaceType())
                {
                    case PlaceType.Wall:
                    case PlaceType.DropCeiling:
                    case PlaceType.Ceiling:
                        {
                            fNewHeight = m_GroundHeightSlider.value + fFloorHeight + fHeight;
                            break;
                        }
                    default:
                        {
                            fNewHeight = m_GroundHeightSlider.value + fFloorHeight;
                            break;
                        }
                }
                Vector3 pos = Current.GetPosition();
                Current.SetPosition(new Vector3(pos.x, fNewHeight, pos.z));
                Sington<House>.Instance().MarkDirty(true);
                m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_GroundHeightSlider.value);
            }
        }

        /// <summary>
        /// Reapplies the stored mirror sign. For example, with m_SignX = -1 and the slider at 1.5,
        /// the X scale becomes -1.5, while the text shows the positive length 1.5 times the base X
        /// size.
        /// </summary>
        private void LengthValueCheck()
        {
            if (Current != null) { 
                Vector3 vScale = Current.GetScale();
                Vector3 vSize = Current.GetSpawnInfo().GetSize();
                float fNewScale = m_LengthSlider.value * m_SignX;
                float fValue = vSize.x * fNewScale;
                Current.SetScale(new Vector3(fNewScale, vScale.y, vScale.z));
                Sington<House>.Instance().MarkDirty(true);
                m_txtLength.GetComponent<EmInputField>().SetText(Mathf.Abs(fValue));
            }
        }

        /// <summary>
        /// Like LengthValueCheck on Z; the shown length uses the absolute scale, so it stays
        /// positive when mirrored.
        /// </summary>
        private void ThinknessValueCheck()
        {
            if (Current != null) { 
                Vector3 vScale = Current.GetScale();
                Vector3 vSize = Current.GetSpawnInfo().GetSize();
                float fNewScale = m_ThinknessSlider.value * m_SignZ;
                float fValue = vSize.z * Mathf.Abs(fNewScale);
                Current.SetScale(new Vector3(vScale.x, vScale.y, fNewScale));
                Sington<House>.Instance().MarkDirty(true);
                m_txtThinkness.GetComponent<EmInputField>().SetText(fValue);
            }
        }

        /// <summary>
        /// Height carries no stored sign; the slider value is written to Y scale as it is.
        /// </summary>
        private void HeightValueCheck()
        {
            if (Current != null) { 
                Vector3 vScale = Current.GetScale();
                Vector3 vSize = Current.GetSpawnInfo().GetSize();
                float fNewScale = m_HeightSlider.value;
                float fValue = vSize.y * fNewScale;
                Current.SetScale(new Vector3(vScale.x, fNewScale, vScale.z));
                Sington<House>.Instance().MarkDirty(true);
                m_txtHeight.GetComponent<EmInputField>().SetText(fValue);
            }
        }

        /// <summary>
        /// A step that would leave the slider range is ignored rather than clamped.
        /// </summary>
        private void OnAddRotateBtn(float fDelta)
        {
            float fNewAngle = m_RotateSlider.value + fDelta;
            if(fNewAngle > m_RotateSlider.maxValue || fNewAngle < m_RotateSlider.minValue)
            {
                return;
            }
            DoAction<Obj3DRotateAction>(() => { m_RotateSlider.value = fNewAngle; });
        }

        /// <summary>
        /// Unlike OnAddRotateBtn, it wraps around: passing the maximum jumps to 0 and passing the
        /// minimum jumps to 360. With a maximum of 360, 358 + 5 = 363 becomes 0.
        /// </summary>
        private void OnRotateBtn(float fDelta)
        {
            float fNewAngle = m_RotateSlider.value + fDelta;
            if(fNewAngle > m_RotateSlider.maxValue)
            {
                fNewAngle = 0;
            }
            else if(fNewAngle < m_RotateSlider.minValue)
            {
                fNewAngle = 360;
            }
            DoAction<Obj3DRotateAction>(() => { m_RotateSlider.value = fNewAngle; });
        }

        /// <summary>
        /// Ignores steps beyond the slider range, so at the limit the button does nothing.
        /// </summary>
        private void OnAddScaleBtn(float fDelta)
        {
            float fNewScale = m_ScaleSlider.value + fDelta;
            if(fNewScale > m_ScaleSlider.maxValue || fNewScale < m_ScaleSlider.minValue)
            {
                return;
            }
            DoAction<Obj3DScaleAction>(() => { m_ScaleSlider.value = fNewScale; });
        }

        /// <summary>
        /// Steps in slider units, not display units, and ignores steps outside the current range.
        /// </summary>
        private void OnAddGroundHeightBtn(float fDelta)
        {
            float fNewAngle = m_GroundHeightSlider.value + fDelta;
            if (fNewAngle > m_GroundHeightSlider.maxValue || fNewAngle < m_GroundHeightSlider.minValue)
            {
                return;
            }
            DoAction<Obj3DMoveAction>(() => { m_GroundHeightSlider.value = fNewAngle; });
        }

        /// <summary>
        /// Builds the stepped length as display text and sends it through OnSetLengthText, so
        /// bounds checks and undo handling match typed input. For example, a base length of 2 at
        /// scale 1 plus 0.01 gives 2.01·UNIT_RATIO, which becomes scale 1.005.
        /// </summary>
        void OnAddLengthBtn(float fDelta)
        {
            if(Current != null)
            {
                Vector3 vSize = Current.GetSpawnInfo().GetSize();
                float fNewLength = m_LengthSlider.value;
                
                string strText = ((vSize.x * fNewLength + fDelta) * DefaultProperty.UNIT_RATIO).ToString();
                OnSetLengthText(strText);
            }
        }

        /// <summary>
        /// Same stepping through text as OnAddLengthBtn, using the Z size.
        /// </summary>
        void OnAddThinknessBtn(float fDelta)
        {
            if (Current != null)
            {
                Vector3 vSize = Current.GetSpawnInfo().GetSize();
                float fNewLength = m_ThinknessSlider.value;
                string strText = ((vSize.z * fNewLength + fDelta) * DefaultProperty.UNIT_RATIO).ToString();
                OnSetThinknessText(strText);
            }
        }

        /// <summary>
        /// Same stepping through text, using the Y size; the check in OnSetHeightText tolerates
        /// float error at the limits.
        /// </summary>
        void OnAddHeightBtn(float fDelta)
        {
            if (Current != null)
            {
                Vector3 vSize = Current.GetSpawnInfo().GetSize();
                float fNewLength = m_HeightSlider.value;
                string strText = ((vSize.y * fNewLength + fDelta) * DefaultProperty.UNIT_RATIO).ToString();
                OnSetHeightText(strText);
            }
        }

        /// <summary>
        /// Holding R rotates by 5 with wrap-around only in the single-key state. R is reported as
        /// handled either way, so the key is consumed even with modifiers.
        /// </summary>
        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if(key == KeyCode.R)
            {
                if(eKeyStat == PressedKey.SingleKey)
                {
                    OnRotateBtn(5f);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same handling as OnKeyHold for the first press of R.
        /// </summary>
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            if (key == KeyCode.R)
            {
                if (eKeyStat == PressedKey.SingleKey)
                {
                    OnRotateBtn(5f);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Claims the click when it falls on the panel, or on its side-panel item if one exists, or
        /// on the detail panel while that panel is active. This keeps the click from reaching the
        /// 3D scene.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(SidePanelItem != null? SidePanelItem.GetComponent<RectTransform>(): m_objTransform, pos))
                return true;
            if (m_DetailPanel.activeInHierarchy && ViewPresenter.ScreenPointTest(m_DetailPanel.GetComponent<RectTransform>(), pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(SidePanelItem != null ? SidePanelItem.GetComponent<RectTransform>() : m_objTransform, pos))
                return true;
            if (m_DetailPanel.activeInHierarchy && ViewPresenter.ScreenPointTest(m_DetailPanel.GetComponent<RectTransform>(), pos))
            {
                return true;
            }
            return false;
        }
        #endregion



        /// <summary>
        /// Closes the action opened by the slider's onDown handler.
        /// </summary>
        private void OnSliderButtonUp(GameObject obj)
        {
            EndAction();
        }

        private void ShowSizeEditPanel(GameObject obj)
        {
            if(m_SizeEditPanel != null)
            {
                m_SizeEditPanel.SetActive(true);
            }
        }

        private void HideSizeEditPanel(GameObject obj)
        {
            if (m_SizeEditPanel != null)
            {
                m_SizeEditPanel.SetActive(false);
            }
        }

        /// <summary>
        /// Showing the details grows the panel by 295 in its vertical size.
        /// </summary>
        private void ShowDetailPanel()
        {
            if (m_DetailPanel != null)
            {
                m_DetailPanel.SetActive(true);
                var vSize = GetSize() + new Vector2(0, 295f);
                SetSize(vSize);
            }
        }

        private void HideDetailPanel()
        {
            if (m_DetailPanel != null)
            {
                m_DetailPanel.SetActive(false);
            }
        }

        /// <summary>
        /// An empty or missing message leaves the previous text in place and only toggles the
        /// panel.
        /// </summary>
        private void ShowErrorMsg(bool bShow, string strError = "")
        {
            m_errorMsgPanel.SetActive(bShow);
            if (!string.IsNullOrEmpty(strError))
            {
                m_txtErrorMsg.text = strError;
            }
        }

        /// <summary>
        /// Also starts or stops the loading animation placed under the wait panel.
        /// </summary>
        private void ShowWaitPanel(bool bShow)
        {
            m_waitPanel.SetActive(bShow);
            Sington<LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, m_waitPanel.transform, bShow);
        }

        /// <summary>
        /// The model is passed with the request, and InitGoodsInfo later reads the goods info back
        /// from that model.
        /// </summary>
        private IEnumerator RequestGoodsInfo(string guid)
        {
            object[] parameter = new object[] { Sington<URLconfig>.Instance().GoodsInfoDetailUrl, guid, m_Model.Cast<GoodsContextMenuModel>()};
            GoodsInfoRequest req = GoodsInfoRequest.PostRequest(parameter);
            m_reqGoodsInfo = req;
            yield return new AsyncNetOp(req);
            // A newer request has replaced this one, so this reply is dropped and the newer
            // request's state is left untouched.
            if (m_reqGoodsInfo != req)
            {
                yield break;
            }
            RequestGoodsInfoData();
            m_reqGoodsInfo = null;
        }

        /// <summary>
        /// Only on success are the details filled in; on any other state the wait panel is just
        /// hidden.
        /// </summary>
        private void RequestGoodsInfoData()
        {
            if (m_reqGoodsInfo == null)
            {
                return;
            }

            var stat = m_reqGoodsInfo.GetState();
            if (stat == UploadState.SUCCESS)
            {
                InitGoodsInfo();
            }
            else
            {
                ShowWaitPanel(false);
            }
        }

        /// <summary>
        /// Does nothing if the model holds no goods info.
        /// </summary>
        private void InitGoodsInfo()
        {
            GoodsInfo info = m_Model.Cast<GoodsContextMenuModel>().GetGoodsInfo();
            if(info != null)
            {
                Vector3 vSize = Current.GetSpawnInfo().GetSize();
                m_sbSpec.Remove(0, m_sbSpec.Length);
                // Base size times 1000, labelled in millimetres. For example, a size of (1.2,
                // 0.75, 0.6) gives "1200mm*750mm*600mm".
                m_sbSpec.Append((vSize.x * 1000).ToString("f0")).Append("mm*").Append((vSize.y * 1000).ToString("f0")).Append("mm*").Append((vSize.z * 1000).ToString("f0")).Append("mm");
                m_txtGoodsSpec.GetComponent<Text>().text = m_sbSpec.ToString();
                m_txtGoodsName.GetComponent<Text>().text = info.Name.Trim();
                m_txtGoodsBrand.GetComponent<Text>().text = info.Brand;
                m_txtGoodsPrice.GetComponent<Text>().text = "￥" + info.Price;
                // The handler captures this info, so each successful load replaces the purchase
                // link.
                UIEventListener.Get(m_GoodsPurchaseBtn).onClick = delegate (GameObject obj) { Application.OpenURL(info.LinkUrl); };

                Image img = m_GoodsImg.GetComponent<Image>();
                // The image gets its own loading animation; the wait panel is hidden right away
                // while the image is still downloading.
                Sington<LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, img.transform, true);
                StartCoroutine(DownloadGoodsInfoImg(info.ImgUrl, info.ImgPath, img));
                ShowWaitPanel(false);
            }
        }

        /// <summary>
        /// Downloads the goods image to ImgPath, then hands loading of that file to the LoadImg
        /// singleton, with the target Image passed through as the callback argument.
        /// </summary>
        private IEnumerator DownloadGoodsInfoImg(string url, string ImgPath, Image img)
        {
            ImageDownload imgDownload = ImageDownload.ImgDownload(url, ImgPath);
            yield return new AsyncNetOp(imgDownload);

            // If the download reports failure but a file already exists at ImgPath, that file is
            // loaded anyway.
            if (imgDownload.IsDownloadSuccess || System.IO.File.Exists(ImgPath))
            {
                Sington<LoadImg>.Instance().LoadTexture(ImgPath, EndLoadImg, img);
            }
            else
            {
                Debug.Log("[GoodsContextMenuView.DownloadGoodsInfoImg] download failed.");
                // The error panel shows a fixed prefix followed by the downloader's own error
                // text.
                ShowErrorMsg(true,"图片下载失败！\r\n" + imgDownload.GetErrorMsg());
            }
        }

        /// <summary>
        /// On a null texture, nothing changes and the image's loading animation stays.
        /// </summary>
        private void EndLoadImg(string path, Texture2D texture, object obj)
        {
            if (texture != null)
            {
                Image img = obj as Image;
                // The sprite covers the whole texture, with its pivot at the centre.
                img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                Sington<LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, img.transform, false);
            }
        }

        /// <summary>
        /// Listeners are removed while refreshing, so values copied from the object do not feed
        /// back into it. Unselection or attaching the object to a group closes the whole menu
        /// instead.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            ClearListener();
            System.Type type = e.GetType();
            if ( type == typeof(Obj3DRotated))
            {
                UpdateRotate();
            }
            else if ( type == typeof(Obj3DMoved))
            {
                UpdateDistance();
            }
            else if ( type == typeof(Obj3DScaled))
            {
                UpdateScale();
            }
            else if ( type == typeof(Obj3DUnselected))
            {
                Sington<UIHelper>.Instance().ShowGoodsContextMenu(false, null);
            }
            else if ( type == typeof(Obj3DAttach2Group))
            {
                Sington<UIHelper>.Instance().ShowGoodsContextMenu(false, null);
            }
            AddListener();
        }

        /// <summary>
        /// Reselecting the same object is a no-op. Otherwise the old object stops being observed,
        /// and a non-null new selection is loaded through InitData.
        /// </summary>
        public override void ApplyModelChanged()
        {
            if(Current != null && Current == Model.Selected) { return; }
            if(Current != null)
            {
                Current.RemoveObserver(this);
            }
            if(Model.Selected != null)
            {
                Current = Model.Selected;
                InitData();
            }
        }
        /// <summary>
        /// Runs one programmatic slider change as a single undoable action of type T.
        /// </summary>
        private void DoAction<T>(System.Action action) where T : ActionBase, new()
        {
            BeginAction<T>();
            action();
            EndAction();
        }

        /// <summary>
        /// Observation stops before the action begins, so the object's events during the change do
        /// not trigger OnNotify and rewrite the sliders mid-edit.
        /// </summary>
        private void BeginAction<T>() where T : ActionBase, new()
        {
            Current.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_3D).Begin<T>(Current);
        }

        /// <summary>
        /// When the main view is the 3D edit view, that view's undo/redo update is passed as the
        /// End callback. Observation resumes afterwards, pairing with BeginAction.
        /// </summary>
        private void EndAction()
        {
            if(Sington<UIController>.Instance().StateMainView is Edit3DView)
                ActionManager.Get(ActionType.AMT_3D).End((Sington<UIController>.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
            else
            ActionManager.Get(ActionType.AMT_3D).End();
            Current.AddObserver(this);
        }
    }
}
