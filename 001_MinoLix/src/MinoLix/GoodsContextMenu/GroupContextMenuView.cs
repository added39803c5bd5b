/*
 * Drives a side panel for a selected object group, showing its name, its rotation about its rotate
 * axis and its height above the current floor. It applies changes from sliders, step buttons and
 * text fields. OnShow takes the selection, then InitData fills the controls with their change
 * handlers detached and attaches them afterwards. Slider handlers move or rotate the group and
 * mark the house dirty, and edits are wrapped in undo actions through ActionManager, with a slider
 * drag forming one action from press to release. Rotated, moved and unselected notifications from
 * the group refresh the controls or close the menu.
 */
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Game;
using System;
using UnityEngine.UI;
using MinoLix.Edit3D;
using MinoLix.Actions;
using MinoLix.Tool;

namespace MinoLix.GoodsContextMenu
{
    internal class GroupContextMenuView : SidePanelViewPresenter, IObserver
    {
        [SerializeField]
        private Slider m_RotateSlider;
        [SerializeField]
        private Slider m_GroundHeightSlider;

        [SerializeField]
        private GameObject m_goRotateSlider;
        [SerializeField]
        private GameObject m_goGroundHeightSlider;

        [SerializeField]
        private GameObject m_RotateUpBtn;
        [SerializeField]
        private GameObject m_RotateDnBtn;

        [SerializeField]
        private GameObject m_GroundHeightUpBtn;
        [SerializeField]
        private GameObject m_GroundHeightDnBtn;
        

        [SerializeField]
        private GameObject m_txtRotate;

        [SerializeField]
        private GameObject m_txtGroundHeight;
        

        [SerializeField]
        private GameObject m_EditBtn;
        [SerializeField]
        private GameObject m_EditInputField;


