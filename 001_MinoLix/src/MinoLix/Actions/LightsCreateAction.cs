/*
 * Light creation as an undoable step. Undo clears the light selection before the base removes the
 * instance, and Redo adds the recovered light back to the top view's light list.
 */
using MinoLix.Game;
using MinoLix.LightsEdit;
using MinoLix.UIMgr;

namespace MinoLix.Actions
{
    class LightsCreateAction : Obj3DCreateAction
    {
        public override void Undo()
        {
            Sington<LightsEditOperation>.Instance().SelectLight(null);
            base.Undo();
        }

        public override void Redo()
        {
            base.Redo();
            Sington<UIController>.Instance().GetView<LightsEditTopView>().AddLightToList(m_Instance as EmLight);
        }
    }
}
