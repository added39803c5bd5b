/*
 * Keeps undo and redo history, with one manager per ActionType. Begin builds an action and holds
 * it as the pending action. An End overload then either commits it or discards it: committing
 * clears the redo stack, calls OnEnd and pushes the action for undo. Undo and Redo move actions
 * between the two stacks and call the matching hook. Every public member locks the manager, so the
 * stacks and the pending slot change together. Callbacks run inside that lock, and their
 * exceptions are swallowed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Actions
{
    public class ActionManager
    {
        /// <summary>
        /// Get creates these lazily, one per enum value, and they are kept for the life of the
        /// program.
        /// </summary>
        private static Dictionary<ActionType, ActionManager> m_ActionManagers = new Dictionary<ActionType,ActionManager>();

        private Stack<ActionBase> m_UndoActions = new Stack<ActionBase>();
        private Stack<ActionBase> m_RedoActions = new Stack<ActionBase>();

        /// <summary>
        /// Every committed action in commit order, read only by DoTheFirstUndo. Undo, Redo and
        /// Clear leave it unchanged; only ClearUndoList and DoTheFirstUndo empty it.
        /// </summary>
        private List<ActionBase> m_lstUndoAtions = new List<ActionBase>();

        /// <summary>
        /// The action between Begin and End; null when none is open or when Begin failed.
        /// </summary>
        private ActionBase m_CurrentNotAdded = null;

        public static ActionManager Get(ActionType eType)
        {
            if (!m_ActionManagers.ContainsKey(eType))
            {
                m_ActionManagers[eType] = new ActionManager();
            }
            return m_ActionManagers[eType];
        }

        public ActionManager()
        {

        }

        //得到当前活动之中的动作.
        public T Get<T>()
            where T : ActionBase
        {
            lock (this)
            {
                return m_CurrentNotAdded as T;
            }
        }

        //请求一个活动,并实例化一个动作.
        public T Begin<T>(object obj, params object[] args)
            where T : ActionBase, new()
        {
            T action = default(T);

            try
            {
                action = new T();
                action.OnInstantiate(obj, args);
            }
            catch (Exception ex)
            {
                // If the constructor or OnInstantiate throws, the error is logged and the pending
                // slot becomes null, so the following End does nothing.
                action = default(T);
                Debug.LogError(ex.Message + " : " + ex.StackTrace);
            }

            lock (this)
            {
                // A second Begin before End replaces the pending action without calling its OnEnd
                // or OnDiscard.
                m_CurrentNotAdded = action;
            }

            return action;
        }

        //请求动作结束.
        public void End(bool bDiscard, Action callback = null)
        {
            lock (this)
            {
                if (m_CurrentNotAdded == null)
                    return;

                if (!bDiscard)
                {
                    // Committing a new action drops redo history. For example, after committing A,
                    // B and C and undoing C, committing D calls C's OnClear and removes it.
                    ClearActions(m_RedoActions);

                    try
                    {
                        m_CurrentNotAdded.OnEnd();
                    }
                    catch { }

                    m_UndoActions.Push(m_CurrentNotAdded);

                    m_lstUndoAtions.Add(m_CurrentNotAdded);
                }
                else
                {
                    try
                    {
                        m_CurrentNotAdded.OnDiscard();
                    }
                    catch { }
                }

                m_CurrentNotAdded = null;

                try
                {
                    // The callback runs only when an action was pending, and it still runs inside
                    // the lock.
                    if (callback != null)
                        callback();
                }
                catch { }
            }
        }


        public void End(Action callback = null)
        {
            lock (this)
            {
                if (m_CurrentNotAdded == null)
                    return;
                
                // Here the action's own Execute chooses between commit and discard. It runs before
                // OnEnd, so any end-state capture in OnEnd happens only for committed actions.
                if (m_CurrentNotAdded.Execute())
                {
                    ClearActions(m_RedoActions);

                    try
                    {
                        m_CurrentNotAdded.OnEnd();
                    }
                    catch { }

                    m_UndoActions.Push(m_CurrentNotAdded);

                    m_lstUndoAtions.Add(m_CurrentNotAdded);
                }
                else
                {
                    try
                    {
                        m_CurrentNotAdded.OnDiscard();
                    }
                    catch { }
                }

                m_CurrentNotAdded = null;

                try
                {
                    if (callback != null)
                        callback();
                }
                catch { }
            }
        }

        /// <summary>
        /// Same commit-or-discard rule as End(callback), but for an action passed in directly; the
        /// pending slot is neither read nor cleared.
        /// </summary>
        public void End(ActionBase action,Action callback)
        {
            lock (this)
            {
                if (action == null)
                    return;

                if (action.Execute())
                {
                    ClearActions(m_RedoActions);

                    try
                    {
                        action.OnEnd();
                    }
                    catch { }

                    m_UndoActions.Push(action);

                    m_lstUndoAtions.Add(action);
                }
                else
                {
                    try
                    {
                        action.OnDiscard();
                    }
                    catch { }
                }

                try
                {
                    if (callback != null)
                        callback();
                }
                catch { }

            }
        }

        //反做.
        public void Undo(Action callback = null)
        {
            lock (this)
            {
                try
                {
                    // Pop on an empty stack throws InvalidOperationException, which lands in the
                    // catch below, so undoing with nothing to undo only logs an error.
                    ActionBase action = m_UndoActions.Pop();
                    if (action != null)
                    {
                        // The action moves to the redo stack before its Undo runs, so it stays
                        // there even if Undo throws.
                        m_RedoActions.Push(action);
                        action.Undo();
                    }
                }
                catch (Exception ex)
                {
                   Debug.LogError(ex.Message + " : " + ex.StackTrace);
                }
                finally
                {
                    try
                    {
                        if (callback != null)
                            callback();
                    }
                    catch { }
                }
            }
        }

        //重做.
        public void Redo(Action callback = null)
        {
            lock (this)
            {
                try
                {
                    // Unlike Undo, an empty stack or a throwing Redo is swallowed without any log.
                    ActionBase action = m_RedoActions.Pop();
                    if (action != null)
                    {
                        m_UndoActions.Push(action);
                        action.Redo();
                    }
                }
                catch { }
                finally
                {
                    try
                    {
                        if (callback != null)
                            callback();
                    }
                    catch { }
                }
            }
        }

        public void DoTheFirstUndo(Action callback = null)
        {
            lock (this)
            {
                try
                {
                    if (m_lstUndoAtions.Count > 0)
                    {
                        // Only the earliest committed action is undone, then the whole list is
                        // emptied; the undo and redo stacks stay as they are.
                        m_lstUndoAtions[0].Undo();

                        m_lstUndoAtions.Clear();
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.Message + " : " + ex.StackTrace);
                }
                finally
                {
                    try
                    {
                        if (callback != null)
                            callback();
                    }
                    catch { }
                }
            }
        }

        public void ClearUndoList()
        {
            lock (this)
            {
                m_lstUndoAtions.Clear();
            }
        }

        //清空所有.
        public void Clear(Action callback = null)
        {
            // Both stacks are drained through ClearActions, so each stored action gets OnClear.
            // The pending action is dropped without OnDiscard.
            lock (this)
            {
                //文件变动项清空.
                m_CurrentNotAdded = null;

                //清空操作列表.
                ClearActions(m_UndoActions);
                ClearActions(m_RedoActions);

                //执行清空执行后的操作.
                if (callback != null)
                    callback();
            }
        }

        /// <summary>
        /// Pops until empty, so every stored action gets OnClear once, most recent first.
        /// </summary>
        private void ClearActions(Stack<ActionBase> actions)
        {
            while (actions.Count > 0)
            {
                ActionBase action = actions.Pop();
                if( null != action)
                {
                    action.OnClear();
                }
            }
        }

        //反做动作的数量
        public int UndoCount
        {
            // Reading this from inside an End, Undo or Redo callback works because the lock is
            // reentrant on the owning thread.
            get { lock (this) { return m_UndoActions.Count; } }
        }

        //重做动作的数量
        public int RedoCount
        {
            get { lock (this) { return m_RedoActions.Count; } }
        }
    }
}