        /// <summary>
        /// Group being edited, replaced on every show from the first selected object; it stays null
        /// when that selection is not an ObjectGroup.
        /// </summary>
        public static ObjectGroup m_Current = null;
        protected override void OnShow()
        {
            base.OnShow();

            m_Current = Sington<SelectionManager>.Instance().Selected0 as ObjectGroup;
            // With no group selected, InitData is skipped and the controls keep their previous
            // values and handlers.
            if (m_Current == null)
            {
                Debug.LogError("m_Current == null");
                return;
            }

            InitData();
        }
        protected override void PostInit()
        {
            base.PostInit();

            // Fetches the 3D edit view's model once, at init.
            m_Model = Sington<UIController>.Instance().GetModel<Edit3DView>() as Edit3DModel;


            // Step buttons rotate by 5 degrees or raise and lower by 0.1 slider units per click,
            // and each click becomes one undo action.
            UIEventListener.Get(m_RotateUpBtn).onClick = (GameObject obj) => OnAddRotateBtn(5);
            UIEventListener.Get(m_RotateDnBtn).onClick = (GameObject obj) => OnAddRotateBtn(-5);
            UIEventListener.Get(m_GroundHeightUpBtn).onClick = (GameObject obj) => OnAddGroundHeightBtn(0.1f);
            UIEventListener.Get(m_GroundHeightDnBtn).onClick = (GameObject obj) => OnAddGroundHeightBtn(-0.1f);

            // Pressing a slider opens an action and releasing it closes it, so every value change
            // made during the drag lands in one undo step.
            UIEventListener.Get(m_goRotateSlider).onDown = (GameObject obj) => BeginAction<Obj3DRotateAction>();
            UIEventListener.Get(m_goRotateSlider).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_goGroundHeightSlider).onDown = (GameObject obj) => BeginAction<Obj3DMoveAction>();
            UIEventListener.Get(m_goGroundHeightSlider).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_EditBtn).onClick = OnClickEditNameBtn;
            UIEventListener.AddInputOnEndEdit(m_EditInputField, OnSetNameText);
        }

        /// <summary>
        /// The rectangle the panel takes on screen: its side panel item's while it sits in one,
        /// else its own.
        /// </summary>
        private RectTransform GetPositionPanel()
        {
            return SidePanelItem != null ? SidePanelItem.GetComponent<RectTransform>() : m_objTransform;
        }

        /// <summary>
        /// Reports the press as handled when it falls inside the panel's rectangle, and leaves it
        /// to others otherwise.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(GetPositionPanel(), pos))
                return true;

            return false;
        }
        public override bool OnLButtonUp(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(GetPositionPanel(), pos))
                return true;

            return false;
        }

        /// <summary>
        /// Handlers are removed before SetValues so that writing the slider values does not fire
        /// RotateValueChangeCheck or GroundHeightValueCheck and move the group. They are attached
        /// again afterwards, and RemoveAllListeners keeps repeated shows from stacking them.
        /// </summary>
        private void InitData()
        {
            ClearListener();

            if (m_Current != null)
            {
                SetValues(true);
            }

            AddListener();
            if (m_Current != null)
                m_Current.AddObserver(this);
        }
        /// <summary>
        /// Copies the name, angle and height from m_Current into the controls.
        /// </summary>
        private void SetValues(bool bGetBussinessInfo)
        {
            m_EditInputField.GetComponent<InputField>().text = m_Current.DataInfo.Name;

            UpdateRotate();
            UpdateDistance();
        }

        private void UpdateRotate()
        {
            // The slider holds the absolute axis angle, and the text shows it rounded to whole
            // degrees.
            m_RotateSlider.value = m_Current.GetAxisAngle();
            m_txtRotate.GetComponent<InputField>().text = m_RotateSlider.value.ToString("f0");
        }
        private void UpdateDistance()
        {
            Game.HouseManager.Floor floor = Sington<Game.HouseManager.House>.Instance().GetCurrentFloor();           
            SpawnInfo spawnInfo = m_Current.GetSpawnInfo();
          
            Vector3 position = m_Current.GetPosition();
            float height = floor.GetHeight();
            float worldy = floor.GetStartHeight();
            Vector3 sizeInfo = spawnInfo.GetSize();

            Vector3 absScale = m_Current.GetAbsScale();
            float y = sizeInfo.y * absScale.y;

            // The top of the range leaves room for the group's scaled height under the floor's
            // height.
            m_GroundHeightSlider.maxValue = height - sizeInfo.y * absScale.y;
            m_GroundHeightSlider.minValue = 0;

            // Wall, drop-ceiling and ceiling items show position minus floor start minus scaled
            // height, and other types show position minus floor start. For example, floor start 3,
            // scaled height 0.5 and position y 4.5 give 1.0 for a wall item and 1.5 otherwise;
            // GroundHeightValueCheck applies the inverse.
            switch (spawnInfo.GetPlaceType())
            {
                case PlaceType.Wall:
                case PlaceType.DropCeiling:
                case PlaceType.Ceiling:
                    m_GroundHeightSlider.value = position.y - worldy - y;
                    break;
                default:
                    m_GroundHeightSlider.value = position.y - worldy;
                    break;
            }
           
            m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_GroundHeightSlider.value);    
        }

        private void ClearListener()
        {
            // Passing null detaches the end-edit handlers of the two text fields.
            UIEventListener.AddInputOnEndEdit(m_txtRotate, null);
            UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, null);

            m_RotateSlider.onValueChanged.RemoveAllListeners();
            m_GroundHeightSlider.onValueChanged.RemoveAllListeners();
        }
        private void AddListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtRotate, OnSetRotateText);
            UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, OnSetGroundHeightText);

            m_RotateSlider.onValueChanged.AddListener((float a) => { RotateValueChangeCheck(); });
            m_GroundHeightSlider.onValueChanged.AddListener((float a) => { GroundHeightValueCheck(); });
        }

        private void OnSetNameText(string strValue)
        {
            m_Current.DataInfo.Name = strValue;
        }

        private void OnClickEditNameBtn(GameObject go)
        {
            m_Current.DataInfo.Name = m_EditInputField.GetComponent<InputField>().text;
        }

        private void OnSliderButtonUp(UnityEngine.GameObject obj)
        {
            EndAction();
        }

        /// <summary>
        /// Unparsable or out-of-range text is replaced by the current slider value. Otherwise the
        /// slider is set inside a rotate action, and its change handler does the rotation.
        /// </summary>
        private void OnSetRotateText(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) 
                || fNewValue > m_RotateSlider.maxValue  
                || fNewValue < m_RotateSlider.minValue)
            {
                m_txtRotate.GetComponent<InputField>().text = m_RotateSlider.value.ToString();
                return;
            }

            DoAction<Obj3DRotateAction>(() =>
            {
                m_RotateSlider.value = fNewValue;
            });
        }
        private void OnSetGroundHeightText(string strValue)
        {
            float fNewValue = 0;
            // The text is compared against the slider bounds multiplied by
            // DefaultProperty.UNIT_RATIO, and an accepted value v sets the slider to v divided by
            // that ratio, so the field and the slider work in different units.
            if (!float.TryParse(strValue, out fNewValue)
                || fNewValue > m_GroundHeightSlider.maxValue * DefaultProperty.UNIT_RATIO
                || fNewValue < m_GroundHeightSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_GroundHeightSlider.value);
                return;
            }

            DoAction<Obj3DMoveAction>(() =>
            {
                m_GroundHeightSlider.value = fNewValue / DefaultProperty.UNIT_RATIO;
            });
        }

        private void RotateValueChangeCheck()
        {
            if (m_Current != null)
            {
                ///世界坐标系下的
                Quaternion orgrotate = m_Current.GetRotation();
                // Rotates by the difference between the slider and the group's current axis angle
                // about its rotate axis. The step is multiplied on the left, so it applies in
                // world space; for example, slider 30 with current angle 10 turns the group 20
                // degrees.
                Quaternion addrotate = Quaternion.AngleAxis(m_RotateSlider.value - m_Current.GetAxisAngle(), m_Current.GetRotateAxis());
                Quaternion dstrotate = addrotate * orgrotate;
                m_Current.SetRotation(dstrotate);
                m_txtRotate.GetComponent<InputField>().text = m_RotateSlider.value.ToString("f0");
                Sington<Game.HouseManager.House>.Instance().MarkDirty(true);
            }
        }
        private void GroundHeightValueCheck()
        {
            /// house坐标系下
            if (m_Current != null)
            {
                Game.HouseManager.Floor floor = Sington<Game.HouseManager.House>.Instance().GetCurrentFloor();
                SpawnInfo spawnInfo = m_Current.GetSpawnInfo();

                float worldy = floor.GetStartHeight();
                Vector3 spawnInfoSize = spawnInfo.GetSize();
                Vector3 objectSize = m_Current.GetAbsScale();

                float size_y = spawnInfoSize.y * objectSize.y;
                float y = 0;

                switch (spawnInfo.GetPlaceType())
                {
                    case PlaceType.Wall:
                    case PlaceType.DropCeiling:
                    case PlaceType.Ceiling:
                        // Inverse of the mapping in UpdateDistance: the new world y is the slider
                        // plus the floor start, plus the scaled height for wall, drop-ceiling and
                        // ceiling types, while x and z are kept.
                        y = m_GroundHeightSlider.value + worldy + size_y;
                        break;
                    default:
                        y = m_GroundHeightSlider.value + worldy;
                        break;
                }
                Vector3 pos = m_Current.GetPosition();
                m_Current.SetPosition(new Vector3(pos.x, y, pos.z));
                Sington<Game.HouseManager.House>.Instance().MarkDirty(true);

                m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_GroundHeightSlider.value);
            }
        }

        private void OnAddRotateBtn(float fDelta)
        {
            float fNewAngle = m_RotateSlider.value + fDelta;
            // A step that would leave the slider range is ignored rather than clamped, so at the
            // maximum a +5 click does nothing.
            if (fNewAngle > m_RotateSlider.maxValue || fNewAngle < m_RotateSlider.minValue)
                return;

            DoAction<Obj3DRotateAction>(() =>
            {
                m_RotateSlider.value = fNewAngle;
            });
        }
        private void OnAddGroundHeightBtn(float fDelta)
        {
            // Height step, checked against the slider range the same way as OnAddRotateBtn.
            float fNewAngle = m_GroundHeightSlider.value + fDelta;
            if (fNewAngle > m_GroundHeightSlider.maxValue || fNewAngle < m_GroundHeightSlider.minValue)
                return;

            DoAction<Obj3DMoveAction>(() =>
            {
                m_GroundHeightSlider.value = fNewAngle;
            });
        }

        /// <summary>
        /// Wraps one control change in a single undo action. The slider change made by action fires
        /// the change handler, which updates the group while the action is open.
        /// </summary>
        private void DoAction<T>(Action action) where T : ActionBase, new()
        {
            BeginAction<T>();
            action.Invoke();
            EndAction();
        }
        private void BeginAction<T>() where T : ActionBase, new()
        {
            // The panel stops observing the group while an action is open, so notifications from
            // its own changes do not reach OnNotify; EndAction attaches it again.
            m_Current.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_3D).Begin<T>(m_Current);
        }
        private void EndAction()
        {
            // Closes the action with the main view's UpdateUndoRedo as callback, and the cast
            // throws unless the main view is an Edit3DView.
            ActionManager.Get(ActionType.AMT_3D).End(((Edit3DView)Sington<UIController>.Instance().StateMainView).UpdateUndoRedo);
            m_Current.AddObserver(this);
        }

        public void OnNotify(object sender, ObservedEvent e)
        {
            // Controls are refreshed with handlers detached, so the new values shown do not feed
            // back into the group. Only the exact notification types tested below are acted on.
            ClearListener();

            Type type = e.GetType();

            if (type == typeof(Obj3DRotated))
            {
                UpdateRotate();
            }
            else if (type == typeof(Obj3DMoved))
            {
                UpdateDistance();
            }
            else if (type == typeof(Obj3DUnselected))
            {
                // Closes this menu when the group is deselected.
                Sington<UIHelper>.Instance().ShowGroupContextMenu(false);
            }

            AddListener();
        }

    }
}
