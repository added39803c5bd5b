/*
 * Edits the current pillar's height, width and length through paired sliders, text fields and step
 * buttons. InitData fetches the pillar from PillarOperation, fills each control and subscribes to
 * the pillar, and OnNotify refreshes all three controls when a PillarPropertyChanged event
 * arrives. Each edit is wrapped in a PillarPropertyChangeAction: a slider drag opens the action on
 * press and closes it on release, while typed text and step buttons open and close it around a
 * single slider assignment. The slider's value-changed handler is what writes into the pillar, so
 * text and buttons reach the pillar through the slider. While an action is open the panel stops
 * observing the pillar, so its own edits don't trigger a refresh mid-change.
 */
using UnityEngine;
using MinoLix.UIMgr;
using UnityEngine.UI;
using MinoLix.Game;
using MinoLix.Actions;
using MinoLix.Tool;
using System;
using HouseManager = MinoLix.Game.HouseManager;

namespace MinoLix.Draw2D
{
    /// <summary>
    /// Observes the pillar through IObserver, and answers mouse input and the Delete and Escape
    /// keys while the panel is shown.
    /// </summary>
    class PillarEditView : SidePanelViewPresenter, IObserver
    {
        /// <summary>
        /// Sliders hold values in scene units, while the text fields show those values multiplied
        /// by DefaultProperty.UNIT_RATIO.
        /// </summary>
        [SerializeField] private Slider m_SliderHeight;
        [SerializeField] private Slider m_SliderWidth;
        [SerializeField] private Slider m_SliderLength;
        [SerializeField] private GameObject m_HeightUpBtn;
        [SerializeField] private GameObject m_HeightDnBtn;
        [SerializeField] private GameObject m_LengthUpBtn;
        [SerializeField] private GameObject m_LengthDnBtn;
        [SerializeField] private GameObject m_WidthUpBtn;
        [SerializeField] private GameObject m_WidthDnBtn;
        [SerializeField] private GameObject m_txtHeight;
        [SerializeField] private GameObject m_txtWidth;
        [SerializeField] private GameObject m_txtLength;

        /// <summary>
        /// Pillar being edited, set by InitData; it must be set before any control event or key
        /// handler runs.
        /// </summary>
        private Pillar m_Pillar = null;

        protected override void PostInit()
        {
            base.PostInit();
            // Each step button moves its dimension by 0.01 scene units, which shows up as 0.01
            // times UNIT_RATIO in the text field.
            UIEventListener.Get(m_HeightUpBtn).onClick = delegate
             {
                 OnAddHeightBtn(0.01f);
             };
            UIEventListener.Get(m_HeightDnBtn).onClick = delegate
            {
                OnAddHeightBtn(-0.01f);
            };
            UIEventListener.Get(m_WidthUpBtn).onClick = delegate
            {
                OnAddWidthBtn(0.01f);
            };
            UIEventListener.Get(m_WidthDnBtn).onClick = delegate
            {
                OnAddWidthBtn(-0.01f);
            };
            UIEventListener.Get(m_LengthUpBtn).onClick = delegate
            {
                OnAddLengthBtn(0.01f);
            };
            UIEventListener.Get(m_LengthDnBtn).onClick = delegate
            {
                OnAddLengthBtn(-0.01f);
            };

            // Pressing a slider opens one action and releasing it closes that action, so every
            // value change during the drag becomes a single undo step.
            UIEventListener.Get(m_SliderLength.gameObject).onDown = delegate (GameObject obj)
            {
                this.BeginAction<PillarPropertyChangeAction>();
            };
            UIEventListener.Get(m_SliderLength.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_SliderHeight.gameObject).onDown = delegate (GameObject obj)
            {
                this.BeginAction<PillarPropertyChangeAction>();
            };
            UIEventListener.Get(m_SliderHeight.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_SliderWidth.gameObject).onDown = delegate (GameObject obj)
            {
                this.BeginAction<PillarPropertyChangeAction>();
            };
            UIEventListener.Get(m_SliderWidth.gameObject).onUp = OnSliderButtonUp;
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
            // Unsubscribing here keeps a hidden panel from being refreshed by later pillar
            // changes.
            if (m_Pillar != null)
            {
                m_Pillar.RemoveObserver(this);
            }
        }

        public void InitData()
        {
            m_Pillar = Sington<PillarOperation>.Instance().GetCurrentPillar();
            if (m_Pillar != null)
            {
                // Each Init method detaches the listeners before assigning the slider and text, so
                // that filling the controls does not fire the value-changed handler and write back
                // into the pillar.
                InitLength();
                InitWidth();
                InitHeight();
                m_Pillar.AddObserver(this);
            }
        }

