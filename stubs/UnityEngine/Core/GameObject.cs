// Stand-in for the Unity engine: UnityEngine.GameObject (components, activity, tags, layers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An object of the scene: a Transform plus components.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_lstComponents = new List<Component>();
        internal Transform m_transform;
        internal bool m_bActiveSelf = true;
        /// <summary>Stands for scene or prefab data that is not written: see Engine.Placeholder.</summary>
        internal bool m_bPlaceholder;
        /// <summary>The scene-data key of a placeholder ("Script.field", "Resources/path", a parent's key + "/" + name); null for none.</summary>
        internal string m_strSceneKey;
        /// <summary>False for prefab assets (Resources.Load), which are not in the scene and get no lifecycle.</summary>
        internal bool m_bInScene = true;
        private string m_strTag = "Untagged";
        private int m_nLayer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, true) { }

        public GameObject(string name, params Type[] components) : this(name, false, true)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool bPlaceholder, bool bInScene)
        {
            this.name = name;
            m_bPlaceholder = bPlaceholder;
            m_bInScene = bInScene;
            // Placeholders stand for prefab/scene data, which in UI prefabs carry RectTransforms.
            Transform t = bPlaceholder ? new RectTransform() : new Transform();
            t.m_gameObject = this;
            m_transform = t;
            m_lstComponents.Add(t);
            if (bInScene) Engine.RegisterObject(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_transform; } }
        public bool activeSelf { get { return m_bActiveSelf; } }

        /// <summary>True when this object and all its parents are active.</summary>
        public bool activeInHierarchy
        {
            get
            {
                if (!m_bActiveSelf) return false;
                Transform p = m_transform.m_parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public string tag { get { return m_strTag; } set { m_strTag = value; } }

        /// <summary>Layer 0..31.</summary>
        public int layer
        {
            get { return m_nLayer; }
            set
            {
                if (value < 0 || value > 31)
                {
                    Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                    return;
                }
                m_nLayer = value;
            }
        }

        public bool CompareTag(string tag) { return m_strTag == tag; }

        /// <summary>Activates or deactivates the object; components get Awake/OnEnable or OnDisable.</summary>
        public void SetActive(bool value)
        {
            if (m_bActiveSelf == value) return;
            m_bActiveSelf = value;
            Engine.SyncHierarchy(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Adds a component (and those it requires); on a live object Awake and OnEnable run at once.</summary>
        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType, true);
        }

        /// <summary>First component assignable to type; on a placeholder a missing concrete one is added.</summary>
        public Component GetComponent(Type type)
        {
            Component c = FindComponent(type);
            if (c == null && m_bPlaceholder) c = Engine.CreateForPlaceholder(this, type);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_lstComponents)
            {
                if (c != null && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            }
            return null;
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_lstComponents)
            {
                if (!c.m_bDestroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in m_lstComponents)
            {
                if (!c.m_bDestroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_lstComponents)
            {
                if (!c.m_bDestroyed && c is T) results.Add((T)(object)c);
            }
        }

        /// <summary>First component of type in this object or its children (depth first).</summary>
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component c = FindInChildren(this, type, includeInactive);
            if (c == null && m_bPlaceholder) c = Engine.CreateForPlaceholder(this, type);
            return c;
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        private static Component FindInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return null;
            Component c = go.FindComponent(type);
            if (c != null) return c;
            foreach (Transform child in go.m_transform.m_lstChildren)
            {
                c = FindInChildren(child.gameObject, type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(this, typeof(T), includeInactive, list);
            Engine.CreateControlsForPlaceholder(this, typeof(T), list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(this, typeof(T), includeInactive, results);
            Engine.CreateControlsForPlaceholder(this, typeof(T), results);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(this, type, includeInactive, list);
            Engine.CreateControlsForPlaceholder(this, type, list);
            return list.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

        private static void CollectInChildren<T>(GameObject go, Type type, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_lstComponents)
            {
                if (!c.m_bDestroyed && type.IsInstanceOfType(c)) list.Add((T)(object)c);
            }
            foreach (Transform child in go.m_transform.m_lstChildren.ToArray())
            {
                CollectInChildren(child.gameObject, type, includeInactive, list);
            }
        }

        /// <summary>First component of type in this object or its parents. On a placeholder that finds no engine component
        /// (a Canvas), the outermost placeholder of its chain of parents (the prefab's root) gets a new one, as GetComponent
        /// does there; a script is only looked for, since the code asks whether an object belongs to one (ThreeDState.cs:815).</summary>
        public Component GetComponentInParent(Type type)
        {
            GameObject objRoot = null;
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                Component c = t.gameObject.FindComponent(type);
                if (c != null) return c;
            }
            for (Transform t = m_transform; t != null && t.gameObject.m_bPlaceholder && type.Assembly == typeof(Object).Assembly; t = t.m_parent)
            {
                objRoot = t.gameObject;
            }
            return objRoot == null ? null : Engine.CreateForPlaceholder(objRoot, type);
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        /// <summary>Calls methodName on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Engine.SendMessage(this, methodName, value, options, false);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        /// <summary>The active scene object with this name or hierarchy path ("A/B/C"); null when none.</summary>
        public static GameObject Find(string name) { return Engine.FindInScene(name); }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.activeInHierarchy && go.m_strTag == tag) list.Add(go);
            }
            return list.ToArray();
        }

        /// <summary>A new object with the primitive's mesh, renderer and collider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            MeshFilter mf = go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            mf.sharedMesh = Mesh.CreatePrimitive(type);
            if (type == PrimitiveType.Cube)
            {
                go.AddComponent<BoxCollider>();
            }
            else
            {
                MeshCollider mc = go.AddComponent<MeshCollider>();
                mc.sharedMesh = mf.sharedMesh;
            }
            return go;
        }
    }

    public enum PrimitiveType
    {
        Sphere = 0,
        Capsule = 1,
        Cylinder = 2,
        Cube = 3,
        Plane = 4,
        Quad = 5
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
