/*
 * Deletes a set of objects reversibly while keeping their attachment links. OnInstantiate clears
 * the selection and fills three lists indexed alike: the object, its attach parent and its
 * children. Execute and Redo disconnect and delete each object; Undo reconnects and recovers it.
 * For drop-ceiling, ceiling-placed and furniture objects, Undo and Redo hide the object again and
 * log a message when the house's matching visibility flag is off.
 */
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.HUD;
using MinoLix.Tool;
using System.Collections.Generic;

namespace MinoLix.Actions
{
    public class Obj3DDeleteAction : ActionBase
    {
        protected List<Object3D> m_DeletedObjs = new List<Object3D>();
        protected List<Object3D> m_Attaches = new List<Object3D>();
        protected List<List<Object3D>> m_lstChildren = new List<List<Object3D>>();

        public override void OnInstantiate(object obj, params object[] args)
        {
            Sington<SelectionManager>.Instance().Clear();
            List<Object3D> objs = obj as List<Object3D>;
            // obj must be a non-null List<Object3D>. Null entries and WinDoorBase objects are
            // skipped, so they are never deleted.
            for (int i = 0; i < objs.Count; i++)
            {
                Object3D src = objs[i];
                if(src != null && !(src is WinDoorBase))
                {
                    Object3D parent = src.GetAttached();
                    // The parent may be null. It is still added, so the three lists stay
                    // index-aligned.
                    m_Attaches.Add(parent);
                    // Children gives a copy of the object's child list, so the restored
                    // children are those attached when the action was created.
                    m_lstChildren.Add(src.Children);
                    m_DeletedObjs.Add(src);
                }
            }
        }

        /// <summary>
        /// Detaches src from its parent and then its children, so the deleted object keeps no
        /// links.
        /// </summary>
        private void Disconnect(Object3D src)
        {
            src.TryAttach(null);
            src.DetachAll();
        }

        /// <summary>
        /// Reattaches src to its recorded parent, then reattaches each non-null recorded child to
        /// src.
        /// </summary>
        private void Reconnect(Object3D src, Object3D parent, List<Object3D> children)
        {
            src.TryAttach(parent);
            for(int i = 0; i < children.Count; i++)
            {
                if(children[i] != null)
                {
                    children[i].TryAttach(src);
                }
            }
        }

        /// <summary>
        /// Returns true when at least one object was deleted, and false when the input held only
        /// nulls or windows and doors.
        /// </summary>
        public override bool Execute()
        {
            int count = 0;
            Sington<SelectionManager>.Instance().Clear();
            for (int i = 0; i < m_DeletedObjs.Count; i++)
            {
                Object3D src = m_DeletedObjs[i];
                if(src != null)
                {
                    Disconnect(src);
                    src.DeleteMe();
                    count++;
                }
            }
            return count > 0;
        }

        public override void Undo()
        {
            for(int i = 0; i < m_DeletedObjs.Count; i++)
            {
                if(m_DeletedObjs[i] != null)
                {
                    // Links are restored before Recover, using the parent and children captured at
                    // creation.
                    Reconnect(m_DeletedObjs[i], m_Attaches[i], m_lstChildren[i]);
                    m_DeletedObjs[i].Recover();

                    // Place type is checked before the Furniture test, so furniture placed as
                    // DropCeiling or Ceiling follows those branches. Each branch acts only when
                    // the matching house flag is off: ShowMe(false) for the first two, and
                    // deactivating the root GameObject for furniture.
                    PlaceType type = m_DeletedObjs[i].GetSpawnInfo().GetPlaceType();
                    if (type == PlaceType.DropCeiling)
                    {
                        bool isShow = Sington<House>.Instance().IsShowDropCeiling;
                        if (!isShow)
                        {
                            m_DeletedObjs[i].ShowMe(isShow);
                            Sington<UIHelper>.Instance().LogMessage("吊顶已经撤销", MessageColor.Black);
                        }
                    }
                    else if (type == PlaceType.Ceiling)
                    {
                        bool isShow = Sington<House>.Instance().IsShowDecLight;
                        if (!isShow)
                        {
                            m_DeletedObjs[i].ShowMe(isShow);
                            Sington<UIHelper>.Instance().LogMessage("灯饰已经撤销", MessageColor.Black);
                        }
                    }
                    else if (m_DeletedObjs[i] is Furniture)
                    {
                        bool isShow = Sington<House>.Instance().IsShowFurniture;
                        if (!isShow)
                        {
                            m_DeletedObjs[i].GetRoot().SetActive(isShow);
                            Sington<UIHelper>.Instance().LogMessage("家具已经撤销", MessageColor.Black);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as Execute per object, followed by the same visibility and message checks as
        /// Undo.
        /// </summary>
        public override void Redo()
        {
            for(int i = 0; i < m_DeletedObjs.Count; i++)
            {
                if(m_DeletedObjs[i] != null)
                {
                    Disconnect(m_DeletedObjs[i]);
                    m_DeletedObjs[i].DeleteMe();

                    PlaceType type = m_DeletedObjs[i].GetSpawnInfo().GetPlaceType();
                    if (type == PlaceType.DropCeiling)
                    {
                        bool isShow = Sington<House>.Instance().IsShowDropCeiling;
                        if (!isShow)
                        {
                            m_DeletedObjs[i].ShowMe(isShow);
                            Sington<UIHelper>.Instance().LogMessage("吊顶已经恢复", MessageColor.Black);
                        }
                    }
                    else if (type == PlaceType.Ceiling)
                    {
                        bool isShow = Sington<House>.Instance().IsShowDecLight;
                        if (!isShow)
                        {
                            m_DeletedObjs[i].ShowMe(isShow);
                            Sington<UIHelper>.Instance().LogMessage("灯饰已经恢复", MessageColor.Black);
                        }
                    }
                    else if (m_DeletedObjs[i] is Furniture)
                    {
                        bool isShow = Sington<House>.Instance().IsShowFurniture;
                        if (!isShow)
                        {
                            m_DeletedObjs[i].GetRoot().SetActive(isShow);
                            Sington<UIHelper>.Instance().LogMessage("家具已经恢复", MessageColor.Black);
                        }
                    }
                }
            }
        }
    }
}
