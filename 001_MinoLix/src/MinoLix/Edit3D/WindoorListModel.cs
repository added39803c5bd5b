/*
 * Holds the Object3D currently selected in a window and door list UI as a plain read and write
 * property.
 */
using MinoLix.Game;
using MinoLix.UIMgr;
namespace MinoLix.Edit3D
{
    internal class WindoorListModel : UIModel
    {
        private Object3D m_Obj3D;

        public Object3D SelectObj
        {
            get
            {
                return m_Obj3D;
            }
            set
            {
                m_Obj3D = value;
            }
        }
    }
}
