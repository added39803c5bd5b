/*
 * Groups and ungroups objects through action managers. Each method begins a pack or unpack action,
 * then ends it and passes the matching view's undo/redo update method as the callback. The first
 * pair uses the AMT_3D manager and the 3D editing view; the HSLight pair uses AMT_Light2D and
 * LightsEditView.
 */
using System.Collections.Generic;
using MinoLix.Edit3D;
using MinoLix.LightsEdit;
using MinoLix.Actions;
using MinoLix.UIMgr;

namespace MinoLix.Game.Main
{
    class GroupActionMgr : Sington<GroupActionMgr>
    {
        public bool Group(List<Object3D> objs)
        {
            var am = ActionManager.Get(ActionType.AMT_3D);
            var packAction = am.Begin<ObjGroupPackAction>(objs);
            // The current main view must be an Edit3DView, because the "as" cast is used directly.
            am.End((Sington<UIController>.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
            // Grouping counts as successful only if the pack action produced an instance.
            return packAction.Inst != null;
        }

        public void UnPack(ObjectGroup obj)
        {
            // A null group returns before any action is begun.
            if (obj == null)
            {
                return;
            }

            var am = ActionManager.Get(ActionType.AMT_3D);
            am.Begin<ObjGroupUnpackAction>(obj);
            am.End((Sington<UIController>.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
        }


        public void GroupHSLight(List<Object3D> objs)
        {
            var am = ActionManager.Get(ActionType.AMT_Light2D);
            am.Begin<ObjGroupPackAction>(objs);
            am.End(Sington<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
        }

        public void UnPackHSLight(ObjectGroup obj)
        {
            if (obj == null)
            {
                return;
            }

            var am = ActionManager.Get(ActionType.AMT_Light2D);
            am.Begin<ObjGroupUnpackAction>(obj);
            am.End(Sington<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
        }
    }
}
