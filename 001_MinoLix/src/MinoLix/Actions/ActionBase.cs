/*
 * Base for undoable actions. Each hook is an empty virtual that subclasses override, and
 * ActionManager calls them over an action's life.
 */
using UnityEngine;

namespace MinoLix.Actions
{
    //所有动作的基类.
    public class ActionBase
    {

        //动作构造.
        public ActionBase()
        { }

        //动作实例化．
        public virtual void OnInstantiate(object obj, params object[] args)
        { }

        //动作结束.
        public virtual void OnEnd()
        {}

        //动作废弃.
        public virtual void OnDiscard()
        { }

        //反做动作.
        public virtual void Undo()
        { }

        //重做动作.
        public virtual void Redo()
        { }

        //动作重载
        public virtual bool Execute()
        {
            // Returning true by default means ActionManager.End commits any subclass that does not
            // override this.
            return true;
        }

        //动作清理
        public virtual void OnClear()
        {
            
        }
    }
}
