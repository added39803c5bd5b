/*
 * Runs a side panel that edits the height and Y-axis rotation of the selected ObjectGroup on the
 * current floor, using two linked height sliders, a rotation slider and two input fields. When
 * shown, it takes the selection, measures how far its highest child sits above the group's origin,
 * wires the value handlers, fills the controls and subscribes to the group as an observer. Control
 * edits move or rotate the group inside undoable actions from ActionManager. Changes made
 * elsewhere arrive through OnNotify, which refreshes the controls while their handlers are
 * detached.
 */
using System;
using System.Collections.Generic;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Actions;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.LightsEdit
{
    /// <inheritdoc />
    /// <summary>
    /// 灯线的高度面板
    /// </summary>
    internal class LightsHeightPanelView : SidePanelViewPresenter, IObserver
    {
        #region Field
        /// <summary>
        /// 灯线高度的滑条
        /// </summary>
        [SerializeField]
        private Slider m_LightsHeightSlider;
        /// <summary>
        /// 灯线旋转的滑动条
        /// </summary>
        [SerializeField]
        private Slider m_LightsRotSlider;
        /// <summary>
        /// 灯线高度的输入框
        /// </summary>
        [SerializeField]
        private InputField m_LightsHeightInputField;
        /// <summary>
        /// 灯线旋转的输入框
        /// </summary>
        [SerializeField]
        private InputField m_LightsRotInputField;
        /// <summary>
        /// 灯线显示的高度的滑动条
        /// </summary>
        [SerializeField]
        private Slider m_LightsHeightShowSlider;

        [SerializeField]
        private GameObject m_CloseBtn;

        /// <summary>
        /// 当前操作的对象
        /// </summary>
        private static ObjectGroup m_CurrentGroup;

        /// <summary>
        /// object组中的Y坐标的最大值
        /// </summary>
        private float m_MaxHeightDif;
        #endregion

        #region Function
        /// <summary>
        /// Pressing a height slider opens an Obj3DMoveAction and pressing the rotation slider opens
        /// an Obj3DRotateAction; releasing any of them closes the action, so a whole drag is
        /// recorded as one undo step.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_CloseBtn).onClick = ClickCloseBtn;
            UIEventListener.Get(m_LightsHeightSlider.gameObject).onDown = OnMoveDown;
            UIEventListener.Get(m_LightsHeightSlider.gameObject).onUp = OnMoveUp;
            UIEventListener.Get(m_LightsHeightShowSlider.gameObject).onDown = OnMoveDown;
            UIEventListener.Get(m_LightsHeightShowSlider.gameObject).onUp = OnMoveUp;
            UIEventListener.Get(m_LightsRotSlider.gameObject).onDown = OnRotMoveDown;
            UIEventListener.Get(m_LightsRotSlider.gameObject).onUp = OnMoveUp;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The field is static, so every instance of this panel shares it. If the selection is
            // not an ObjectGroup, no handlers are wired and the controls keep their old values.
            m_CurrentGroup = Sington<SelectionManager>.Instance().Selected0 as ObjectGroup;
            if (null == m_CurrentGroup)
            {
                Debug.LogError("m_Current == null");
                return;
            }
            
            // This must run before InitUI, because the displayed height adds this offset.
            m_MaxHeightDif = GetMaxYDiffGroup(m_CurrentGroup);
            AddListenerEvent();
            InitUI();
            m_CurrentGroup.AddObserver(this);
        }

        protected override void OnHide()
        {
            base.OnHide();
            ClearListenerEvent();
            if (m_CurrentGroup != null)
            {
                m_CurrentGroup.RemoveObserver(this);
            }
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitUI()
        {
            var current = Sington<House>.Instance().GetCurrentFloor();
            
            // Both height sliders cover 0 to the floor height, measured from the floor's start;
            // rotation covers 0 to 360 degrees.
            m_LightsHeightShowSlider.maxValue = current.GetHeight();
            m_LightsHeightSlider.maxValue = current.GetHeight();
            m_LightsRotSlider.maxValue = 360;

            m_LightsHeightShowSlider.minValue = 0;
            m_LightsHeightSlider.minValue = 0;
            m_LightsRotSlider.minValue = 0;
            // The shown height is the top of the highest child above the floor start. For example,
            // a group at y 3.5 on a floor starting at 3 with an offset of 0.2 shows 0.7.
            var height = m_CurrentGroup.GetPosition().y - current.GetStartHeight() + m_MaxHeightDif;
            m_LightsHeightShowSlider.value = height;
            m_LightsHeightSlider.value =  height; 
            var rotValue = m_CurrentGroup.GetAxisAngle();
            m_LightsRotSlider.value = rotValue;
            m_LightsHeightInputField.GetComponent<EmInputField>().SetText(height);
            m_LightsRotInputField.text = rotValue.ToString("f0");

        }

        /// <summary>
        /// 添加事件
        /// </summary>
        private void AddListenerEvent()
        {
            UIEventListener.AddSliderOnValueChanged(m_LightsHeightSlider.gameObject, OnLightsSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_LightsHeightShowSlider.gameObject, OnLightsSliderShowValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_LightsRotSlider.gameObject, OnLightsRotSliderValueChanged);
            UIEventListener.AddInputOnEndEdit(m_LightsHeightInputField.gameObject, OnLightsInputField);
            UIEventListener.AddInputOnEndEdit(m_LightsRotInputField.gameObject, OnlightsRotInputField);
        }

        /// <summary>
        /// 清空事件
        /// </summary>
        private void ClearListenerEvent()
        {
            // Passing null to the same Add methods detaches the handlers that AddListenerEvent
            // attached.
            UIEventListener.AddSliderOnValueChanged(m_LightsHeightSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_LightsHeightShowSlider.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_LightsHeightInputField.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_LightsRotSlider.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_LightsRotInputField.gameObject, null);
        }
        #region EventHandler

        private void OnLightsInputField(string value)
        {
            // The typed text is in slider units times UNIT_RATIO. Unparseable or out-of-range text
            // is discarded, and the field is rewritten from the current slider value.
            var newValueSuc = float.TryParse(value, out var fNewValue);
            if (!newValueSuc || fNewValue > m_LightsHeightSlider.maxValue * DefaultProperty.UNIT_RATIO || fNewValue < m_LightsHeightSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_LightsHeightInputField.GetComponent<EmInputField>().SetText(m_LightsHeightSlider.value);
                return;
            }
            // The new value is set inside a Begin/End pair, so a typed height becomes a single
            // undoable move. The slider's value handler, when it fires, applies the position.
            DoAction<Obj3DMoveAction>(() =>
            {
                m_LightsHeightSlider.value = fNewValue / DefaultProperty.UNIT_RATIO;
                m_LightsHeightShowSlider.value = m_LightsHeightSlider.value;
            });
        }
        
        private void OnlightsRotInputField(string value)
        {
            var newValueSuc = float.TryParse(value, out var fNewValue);

            // The rotation text is not scaled, so it must lie in 0 to 360 inclusive. A rejected
            // entry is restored without the "f0" rounding used elsewhere.
            if (!newValueSuc || fNewValue > m_LightsRotSlider.maxValue || fNewValue < m_LightsRotSlider.minValue)
            {
                m_LightsRotInputField.text = m_LightsRotSlider.value.ToString();
                return;
            }
            DoAction<Obj3DRotateAction>(() =>
            {
                m_LightsRotSlider.value = fNewValue;
            });
        }
       
        private void OnLightsSliderValueChanged(float fValue)
        {
            var current = Sington<House>.Instance().GetCurrentFloor(); 
            var tranlform = m_CurrentGroup.GetPosition();
            // This inverts the InitUI formula: y = value + floor start − offset. For example, 0.7
            // + 3 − 0.2 gives 3.5.
            tranlform.y = fValue + current.GetStartHeight();
            tranlform.y = tranlform.y - m_MaxHeightDif;
            m_CurrentGroup.SetPosition(tranlform);
            m_LightsHeightInputField.GetComponent<EmInputField>().SetText(fValue);
            // Each height slider writes into the other. The loop stops because a Unity Slider
            // ignores a set to the value it already holds.
            m_LightsHeightShowSlider.value = fValue;
        }

        private void OnLightsSliderShowValueChanged(float fValue)
        {
            var current = Sington<House>.Instance().GetCurrentFloor();
            var tranlform = m_CurrentGroup.GetPosition();
            // This uses the same conversion as OnLightsSliderValueChanged, with the roles of the
            // two sliders swapped.
            tranlform.y = fValue + current.GetStartHeight();
            tranlform.y = tranlform.y -m_MaxHeightDif;
            m_CurrentGroup.SetPosition(tranlform);
            m_LightsHeightInputField.GetComponent<EmInputField>().SetText(fValue);
            m_LightsHeightSlider.value = fValue;
        }
        
        private void OnLightsRotSliderValueChanged(float fValue)
        {
            if (m_CurrentGroup != null)
            {
                // Only the Y Euler angle is replaced; the group's existing X and Z angles are
                // kept.
                m_CurrentGroup.SetRotation(Quaternion.Euler(m_CurrentGroup.GetRotation().eulerAngles.x, fValue,
                    m_CurrentGroup.GetRotation().eulerAngles.z));
                m_LightsRotInputField.text = m_LightsRotSlider.value.ToString("f0");
            }
        }
        #endregion
        #region Other
        /// <summary>
        /// 获得一组物体点的Y轴的最大差值
        /// </summary>
        /// <param name="group">组</param>
        /// <returns>最大差值</returns>
        private float GetMaxYDiffGroup(ObjectGroup group)
        {
            // Starting at float.MinValue lets any child win the comparison. With no children, the
            // result stays near float.MinValue minus the group's y.
            Vector3 maxHeight = new Vector3(0,float.MinValue, 0);
            List<Object3D> list = group.Children;
            
            for (int i = 0; i < list.Count; i++)
            {
                var pos = list[i].GetTransform().position;
                if (pos.y > maxHeight.y)
                {
                    maxHeight = pos;
                }
            }
            
            // The offset is taken from m_CurrentGroup's position, not from the group argument. For
            // example, children at 3.2 and 3.7 with the group at 3.5 give 0.2.
            return maxHeight.y - m_CurrentGroup.GetPosition().y;
        }
        
        /// <summary>
        /// 关闭按钮的单击事件
        /// </summary>
        /// <param name="obj">点击的物体</param>
        private void ClickCloseBtn(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowLightsHeightPanelView(false);
        }
        
        /// <summary>
        /// 按下拖动
        /// </summary>
        /// <param name="light">灯光实体</param>
        private void OnMoveDown(object light)
        {
            // The object argument is ignored; the action always targets m_CurrentGroup.
            BeginAction<Obj3DMoveAction>();
        }
        
        /// <summary>
        /// 按下旋转
        /// </summary>
        /// <param name="light">灯光实体</param>
        private void OnRotMoveDown(object light)
        {
            BeginAction<Obj3DRotateAction>();
        }
        
        /// <summary>
        /// 放开按键
        /// </summary>
        /// <param name="light">灯光实体</param>
        private void OnMoveUp(object light)
        {
            EndAction();
        }
        #endregion
        #region Action
        private void UpdateRotate()
        {
            // Rotating can change which child is highest and how high it sits, so the offset is
            // recomputed here. The height controls are not refreshed in this step.
            m_LightsRotSlider.value = m_CurrentGroup.GetAxisAngle();
            m_LightsRotInputField.text = m_LightsRotSlider.value.ToString("f0");
            m_MaxHeightDif= GetMaxYDiffGroup(m_CurrentGroup);
        }

        private void UpdateHeight()
        {
            var current = Sington<House>.Instance().GetCurrentFloor();
            // This uses the same floor-relative formula as InitUI, so the sliders and text match
            // the group's new position.
            var height = m_CurrentGroup.GetPosition().y - current.GetStartHeight() + m_MaxHeightDif;
            m_LightsHeightInputField.GetComponent<EmInputField>().SetText(height);
            m_LightsHeightSlider.value = height;
            m_LightsHeightShowSlider.value = height;
        }

        /// <summary>
        /// Wraps a synchronous change in Begin/End so it is recorded as a single action of type T.
        /// </summary>
        private void DoAction<T>(Action action) where T : ActionBase, new()
        {
            BeginAction<T>();
            action();
            EndAction();
        }

        private void BeginAction<T>() where T : ActionBase, new()
        {
            // The panel unsubscribes while an action is open, so the group's notifications about
            // its own edit do not rewrite the controls mid-drag. Every BeginAction needs a
            // matching EndAction, or the panel stays unsubscribed.
            m_CurrentGroup.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_Light2D).Begin<T>(m_CurrentGroup);
        }
        private void EndAction()
        {
            // The main view must be a LightsEditView. Its UpdateRedoUndo is passed as the
            // completion callback, and the panel then subscribes to the group again.
            ActionManager.Get(ActionType.AMT_Light2D).End((Sington<UIController>.Instance().StateMainView as LightsEditView).UpdateRedoUndo);
            m_CurrentGroup.AddObserver(this);
        }
        #endregion

        /// <summary>
        /// 接收观察者事件通知
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件</param>
        public void OnNotify(object sender, ObservedEvent e)
        {
            // Handlers are detached while the controls are refreshed, so the refresh does not
            // write back to the group; they are reattached afterwards. The event type must match
            // exactly, so subclasses of these event types fall through. An unselect event only
            // hides the group context menu.
            ClearListenerEvent();
            var type = e.GetType();
            if (type == typeof(Obj3DRotated))
            {
                UpdateRotate();
            }
            else if (type == typeof(Obj3DMoved))
            {
                UpdateHeight();
            }
            else if (type == typeof(Obj3DUnselected))
            {
                Sington<UIHelper>.Instance().ShowGroupContextMenu(false);
            }
            AddListenerEvent();
        }
        #endregion
    }
}
