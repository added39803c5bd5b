using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game;
using MinoLix.Game.States;
using MinoLix.Actions;
using MinoLix.StatMgr;
using MinoLix.UIMgr;

namespace MinoLix.Edit3D
{
    /// <summary>
    /// The 3D preview of the drop-ceiling editor: switches between the roam, overlook and top-view
    /// previews, shows or hides furniture and decorative lights, and keeps the furniture edits
    /// made in the preview on the 3D undo list until the editor keeps (ActionClear) or drops
    /// (ActionRecover) them. The back button returns to the drop-ceiling editor.
    /// </summary>
    public class DropCeilingPreview3DView : ViewPresenter
    {
        [SerializeField]
        private GameObject m_UndoBtn = null;
        [SerializeField]
        private GameObject m_RecoverBtn = null;
        [SerializeField]
        private GameObject m_BackBtn = null;

        private Toggle m_ToggleShowFurnitures;
        private Toggle m_ToggleShowDecorativeLights;

        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_UndoBtn).onClick = OnClickUndo;
            UIEventListener.Get(m_RecoverBtn).onClick = OnClickRecover;
            UIEventListener.Get(m_BackBtn).onClick = OnClickBack;
        }

        protected override void OnShow()
        {
            base.OnShow();
            UpdateUndoRedo();
        }

        /// <summary>
        /// True while the preview holds furniture edits not yet kept or dropped.
        /// </summary>
        public bool IsOperate()
        {
            return ActionManager.Get(ActionType.AMT_3D).UndoCount > 0;
        }

        /// <summary>
        /// Keeps the preview's edits: the 3D undo and redo lists are emptied.
        /// </summary>
        public void ActionClear()
        {
            ActionManager.Get(ActionType.AMT_3D).Clear(UpdateUndoRedo);
        }

        /// <summary>
        /// Drops the preview's edits: every 3D action is undone, latest first, then the lists are
        /// emptied.
        /// </summary>
        public void ActionRecover()
        {
            ActionManager actionMgr = ActionManager.Get(ActionType.AMT_3D);
            while (actionMgr.UndoCount > 0)
            {
                actionMgr.Undo();
            }
            actionMgr.Clear(UpdateUndoRedo);
        }

        /// <summary>
        /// Undo and redo are usable only while the 3D lists hold actions.
        /// </summary>
        public void UpdateUndoRedo()
        {
            ActionManager actionMgr = ActionManager.Get(ActionType.AMT_3D);
            m_UndoBtn.GetComponent<Button>().interactable = actionMgr.UndoCount > 0;
            m_RecoverBtn.GetComponent<Button>().interactable = actionMgr.RedoCount > 0;
        }

        /// <summary>
        /// Deletes the furniture as an undoable 3D action.
        /// </summary>
        public void ObjDelete(Furniture obj)
        {
            ActionManager actionMgr = ActionManager.Get(ActionType.AMT_3D);
            actionMgr.Begin<Obj3DDeleteAction>(new List<Object3D> { obj });
            actionMgr.End(UpdateUndoRedo);
            Sington<Axis3D>.Instance().HideAxis();
        }

        public void SwitchToPerspective()
        {
            SwitchTo(typeof(DropCeilingPreviewRoamState));
        }

        public void SwitchToOverLook()
        {
            SwitchTo(typeof(DropCeilingPreviewOverLookState));
        }

        public void SwitchToTopView()
        {
            SwitchTo(typeof(DropCeilingPreviewTopViewState));
        }

        /// <summary>
        /// The show toggles of the alert panel: element 0 furniture, element 1 decorative lights.
        /// </summary>
        public void SetShow(Toggle[] tgl)
        {
            m_ToggleShowFurnitures = tgl[0];
            m_ToggleShowDecorativeLights = tgl[1];
        }

        /// <summary>
        /// Turns both show toggles back on and shows furniture and decorative lights again.
        /// </summary>
        public void ResetShowListing()
        {
            if (m_ToggleShowFurnitures != null)
            {
                m_ToggleShowFurnitures.isOn = true;
            }
            if (m_ToggleShowDecorativeLights != null)
            {
                m_ToggleShowDecorativeLights.isOn = true;
            }
            Edit3DView view = Sington<UIController>.Instance().GetView<Edit3DView>();
            view.ShowFurnitures(true);
            view.ShowDecorativeLighting(true);
        }

        public void OnClickShowFurnitures(GameObject obj)
        {
            Sington<UIController>.Instance().GetView<Edit3DView>().ShowFurnitures(m_ToggleShowFurnitures.isOn);
        }

        public void OnClickShowDecorativeLights(GameObject obj)
        {
            Sington<UIController>.Instance().GetView<Edit3DView>().ShowDecorativeLighting(m_ToggleShowDecorativeLights.isOn);
        }

        private void SwitchTo(System.Type stateType)
        {
            if (Sington<StateMgr>.Instance().GetCurState().GetType() != stateType)
            {
                Sington<StateMgr>.Instance().GotoStateAsync(stateType);
            }
        }

        private void OnClickUndo(GameObject obj)
        {
            if (m_UndoBtn.GetComponent<Button>().interactable)
            {
                ActionManager.Get(ActionType.AMT_3D).Undo(UpdateUndoRedo);
            }
        }

        private void OnClickRecover(GameObject obj)
        {
            if (m_RecoverBtn.GetComponent<Button>().interactable)
            {
                ActionManager.Get(ActionType.AMT_3D).Redo(UpdateUndoRedo);
            }
        }

        private void OnClickBack(GameObject obj)
        {
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(DropCeilingEditState));
        }
    }
}