        private void InitHeight()
        {
            ClearHeightListener();
            var floor = m_Pillar.GetOwner<HouseManager.Floor>();
            // The pillar height is clamped to the floor's height, which matches the slider range
            // set just below.
            float height = Mathf.Clamp(m_Pillar.GetHeight(), 0f, floor.GetHeight());
            // With a floor owner, the slider range becomes 0 up to that floor's height.
            if (floor != null)
            {
                float maxHeight = floor.GetHeight();
                m_SliderHeight.maxValue = maxHeight;
                m_SliderHeight.minValue = 0f;
            }
            m_SliderHeight.value = height;
            m_txtHeight.GetComponent<EmInputField>().SetText(height);
            AddHeightListener();
        }

        private void AddHeightListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtHeight, OnSetHeightText);
            UIEventListener.AddSliderOnValueChanged(m_SliderHeight.gameObject, HeightValueCheck);
        }
        private void ClearHeightListener()
        {
            // Called with null handlers before the controls are filled in code; AddHeightListener
            // restores the handlers afterward.
            UIEventListener.AddInputOnEndEdit(m_txtHeight, null);
            UIEventListener.AddSliderOnValueChanged(m_SliderHeight.gameObject, null);
        }

        private void OnAddHeightBtn(float fDelta)
        {
            // Current height in scene units is body size Y times scale Y plus the other Y size.
            // For example, body 1.0, scale 2 and other 0.5 with a +0.01 step give 2.51, which is
            // converted to display units and checked like typed text.
            float scaleY = m_Pillar.GetScale().y;
            string strHeight = ((m_Pillar.GetBodySizeY() * scaleY + m_Pillar.GetOtherSizeY() + fDelta) * DefaultProperty.UNIT_RATIO).ToString();
            OnSetHeightText(strHeight);
        }

        private void OnSetHeightText(string strValue)
        {
            // Floor height plus 0.0001 is the upper bound, compared in display units, so a value
            // equal to the floor height is not rejected by float rounding.
            float topLimitY = m_Pillar.GetOwner<HouseManager.Floor>().GetHeight() + 0.0001f;
            float fNewValue = 0;
            // Unparseable or out-of-range text restores the field to the slider's current value
            // and leaves the pillar unchanged.
            if (!float.TryParse(strValue, out fNewValue) ||
                fNewValue > topLimitY * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_SliderHeight.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_txtHeight.GetComponent<EmInputField>().SetText(m_SliderHeight.value);
                return;
            }

            // Assigning the slider fires HeightValueCheck, which updates the pillar, and doing it
            // inside DoAction records the change as one undoable action.
            DoAction<PillarPropertyChangeAction>(delegate
            {
                m_SliderHeight.value = fNewValue / DefaultProperty.UNIT_RATIO;
            });
        }

        private void HeightValueCheck(float fValue)
        {
            // The slider value arrives in scene units and is written to both the pillar and the
            // text field.
            m_Pillar.SetHeight(fValue);
            m_txtHeight.GetComponent<EmInputField>().SetText(fValue);
        }

        private void InitWidth()
        {
            ClearWidthListener();
            float width = m_Pillar.GetWidth();
            m_SliderWidth.value = width;
            m_txtWidth.GetComponent<EmInputField>().SetText(width);
            AddWidthListener();
        }
        private void AddWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWidth, OnSetWidthText);
            UIEventListener.AddSliderOnValueChanged(m_SliderWidth.gameObject, WidthValueCheck);
        }

        private void ClearWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWidth, null);
            UIEventListener.AddSliderOnValueChanged(m_SliderWidth.gameObject, null);
        }

        private void OnAddWidthBtn(float fDelta)
        {
            float scaleX = m_Pillar.GetScale().x;
            // Current width is the spawn size X times scale X, plus the step, converted to display
            // units.
            string strWidth = ((m_Pillar.GetSpawnInfo().GetSize().x * scaleX + fDelta) * DefaultProperty.UNIT_RATIO).ToString();
            OnSetWidthText(strWidth);
        }

        private void WidthValueCheck(float fValue)
        {
            m_Pillar.SetWidth(fValue);
            m_txtWidth.GetComponent<EmInputField>().SetText(fValue);
        }

        private void OnSetWidthText(string strValue)
        {
            float fNewValue = 0;
            // Width accepts values up to 0.001 display units beyond either slider bound. With a
            // slider maximum M, text of M times UNIT_RATIO plus 0.0005 passes, while plus 0.002 is
            // rejected and the field is reset.
            if (!float.TryParse(strValue, out fNewValue) ||
                fNewValue - m_SliderWidth.maxValue * DefaultProperty.UNIT_RATIO > 0.001f ||
                m_SliderWidth.minValue * DefaultProperty.UNIT_RATIO - fNewValue > 0.001f)
            {
                m_txtWidth.GetComponent<EmInputField>().SetText(m_SliderWidth.value);
                return;
            }

            DoAction<PillarPropertyChangeAction>(delegate
            {
                m_SliderWidth.value = fNewValue / DefaultProperty.UNIT_RATIO;
            });
        }
        private void InitLength()
        {
            ClearLengthListener();
            float length = m_Pillar.GetLength();
            m_SliderLength.value = length;
            m_txtLength.GetComponent<EmInputField>().SetText(length);
            AddLengthListener();
        }
        private void AddLengthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtLength, OnSetLengthText);
            UIEventListener.AddSliderOnValueChanged(m_SliderLength.gameObject, LengthValueCheck);
        }
        private void ClearLengthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtLength, null);
            UIEventListener.AddSliderOnValueChanged(m_SliderLength.gameObject, null);
        }
        private void OnAddLengthBtn(float fDelta)
        {
            float scaleZ = m_Pillar.GetScale().z;
            // Current length is the spawn size Z times scale Z, plus the step, converted to
            // display units.
            string strLength = ((m_Pillar.GetSpawnInfo().GetSize().z * scaleZ + fDelta) * DefaultProperty.UNIT_RATIO).ToString();
            OnSetLengthText(strLength);
        }

        private void OnSetLengthText(string strValue)
        {
            float fNewValue = 0;
            // Length uses the same 0.001 display-unit tolerance at both slider bounds as width.
            if (!float.TryParse(strValue, out fNewValue) ||
                fNewValue - m_SliderLength.maxValue * DefaultProperty.UNIT_RATIO > 0.001f ||
                m_SliderLength.minValue * DefaultProperty.UNIT_RATIO - fNewValue > 0.001f)
            {
                m_txtLength.GetComponent<EmInputField>().SetText(m_SliderLength.value);
                return;
            }
            DoAction<PillarPropertyChangeAction>(delegate
            {
                m_SliderLength.value = fNewValue / DefaultProperty.UNIT_RATIO;
            });
        }

        private void LengthValueCheck(float fValue)
        {
            m_Pillar.SetLength(fValue);
            m_txtLength.GetComponent<EmInputField>().SetText(fValue);
        }

        /// <summary>
        /// Runs the given change between BeginAction and EndAction, so a single text or button edit
        /// forms one complete action.
        /// </summary>
        private void DoAction<T>(Action action) where T : ActionBase, new()
        {
            this.BeginAction<T>();
            action.Invoke();
            EndAction();
        }

        private void BeginAction<T>() where T : ActionBase, new()
        {
            // The observer is removed before the action begins, so notifications caused by this
            // panel's own edit do not re-run the Init methods while the action is open.
            m_Pillar.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_2D).Begin<T>(m_Pillar);
        }

        private void EndAction()
        {
            // UpdateUndoRedo on the Draw2DView is passed to End so the undo and redo state is
            // refreshed once the action closes; observing resumes only afterward.
            ActionManager.Get(ActionType.AMT_2D).End(Sington<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
            m_Pillar.AddObserver(this);
        }

        public void OnNotify(object sender, ObservedEvent e)
        {
            // The comparison is on the exact event type, so only PillarPropertyChanged itself
            // re-reads the three dimensions.
            if (e.GetType() == typeof(PillarPropertyChanged))
            {
                InitLength();
                InitWidth();
                InitHeight();
            }
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            // Returns true only when the screen point lies over this panel's transform, and false
            // otherwise.
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // Delete removes the current pillar and Escape hides the pillar edit box; every key
            // returns false.
            if (KeyCode.Delete == key)
            {
                OnDelete();
            }
            else if (KeyCode.Escape == key)
            {
                Sington<UIHelper>.Instance().ShowPillarEditBox(false);
            }
            return false;
        }

        private void OnDelete()
        {
            if (m_Pillar != null)
            {
                // Hover and the selected drag item are reset in the 2D model before the pillar is
                // deleted and the deletion is recorded through PillarDeleteAction.
                m_Model.Cast<Draw2DModel>().ClearHover();
                m_Model.Cast<Draw2DModel>().ResetSelectedDragItem();
                Sington<PillarOperation>.Instance().DeletePillar(m_Pillar);
                PillarDeleteAction.DoAction(m_Pillar);
            }
        }
    }
}
