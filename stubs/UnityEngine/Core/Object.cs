// Stand-in for the Unity engine: UnityEngine.Object (base of every engine object; "== null"
// after Destroy, Destroy at the end of the frame, Instantiate).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Base class of every object the engine manages.</summary>
    public class Object
    {
        private static int s_nNextId;
        private int m_nInstanceId;
        private string m_strName = "";
        internal bool m_bDestroyed;

        public Object()
        {
            m_nInstanceId = Interlocked.Increment(ref s_nNextId);
        }

        /// <summary>Name of the object (for a component: of its GameObject).</summary>
        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        public HideFlags hideFlags { get; set; }

        internal virtual string GetName() { return m_strName; }
        internal virtual void SetName(string value) { m_strName = value; }

        public int GetInstanceID() { return m_nInstanceId; }

        public override int GetHashCode() { return m_nInstanceId; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, o);
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        private static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = ReferenceEquals(lhs, null) || lhs.m_bDestroyed;
            bool rhsNull = ReferenceEquals(rhs, null) || rhs.m_bDestroyed;
            if (lhsNull && rhsNull) return true;
            if (lhsNull || rhsNull) return false;
            return ReferenceEquals(lhs, rhs);
        }

        /// <summary>True for a live object; false for null or a destroyed one.</summary>
        public static implicit operator bool(Object exists) { return !CompareBaseObjects(exists, null); }
        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }

        /// <summary>Destroys obj at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            Engine.QueueDestroy(obj);
        }

        /// <summary>Destroys obj at once.</summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj == null) return;
            // This stub passes obj on without reading allowDestroyingAssets. Unity refuses to
            // destroy an asset and logs an error unless that flag is true.
            Engine.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        /// <summary>A copy of original: for a GameObject or component, its whole hierarchy with components' fields.</summary>
        public static Object Instantiate(Object original)
        {
            return Engine.Clone(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Engine.Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, null, false, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Engine.Clone(original, parent, true, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        /// <summary>Every live, active object of type in the scene.</summary>
        public static Object[] FindObjectsOfType(Type type) { return Engine.FindObjectsOfType(type).ToArray(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<Object> found = Engine.FindObjectsOfType(typeof(T));
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++) result[i] = (T)found[i];
            return result;
        }

        /// <summary>A shallow copy with a fresh identity, for assets (materials, meshes…).</summary>
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_nInstanceId = Interlocked.Increment(ref s_nNextId);
            copy.m_bDestroyed = false;
            return copy;
        }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
