/*
 * Extends the window and door replace action. After a successful Execute, an Undo with old drag
 * info, or a Redo with new drag info, m_Instance is rebuilt from its drag info through
 * UpdateWithDragInfo.
 */
using MinoLix.Game.WinDoor;

namespace MinoLix.Actions
{
    public class Obj3DWinDoorReplaceAction2D : Obj3DWinDoorReplaceAction
    {
        public override void Undo()
        {
            base.Undo();

            if(m_OldDragInfo != null)
            {
                OnReplaceModel();
            }
        }

        public override bool Execute()
        {
            bool ret = base.Execute();

            if (ret)
            {
                OnReplaceModel();
            }

            return ret;
        }

        public override void Redo()
        {
            base.Redo();

            if (m_NewDragInfo != null)
            {
                OnReplaceModel();
            }
        }

        /// <summary>
        /// Uses m_Instance as the base call left it, so it is always called after the base method.
        /// </summary>
        void OnReplaceModel()
        {
            m_Instance.UpdateWithDragInfo();// 动手重建做media对象的update，其他不走Obj3dwindoorreplace的地方会重复create两次紧接着update来创建修改
        }
    }
}
