using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using MinoLix.Game;

namespace MinoLix
{
    /// <summary>
    /// Base of every object of the house model (floors, walls, rooms, areas, placed objects): a
    /// name unique per type ("Type_N"), an owner in the model tree, observers told of changes,
    /// the deleted flag that delete/undo toggle, and the virtual serialize hooks (the material
    /// hooks are in LogicObject.Material.cs).
    /// </summary>
    public partial class LogicObject : IObserved, ICoroutineTool
    {
        /// <summary>
        /// Last name count handed out per type; a type not in the table starts at 0.
        /// </summary>
        static Dictionary<Type, int> s_dictInstanceCount = new Dictionary<Type, int>();

        protected string m_strName = string.Empty;
        protected LogicObject m_Owner;
        protected bool m_bDeleteMe = false;
        protected List<IObserver> m_lstObservers = new List<IObserver>();

        /// <summary>
        /// False while a drag runs: transform changes then send no moved/rotated/scaled events.
        /// </summary>
        public bool IsNotifyAction { get; set; }

        /// <summary>
        /// Selection flag that the 2D editors set and draw.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Gives the new object the next free name of its type, e.g. the first Flue is "Flue_0".
        /// </summary>
        public LogicObject()
        {
            IsNotifyAction = true;
            m_strName = NextName(GetType());
        }

        #region Name
        static string NextName(Type type)
        {
            int nCount = 0;
            lock (s_dictInstanceCount)
            {
                int nLast;
                if (s_dictInstanceCount.TryGetValue(type, out nLast))
                {
                    nCount = nLast + 1;
                }
                s_dictInstanceCount[type] = nCount;
            }
            return type.Name + "_" + nCount;
        }

        /// <summary>
        /// Sets the last count handed out for the type, so the next new object gets nCount + 1;
        /// -1 makes the next one 0.
        /// </summary>
        public static void UpdateInstanceCount(Type type, int nCount)
        {
            lock (s_dictInstanceCount)
            {
                s_dictInstanceCount[type] = nCount;
            }
        }

        /// <summary>
        /// Forgets every count, so each type starts at 0 again (a new house).
        /// </summary>
        public static void ClearInstanceCount()
        {
            lock (s_dictInstanceCount)
            {
                s_dictInstanceCount.Clear();
            }
        }

        /// <summary>
        /// The number after the last '_' of the name; -1 when the name carries none.
        /// </summary>
        public int GetCurrentNameCount()
        {
            if (string.IsNullOrEmpty(m_strName))
                return -1;
            int nIndex = m_strName.LastIndexOf('_');
            int nCount;
            if (nIndex < 0 || !int.TryParse(m_strName.Substring(nIndex + 1), out nCount))
                return -1;
            return nCount;
        }

        public string GetName()
        {
            return m_strName;
        }

        public virtual void SetName(string strName)
        {
            m_strName = strName;
        }
        #endregion

        #region Owner
        /// <summary>
        /// The object itself cast to T, or null when it is not a T (null gives null).
        /// </summary>
        public static T Cast<T>(LogicObject obj) where T : LogicObject
        {
            return obj as T;
        }

        /// <summary>
        /// The nearest owner up the chain that is a T: a wall's Floor, a furniture's Room. Null
        /// when no owner up the chain is a T.
        /// </summary>
        public T GetOwner<T>() where T : LogicObject
        {
            LogicObject owner = m_Owner;
            while (owner != null)
            {
                T result = owner as T;
                if (result != null)
                    return result;
                owner = owner.m_Owner;
            }
            return null;
        }

        public virtual void SetOwner(LogicObject owner)
        {
            m_Owner = owner;
        }
        #endregion

        #region Observers
        public void AddObserver(IObserver observer)
        {
            if (observer != null && !m_lstObservers.Contains(observer))
                m_lstObservers.Add(observer);
        }

        public void RemoveObserver(IObserver observer)
        {
            m_lstObservers.Remove(observer);
        }

        /// <summary>
        /// Tells every observer, on a copy of the list, so an observer may remove itself.
        /// </summary>
        public void Notify(ObservedEvent e)
        {
            foreach (IObserver observer in m_lstObservers.ToArray())
            {
                observer.OnNotify(this, e);
            }
        }
        #endregion

        #region Delete / recover
        public bool IsDeleted()
        {
            return m_bDeleteMe;
        }

        /// <summary>
        /// Marks the object deleted and tells the observers; Recover undoes it. Nothing is
        /// destroyed, so undo can bring the object back.
        /// </summary>
        public virtual void DeleteMe()
        {
            m_bDeleteMe = true;
            Notify(new ObjDeleteEvent());
        }

        public virtual void Recover()
        {
            m_bDeleteMe = false;
            Notify(new ObjRecoverEvent());
        }

        /// <summary>
        /// Frees what the object holds for good; the object is not used afterwards.
        /// </summary>
        public virtual void ForceDestroy()
        {
            m_bDeleteMe = true;
            m_lstObservers.Clear();
        }
        #endregion

        #region Serialize
        /// <summary>
        /// Reads the object from its node; false when the node is not valid for it.
        /// </summary>
        public virtual bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            return true;
        }

        public virtual void SerializeOut(XmlDocument doc, XmlNode parent)
        {
        }
        #endregion


        /// <summary>
        /// Runs the routine on the SystemManager, the host of the program's coroutines.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return SingtonWithComponent<SystemManager>.Instance().StartCoroutine(routine);
        }

        public override string ToString()
        {
            return m_strName;
        }
    }
}
