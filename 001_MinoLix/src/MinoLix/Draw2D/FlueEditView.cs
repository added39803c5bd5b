/*
 * Side panel that edits the current flue's length, width and rotation through sliders, text inputs
 * and step buttons. InitData takes the flue from FlueOperation, loads the controls and subscribes
 * the panel; a FluePropertyChanged notice reloads all three controls. Each edit is wrapped in a
 * FluePropertyChangeAction on the 2D action manager. BeginAction unsubscribes and opens the
 * action, and the slider change handlers push values to the flue. EndAction closes the action with
 * Draw2DView's undo/redo refresh and subscribes again. Mouse presses over the panel are consumed;
 * Delete removes the flue and Escape hides the box.
 */
using MinoLix.Game;
using MinoLix.Actions;
using MinoLix.UIMgr;
using MinoLix.Tool;
using PritaDex.Utility;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Draw2D
{
 class FlueEditView : SidePanelViewPresenter, IObserver
    {
        [SerializeField]
        Slider    m_SliderLength;

        [SerializeField]
        Slider    m_SliderWidth;

        [SerializeField]
        Slider    m_SliderRotate;

        #region 空间尺寸项
        [SerializeField]
        GameObject m_LengthUpBtn;

        [SerializeField]
        GameObject m_LengthDnBtn;

        [SerializeField]
        GameObject m_WidthUpBtn;

        [SerializeField]
        GameObject m_WidthDnBtn;

        [SerializeField]
        GameObject m_RotateUpBtn;

        [SerializeField]
        GameObject m_RotateDnBtn;

        [SerializeField]
        GameObject m_txtLength;

        [SerializeField]
        GameObject m_txtWidth;

        [SerializeField]
        GameObject m_txtRotate;
        #endregion

        /// <summary>
        /// Set only by InitData and null until a flue is current. Most handlers use it without a
        /// null check, so InitData must have found a flue before the controls are used.
        /// </summary>
        Flue        m_Flue;

        protected override void PostInit()
        {
            base.PostInit();
            // Size steps are 0.01 in slider units and rotation steps are 1. Each click is its own
            // undo action.
            UIEventListener.Get(m_LengthUpBtn).onClick = (obj) => { OnAddLengthBtn(0.01f); };
            UIEventListener.Get(m_LengthDnBtn).onClick = (obj) => { OnAddLengthBtn(-0.01f); };

            UIEventListener.Get(m_WidthUpBtn).onClick  = (obj) => { OnAddWidthBtn(0.01f); }; 
            UIEventListener.Get(m_WidthDnBtn).onClick  = (obj) => { OnAddWidthBtn(-0.01f); };

            UIEventListener.Get(m_RotateUpBtn).onClick = (obj) => { OnAddRotateBtn(1f); };
            UIEventListener.Get(m_RotateDnBtn).onClick = (obj) => { OnAddRotateBtn(-1f); };

            // The action opens on press and closes on release. Every value a drag passes through
            // is applied by the change handlers in between, so the whole drag becomes one undo
            // step.
            UIEventListener.Get(m_SliderLength.gameObject).onDown = (obj) => { BeginAction<FluePropertyChangeAction>(); };
            UIEventListener.Get(m_SliderLength.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_SliderWidth.gameObject).onDown = (obj) => { BeginAction<FluePropertyChangeAction>(); };
            UIEventListener.Get(m_SliderWidth.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_SliderRotate.gameObject).onDown = (obj) => { BeginAction<FluePropertyChangeAction>(); };
            UIEventListener.Get(m_SliderRotate.gameObject).onUp = OnSliderButtonUp;
        }

        private void OnSliderButtonUp(GameObject obj)
        {
            EndAction();
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Unsubscribes so a hidden panel no longer reloads on flue changes.
            if (m_Flue != null)
                m_Flue.RemoveObserver(this);
        }

        public void InitData()
        {
            m_Flue = Sington<FlueOperation>.Instance().GetCurrentFlue();
            // With no current flue, the controls keep their old values and no subscription is
            // made.
            if (m_Flue != null)
            {
                InitWidth();
                InitLength();
                InitRotate();
                m_Flue.AddObserver(this);
            }
        }

        void InitLength()
        {
            // The handlers are detached while the slider and text are set from the flue. This
            // keeps a refresh from being treated as an edit and written back to the flue.
            ClearLengthListener();
            Vector2 vSize = m_Flue.GetSize();
            m_SliderLength.value = vSize.x;
            m_txtLength.GetComponent<EmInputField>().SetText(vSize.x);
            AddLengthListener();
        }

        void AddLengthListener() 
        {
            UIEventListener.AddInputOnEndEdit(m_txtLength, OnSetLengthText);
            UIEventListener.AddSliderOnValueChanged(m_SliderLength.gameObject, LengthValueCheck);
        }

        void ClearLengthListener() 
        {
            UIEventListener.AddInputOnEndEdit(m_txtLength, null);
            UIEventListener.AddSliderOnValueChanged(m_SliderLength.gameObject, null);
        }

        void LengthValueCheck(float fValue)
        {
            Vector2 vSize = m_Flue.GetSize();
            // Only x is replaced; the current y is kept.
            m_Flue.SetSize(new Vector2(fValue, vSize.y));
            m_txtLength.GetComponent<EmInputField>().SetText(fValue);
        }

        void OnSetLengthText(string strValue)
        {
            float fNewValue = 0f;
            // Typed text is compared with the slider range scaled by UNIT_RATIO. For example, with
            // a slider maximum of 3 and a ratio of 1000, anything above 3000 is refused.
            // Unparseable or out-of-range text is reset to the flue's current length.
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_SliderLength.maxValue * DefaultProperty.UNIT_RATIO || fNewValue < m_SliderLength.minValue * DefaultProperty.UNIT_RATIO)
            {
                float fOldValue = m_Flue.GetSize().x;
                m_txtLength.GetComponent<EmInputField>().SetText(fOldValue);
                return;
            }
            // The slider value is set inside the action, so its change handler writes the new size
            // to the flue while the action is open.
            DoAction<FluePropertyChangeAction>(() => {
                m_SliderLength.value = fNewValue / DefaultProperty.UNIT_RATIO;
            });
        }

        void OnAddLengthBtn(float fDelta)
        {
            DoAction<FluePropertyChangeAction>(()=> {
                // The Unity Slider clamps the value to its range, so a step past an end does not
                // change the flue.
                m_SliderLength.value += fDelta;
            });
        }

        void InitWidth()
        {
            ClearWidthListener();
            Vector2 vSize = m_Flue.GetSize();
            m_SliderWidth.value = vSize.y;
            m_txtWidth.GetComponent<EmInputField>().SetText(vSize.y);
            AddWidthListener();
        }

        void AddWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWidth, OnSetWidthText);
            UIEventListener.AddSliderOnValueChanged(m_SliderWidth.gameObject, WidthValueCheck);
        }

        void ClearWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWidth, null);
            UIEventListener.AddSliderOnValueChanged(m_SliderWidth.gameObject, null);
        }

        /// <summary>
        /// Same rule as length: the limits are scaled by UNIT_RATIO, and bad input restores the
        /// flue's width.
        /// </summary>
        void OnSetWidthText(string strValue)
        {
            float fNewValue = 0f;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_SliderWidth.maxValue * DefaultProperty.UNIT_RATIO || fNewValue < m_SliderWidth.minValue * DefaultProperty.UNIT_RATIO)
            {
                float fOldValue = m_Flue.GetSize().y;
                m_txtWidth.GetComponent<EmInputField>().SetText(fOldValue);
                return;
            }
            DoAction<FluePropertyChangeAction>(() => {
                m_SliderWidth.value = fNewValue / DefaultProperty.UNIT_RATIO;
            });
        }

        void WidthValueCheck(float fValue)
        {
            Vector2 vSize = m_Flue.GetSize();
            m_Flue.SetSize(new Vector2(vSize.x, fValue));
            m_txtWidth.GetComponent<EmInputField>().SetText(fValue);
        }

        void OnAddWidthBtn(float fDelta)
        {
            DoAction<FluePropertyChangeAction>(() => {
                m_SliderWidth.value += fDelta;
            });
        }

        void InitRotate()
        {
            ClearRotateListener();
            float ang = m_Flue.GetAngle();
            m_SliderRotate.value = ang;
            // Shown with no decimals when loaded. After an edit, RotateValueCheck writes the full
            // float text instead.
            m_txtRotate.GetComponent<InputField>().text = ang.ToString("f0");
            AddRotateListener();
        }

        void AddRotateListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtRotate, OnSetRotateText);
            UIEventListener.AddSliderOnValueChanged(m_SliderRotate.gameObject, RotateValueCheck);
        }

        void ClearRotateListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtRotate, null);
            UIEventListener.AddSliderOnValueChanged(m_SliderRotate.gameObject, null);
        }

        void RotateValueCheck(float fValue)
        {
            m_Flue.SetAngle(fValue);
            m_txtRotate.GetComponent<InputField>().text = fValue.ToString();
        }

        void OnSetRotateText(string strValue)
        {
            float fNewValue = 0f;
            // Rotation is checked against the slider range directly, with no unit ratio.
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_SliderRotate.maxValue || fNewValue < m_SliderRotate.minValue)
            {
                float fOldValue = m_Flue.GetAngle();
                m_txtRotate.GetComponent<InputField>().text = fOldValue.ToString();
                return;
            }
            DoAction<FluePropertyChangeAction>(() => {
                m_SliderRotate.value = fNewValue;
            });
        }

        void OnAddRotateBtn(float fDelta)
        {
            DoAction<FluePropertyChangeAction>(() => {
                m_SliderRotate.value += fDelta;
            });
        }

        /// <summary>
        /// The change runs between BeginAction and EndAction, so a button click or typed value
        /// counts as one undo step.
        /// </summary>
        void DoAction<T>(Action action) where T : ActionBase, new()
        {
            BeginAction<T>();
            action();
            EndAction();
        }

        void BeginAction<T>() where T : ActionBase, new()
        {
            // Unsubscribing first means a FluePropertyChanged raised by the edit does not re-run
            // the Init methods in the middle of the change.
            m_Flue.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_2D).Begin<T>(m_Flue);
        }

        void EndAction()
        {
            // The closing callback refreshes Draw2DView's undo/redo state. Re-subscribing
            // afterwards lets later outside changes update the panel again.
            ActionManager.Get(ActionType.AMT_2D).End(Sington<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
            m_Flue.AddObserver(this);
        }
        public void OnNotify(object sender, ObservedEvent e)
        {
            // Matches the exact event type, so other events are ignored.
            if (e.GetType() == typeof(FluePropertyChanged))
            {
                InitLength();
                InitWidth();
                InitRotate();
            }
        }
        public override bool OnLButtonDown(Vector3 pos)
        {
            // A press inside the panel returns true and is consumed; a press outside returns
            // false.
            if (ScreenPointTest(m_objTransform, pos))
                return true;
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
                return true;
            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
                return true;
            return false;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
                return true;
            return false;
        }

        /// <summary>
        /// Returns false in every case, including after Delete or Escape are handled.
        /// </summary>
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if (KeyCode.Delete == key)
            {
                OnDelete();
            }
            else if (KeyCode.Escape == key)
            {
                Sington<UIHelper>.Instance().ShowFlueEditBox(false);
            }
            return false;
        }
        void OnDelete()
        {
            // The model's hover and selection are cleared first, so none of them still refers to
            // the flue. The flue is then removed through FlueOperation and a delete action is
            // recorded for it.
            if (m_Flue != null)
            {
                m_Model.Cast<Draw2DModel>().ClearHover();
                m_Model.Cast<Draw2DModel>().ResetSelectedDragItem();
                m_Model.Cast<Draw2DModel>().SetHoverDragItem(null);
                Sington<FlueOperation>.Instance().DeleteFlue(m_Flue);
                FlueDeleteAction.DoAction(m_Flue);
            }
        }
    }
}
