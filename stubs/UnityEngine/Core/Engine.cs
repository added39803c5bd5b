// Stand-in for the Unity engine: the engine's inner workings — scene registry, component
// lifecycle dispatch (Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy by reflection,
// as Unity does), coroutines, Destroy queue, cloning and placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The engine's state and frame loop, driven by UnityEngine.StandIn.Player.</summary>
    internal static class Engine
    {
        internal enum WaitKind
        {
            Frame,
            Seconds,
            EndOfFrame,
            Coroutine,
            Async
        }

        private const BindingFlags kInstanceAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly List<GameObject> s_lstObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_lstBehaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_lstCoroutines = new List<Coroutine>();
        private static readonly List<Object> s_lstDestroy = new List<Object>();
        private static readonly Dictionary<string, MethodInfo> s_dicMethods = new Dictionary<string, MethodInfo>();

        internal static void RegisterObject(GameObject go)
        {
            s_lstObjects.Add(go);
        }

        internal static List<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in s_lstObjects)
            {
                if (!go.m_bDestroyed) list.Add(go);
            }
            return list;
        }

        /// <summary>True when the object is in the scene and active in the hierarchy.</summary>
        private static bool IsLive(GameObject go)
        {
            return go != null && !go.m_bDestroyed && go.m_bInScene && go.activeInHierarchy;
        }

        // ---------------------------------------------------------------- messages

        /// <summary>The instance method name with nParams parameters of type or its bases (any access), or null.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int nParams)
        {
            string key = type.AssemblyQualifiedName + ":" + name + ":" + nParams;
            lock (s_dicMethods)
            {
                MethodInfo cached;
                if (s_dicMethods.TryGetValue(key, out cached)) return cached;
                MethodInfo found = null;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(kInstanceAll | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == nParams && !m.IsGenericMethodDefinition)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                s_dicMethods[key] = found;
                return found;
            }
        }

        /// <summary>Calls a message method if the script has it; an exception is logged, as Unity does.</summary>
        internal static object CallMessage(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        /// <summary>Calls a message method of a non-component script object (ScriptableObject).</summary>
        internal static void CallAssetMessage(Object obj, string name)
        {
            MethodInfo m = FindMethod(obj.GetType(), name, 0);
            if (m == null) return;
            try
            {
                m.Invoke(obj, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options, bool bBroadcast)
        {
            bool bFound = false;
            foreach (Component c in go.m_lstComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_bDestroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), name, 1) ?? FindMethod(mb.GetType(), name, 0);
                if (m == null) continue;
                bFound = true;
                try
                {
                    m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { value });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
            if (bBroadcast)
            {
                foreach (Transform t in go.m_transform.m_lstChildren.ToArray())
                {
                    SendMessage(t.gameObject, name, value, SendMessageOptions.DontRequireReceiver, true);
                }
            }
            else if (!bFound && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        // ---------------------------------------------------------------- lifecycle

        /// <summary>Brings every script of go's hierarchy in line with its activity: Awake/OnEnable or OnDisable.</summary>
        internal static void SyncHierarchy(GameObject go)
        {
            foreach (Component c in go.m_lstComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) SyncBehaviour(mb);
            }
            foreach (Transform t in go.m_transform.m_lstChildren.ToArray())
            {
                SyncHierarchy(t.gameObject);
            }
        }

        /// <summary>Awake once the object is live; OnEnable/OnDisable as enabled-and-live changes; coroutines stop when it leaves.</summary>
        internal static void SyncBehaviour(MonoBehaviour mb)
        {
            if (mb.m_bDestroyed) return;
            bool bLive = IsLive(mb.m_gameObject);
            if (bLive && !mb.m_bAwoken)
            {
                mb.m_bAwoken = true;
                CallMessage(mb, "Awake");
            }
            if (mb.m_bDestroyed) return;
            bLive = IsLive(mb.m_gameObject);
            if (bLive && mb.m_bEnabled && !mb.m_bOnEnableCalled)
            {
                mb.m_bOnEnableCalled = true;
                CallMessage(mb, "OnEnable");
            }
            else if (mb.m_bOnEnableCalled && !(bLive && mb.m_bEnabled))
            {
                mb.m_bOnEnableCalled = false;
                CallMessage(mb, "OnDisable");
            }
            if (!bLive) StopAllCoroutines(mb);
        }

        /// <summary>Creates and attaches a component (with its RequireComponent types).</summary>
        internal static Component AddComponent(GameObject go, Type type, bool bLifecycle)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: " + (type == null ? "null" : type.Name) + " is not a concrete component type.");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (req != null && req != type && go.FindComponent(req) == null) AddComponent(go, req, bLifecycle);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_transform is RectTransform)) return ReplaceTransform(go);
                return go.m_transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = go;
            go.m_lstComponents.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                s_lstBehaviours.Add(mb);
                if (go.m_bPlaceholder) FillSerializedFields(mb);
                if (bLifecycle) SyncBehaviour(mb);
            }
            return c;
        }

        /// <summary>Swaps a plain Transform for a RectTransform keeping pose, parent and children.</summary>
        private static RectTransform ReplaceTransform(GameObject go)
        {
            Transform old = go.m_transform;
            RectTransform rt = new RectTransform();
            rt.m_gameObject = go;
            rt.m_vLocalPosition = old.m_vLocalPosition;
            rt.m_qLocalRotation = old.m_qLocalRotation;
            rt.m_vLocalScale = old.m_vLocalScale;
            rt.m_parent = old.m_parent;
            if (old.m_parent != null)
            {
                int i = old.m_parent.m_lstChildren.IndexOf(old);
                old.m_parent.m_lstChildren[i] = rt;
            }
            foreach (Transform child in old.m_lstChildren)
            {
                child.m_parent = rt;
                rt.m_lstChildren.Add(child);
            }
            old.m_lstChildren.Clear();
            go.m_lstComponents[go.m_lstComponents.IndexOf(old)] = rt;
            go.m_transform = rt;
            old.m_bDestroyed = true;
            return rt;
        }

        // ---------------------------------------------------------------- placeholders

        /// <summary>A blank placeholder child named name under parent (or the existing child of that name). Under a placeholder
        /// that has a scene-data key, a new child gets the key parent's key + "/" + name and that entry is applied to it.</summary>
        internal static GameObject CreatePlaceholderChild(GameObject parent, string name)
        {
            foreach (Transform c in parent.m_transform.m_lstChildren)
            {
                if (c.gameObject.name == name) return c.gameObject;
            }
            GameObject go = new GameObject(name, true, parent.m_bInScene);
            go.layer = parent.layer;
            go.m_transform.SetParent(parent.m_transform, false);
            if (parent.m_strSceneKey != null) SceneData.Apply(go.m_strSceneKey = parent.m_strSceneKey + "/" + name, go);
            return go;
        }

        /// <summary>
        /// What GetComponent on a placeholder gives for a missing type: a new component, or null if none can be made. The
        /// script stands for scene or prefab data that was there since the object was loaded, and Unity starts the scripts
        /// of a loaded scene in its first frame before any Update: so once that frame has begun, a script made here for a
        /// live object gets its Start at once, after Awake and OnEnable (before the first frame, the frame loop starts it).
        /// An engine component is put ahead of the object's scripts. An object that holds a UI control (Selectable) gets
        /// no control of an unrelated kind (a script deriving from its control is still added).
        /// </summary>
        internal static Component CreateForPlaceholder(GameObject go, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
            if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            // A prefab's control is one kind: a button is not also a text field (UIHelper.cs:1161 asks the selected one).
            Component control = typeof(UI.Selectable).IsAssignableFrom(type) ? go.FindComponent(typeof(UI.Selectable)) : null;
            if (control != null && !control.GetType().IsAssignableFrom(type)) return null;
            Component c = AddComponent(go, type, true);
            if (c == null) return null;
            // An engine component made here (a control, a graphic) is built into the prefab, ahead of the scripts the
            // code put on the object (UIEventListener…), so that events reach it first, as in Unity.
            if (c.GetType().Assembly == typeof(Object).Assembly)
            {
                go.m_lstComponents.Remove(c);
                int nAt = 1;
                while (nAt < go.m_lstComponents.Count && go.m_lstComponents[nAt].GetType().Assembly == typeof(Object).Assembly) nAt++;
                go.m_lstComponents.Insert(nAt, c);
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && Time.frameCount > 0 && !mb.m_bStarted && IsRunnable(mb)) CallStart(mb);
            return c;
        }

        /// <summary>Marks the script started and calls its Start (a Start that is a coroutine runs as one).</summary>
        private static void CallStart(MonoBehaviour mb)
        {
            mb.m_bStarted = true;
            IEnumerator routine = CallMessage(mb, "Start") as IEnumerator;
            if (routine != null) StartCoroutine(mb, routine);
        }

        /// <summary>
        /// How many blank elements stand for a collection of objects the scene or prefab data would fill (a serialized
        /// array or list of GameObjects/Components, a panel's row of controls): its real length is unknown, and the
        /// project's views wire such collections by fixed positions up to the fourth (AlertSubPanelView's help buttons,
        /// WallFaceEditView.SetShow's toggles), so four.
        /// </summary>
        internal const int PlaceholderCollectionCount = 4;

        /// <summary>True for element types a placeholder collection is filled with: GameObject and concrete components.</summary>
        private static bool IsPlaceholderElement(Type type)
        {
            return type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component)
                && type != typeof(Behaviour) && type != typeof(MonoBehaviour));
        }

        /// <summary>A blank child of parent named name standing for one element of a collection: the GameObject, or its component of type.
        /// With a key ("Script.field[i]"), the scene data for that key names it, places it and sets it up.</summary>
        private static object CreatePlaceholderElement(GameObject parent, string name, Type type, string strKey = null)
        {
            GameObject child = strKey == null ? CreatePlaceholderChild(parent, name) : CreatePlaceholderChild(SceneData.ParentOf(strKey, parent), SceneData.NameOf(strKey, name));
            object element = type == typeof(GameObject) ? (object)child : child.GetComponent(type);
            if (strKey != null) SceneData.Apply(child.m_strSceneKey = strKey, child);
            return element;
        }

        /// <summary>
        /// What GetComponentsInChildren on a placeholder gives when its hierarchy holds no UI control of the type asked
        /// for: PlaceholderCollectionCount blank children carrying one each (the designed row of controls the code wires
        /// by position). Other types, and placeholders that hold some already, give what is there.
        /// </summary>
        internal static void CreateControlsForPlaceholder<T>(GameObject go, Type type, List<T> list)
        {
            if (list.Count > 0 || !go.m_bPlaceholder || !typeof(UI.Selectable).IsAssignableFrom(type) || !IsPlaceholderElement(type)) return;
            for (int i = 0; i < PlaceholderCollectionCount; i++)
            {
                list.Add((T)CreatePlaceholderElement(go, type.Name + "[" + i + "]", type));
            }
        }

        /// <summary>Fills each null serialized GameObject/Component field ([SerializeField] or public) of a placeholder's script with a
        /// blank child named after the field; null arrays (and [SerializeField] lists) of them get PlaceholderCollectionCount
        /// (or the scene data's count) blank children named field[i], other null arrays empty ones, and [SerializeField] strings, lists and serializable
        /// classes empty ones, as Unity's deserialization gives.</summary>
        private static void FillSerializedFields(MonoBehaviour mb)
        {
            // A script whose fields name its own type (directly or further down) would fill forever.
            if (!s_setFilling.Add(mb.GetType())) return;
            try
            {
                FillFields(mb);
            }
            finally
            {
                s_setFilling.Remove(mb.GetType());
            }
        }

        private static readonly HashSet<Type> s_setFilling = new HashSet<Type>();

        private static void FillFields(MonoBehaviour mb)
        {
            GameObject go = mb.m_gameObject;
            for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(kInstanceAll | BindingFlags.DeclaredOnly))
                {
                    // Unity serializes [SerializeField] fields and public ones (not [NonSerialized]);
                    // public fields shown nowhere ([HideInInspector]) are left to the code.
                    bool bDeclared = f.IsDefined(typeof(SerializeField), true);
                    bool bPublic = f.IsPublic && !f.IsNotSerialized && !f.IsDefined(typeof(HideInInspector), true);
                    if ((!bDeclared && !bPublic) || f.IsInitOnly || f.IsLiteral) continue;
                    Type ft = f.FieldType;
                    object value = f.GetValue(mb);
                    if (value != null) continue;
                    if (!bDeclared && !(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) || ft.IsArray)) continue;
                    string strKey = t.Name + "." + f.Name;
                    if (ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract))
                    {
                        if (s_setFilling.Contains(ft)) continue;
                        f.SetValue(mb, CreatePlaceholderElement(go, f.Name, ft, strKey));
                    }
                    else if (ft == typeof(string))
                    {
                        f.SetValue(mb, "");
                    }
                    else if (ft.IsArray)
                    {
                        Array arr = Array.CreateInstance(ft.GetElementType(), IsPlaceholderElement(ft.GetElementType()) ? SceneData.CountOf(strKey, PlaceholderCollectionCount) : 0);
                        for (int i = 0; i < arr.Length; i++) arr.SetValue(CreatePlaceholderElement(go, f.Name + "[" + i + "]", ft.GetElementType(), strKey + "[" + i + "]"), i);
                        f.SetValue(mb, arr);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        IList list = (IList)Activator.CreateInstance(ft);
                        Type et = ft.GetGenericArguments()[0];
                        for (int i = 0; IsPlaceholderElement(et) && i < SceneData.CountOf(strKey, PlaceholderCollectionCount); i++) list.Add(CreatePlaceholderElement(go, f.Name + "[" + i + "]", et, strKey + "[" + i + "]"));
                        f.SetValue(mb, list);
                    }
                    else if (ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        // Serialized plain classes (events, settings) are never null in Unity.
                        f.SetValue(mb, Activator.CreateInstance(ft));
                    }
                }
            }
        }

        // ---------------------------------------------------------------- find

        internal static GameObject FindInScene(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool bRooted = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.m_transform;
                bool bMatch = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t.m_parent;
                    if (t == null || t.gameObject.name != parts[i])
                    {
                        bMatch = false;
                        break;
                    }
                }
                if (bMatch && (!bRooted || t.m_parent == null)) return go;
            }
            return null;
        }

        internal static List<Object> FindObjectsOfType(Type type)
        {
            List<Object> list = new List<Object>();
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go))
                {
                    list.Add(go);
                    continue;
                }
                foreach (Component c in go.m_lstComponents)
                {
                    if (!c.m_bDestroyed && type.IsInstanceOfType(c)) list.Add(c);
                }
            }
            return list;
        }

        // ---------------------------------------------------------------- destroy

        /// <summary>Queues obj to be destroyed at the end of the current frame.</summary>
        internal static void QueueDestroy(Object obj)
        {
            if (!s_lstDestroy.Contains(obj)) s_lstDestroy.Add(obj);
        }

        /// <summary>Destroys at once: OnDisable/OnDestroy of the scripts, children first, detached from its parent.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj == null || obj.m_bDestroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.m_transform.m_lstChildren.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.m_lstComponents.ToArray())
                {
                    DestroyComponent(c);
                }
                Transform t = go.m_transform;
                if (t.m_parent != null) t.m_parent.m_lstChildren.Remove(t);
                t.m_parent = null;
                t.m_bDestroyed = true;
                go.m_bDestroyed = true;
                s_lstObjects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                    return;
                }
                DestroyComponent(comp);
                comp.m_gameObject.m_lstComponents.Remove(comp);
                return;
            }
            obj.m_bDestroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_bDestroyed || c is Transform) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.m_bOnEnableCalled)
                {
                    mb.m_bOnEnableCalled = false;
                    CallMessage(mb, "OnDisable");
                }
                if (mb.m_bAwoken) CallMessage(mb, "OnDestroy");
                StopAllCoroutines(mb);
                s_lstBehaviours.Remove(mb);
            }
            c.m_bDestroyed = true;
        }

        private static void ProcessDestroyQueue()
        {
            Object[] due = s_lstDestroy.ToArray();
            s_lstDestroy.Clear();
            foreach (Object o in due)
            {
                DestroyNow(o);
            }
        }

        // ---------------------------------------------------------------- instantiate

        /// <summary>Clones an object; a GameObject or component brings its whole hierarchy with the components' fields.</summary>
        internal static Object Clone(Object original, Transform parent, bool worldStays, bool bSetPose, Vector3 pos, Quaternion rot)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (srcGo == null && srcComp == null) return original.CloneAsset();
            if (srcGo == null) srcGo = srcComp.m_gameObject;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneHierarchy(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> kv in map)
            {
                Component from = kv.Key as Component;
                if (from != null) CopyFields(from, (Component)kv.Value, map);
            }
            Transform ct = clone.m_transform;
            if (bSetPose)
            {
                if (parent != null) ct.SetParent(parent, false);
                ct.position = pos;
                ct.rotation = rot;
            }
            else if (parent != null)
            {
                if (worldStays)
                {
                    ct.m_vLocalPosition = srcGo.m_transform.position;
                    ct.m_qLocalRotation = srcGo.m_transform.rotation;
                }
                ct.SetParent(parent, worldStays);
            }
            SetInScene(clone);
            SyncHierarchy(clone);
            return srcComp != null ? map[srcComp] : clone;
        }

        private static void SetInScene(GameObject go)
        {
            if (!go.m_bInScene)
            {
                go.m_bInScene = true;
                s_lstObjects.Add(go);
            }
            foreach (Transform t in go.m_transform.m_lstChildren) SetInScene(t.gameObject);
        }

        private static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, src.m_bPlaceholder, false);
            go.m_bActiveSelf = src.m_bActiveSelf;
            go.m_strSceneKey = src.m_strSceneKey;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            if (src.m_transform is RectTransform && !(go.m_transform is RectTransform)) ReplaceTransform(go);
            Transform st = src.m_transform, dt = go.m_transform;
            dt.m_vLocalPosition = st.m_vLocalPosition;
            dt.m_qLocalRotation = st.m_qLocalRotation;
            dt.m_vLocalScale = st.m_vLocalScale;
            RectTransform srt = st as RectTransform, drt = dt as RectTransform;
            if (srt != null)
            {
                drt.m_vAnchorMin = srt.m_vAnchorMin;
                drt.m_vAnchorMax = srt.m_vAnchorMax;
                drt.m_vPivot = srt.m_vPivot;
                drt.m_vSizeDelta = srt.m_vSizeDelta;
            }
            map[st] = dt;
            foreach (Component c in src.m_lstComponents)
            {
                if (c is Transform || c.m_bDestroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_gameObject = go;
                go.m_lstComponents.Add(nc);
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)nc).m_bEnabled = b.m_bEnabled;
                MonoBehaviour mb = nc as MonoBehaviour;
                if (mb != null) s_lstBehaviours.Add(mb);
                map[c] = nc;
            }
            foreach (Transform child in st.m_lstChildren)
            {
                GameObject cc = CloneHierarchy(child.gameObject, map);
                cc.m_transform.m_parent = dt;
                dt.m_lstChildren.Add(cc.m_transform);
            }
            return go;
        }

        /// <summary>Copies the fields Unity would serialize (all simple fields of engine types), references into the hierarchy remapped.</summary>
        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Transform) return;
            Assembly engine = typeof(Object).Assembly;
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool bEngineType = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(kInstanceAll | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) continue;
                    if (!bEngineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    object value;
                    if (TryCopyValue(f.GetValue(src), f.FieldType, map, out value)) f.SetValue(dst, value);
                }
            }
        }

        private static bool IsSimple(Type t)
        {
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
        }

        private static bool TryCopyValue(object value, Type type, Dictionary<Object, Object> map, out object result)
        {
            result = null;
            if (value == null) return typeof(Object).IsAssignableFrom(type) || type == typeof(string);
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                result = map.TryGetValue(o, out mapped) ? mapped : o;
                return true;
            }
            if (value is string || value.GetType().IsValueType)
            {
                result = value;
                return true;
            }
            Array arr = value as Array;
            if (arr != null && IsSimple(arr.GetType().GetElementType()))
            {
                Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    object item;
                    TryCopyValue(arr.GetValue(i), arr.GetType().GetElementType(), map, out item);
                    copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            Type vt = value.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>) && IsSimple(vt.GetGenericArguments()[0]))
            {
                IList list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value)
                {
                    object copied;
                    TryCopyValue(item, vt.GetGenericArguments()[0], map, out copied);
                    list.Add(copied);
                }
                result = list;
                return true;
            }
            return false;
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!IsLive(owner.m_gameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_owner = owner;
            co.m_root = routine;
            co.m_stack.Push(routine);
            s_lstCoroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine)
        {
            foreach (Coroutine c in s_lstCoroutines)
            {
                if (c.m_owner != owner) continue;
                if ((co != null && c == co) || (routine != null && c.m_root == routine))
                {
                    c.m_bDone = true;
                }
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_lstCoroutines)
            {
                if (ReferenceEquals(c.m_owner, owner)) c.m_bDone = true;
            }
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        private static void Advance(Coroutine co)
        {
            while (!co.m_bDone)
            {
                if (co.m_stack.Count == 0)
                {
                    co.m_bDone = true;
                    return;
                }
                IEnumerator top = co.m_stack.Peek();
                bool bMore;
                try
                {
                    bMore = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_bDone = true;
                    return;
                }
                if (co.m_bDone) return;
                if (!bMore)
                {
                    co.m_stack.Pop();
                    continue;
                }
                object y = top.Current;
                co.m_nWaitFrame = Time.frameCount;
                co.m_objWaitFor = y;
                if (y == null || y is WaitForFixedUpdate)
                {
                    co.m_eWait = WaitKind.Frame;
                    return;
                }
                WaitForSeconds wfs = y as WaitForSeconds;
                if (wfs != null)
                {
                    co.m_eWait = WaitKind.Seconds;
                    co.m_fResumeTime = Time.time + wfs.m_Seconds;
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    co.m_eWait = WaitKind.EndOfFrame;
                    return;
                }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.m_bDone) continue;
                    co.m_eWait = WaitKind.Coroutine;
                    return;
                }
                if (y is AsyncOperation)
                {
                    co.m_eWait = WaitKind.Async;
                    return;
                }
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.m_stack.Push(nested);
                    continue;
                }
                co.m_eWait = WaitKind.Frame;
                return;
            }
        }

        private static bool ReadyInUpdate(Coroutine co)
        {
            if (Time.frameCount <= co.m_nWaitFrame && co.m_eWait != WaitKind.Coroutine && co.m_eWait != WaitKind.Async) return false;
            switch (co.m_eWait)
            {
                case WaitKind.Frame: return true;
                case WaitKind.Seconds: return Time.time >= co.m_fResumeTime;
                case WaitKind.Coroutine: return ((Coroutine)co.m_objWaitFor).m_bDone;
                case WaitKind.Async: return ((AsyncOperation)co.m_objWaitFor).isDone;
                default: return false;
            }
        }

        private static void StepCoroutines(bool bEndOfFrame)
        {
            foreach (Coroutine co in s_lstCoroutines.ToArray())
            {
                if (co.m_bDone) continue;
                if (co.m_owner.m_bDestroyed)
                {
                    co.m_bDone = true;
                    continue;
                }
                bool bReady = bEndOfFrame ? co.m_eWait == WaitKind.EndOfFrame : ReadyInUpdate(co);
                if (bReady) Advance(co);
            }
            s_lstCoroutines.RemoveAll(c => c.m_bDone);
        }

        // ---------------------------------------------------------------- frame

        private static bool IsRunnable(MonoBehaviour mb)
        {
            return !mb.m_bDestroyed && mb.m_bAwoken && mb.m_bEnabled && IsLive(mb.m_gameObject);
        }

        private static GameObject s_objMouseOver;
        private static GameObject s_objMouseDown;

        /// <summary>The main camera if the scene has one (none is made here).</summary>
        private static Camera FindMainCamera()
        {
            foreach (Object o in FindObjectsOfType(typeof(Camera)))
            {
                Camera c = (Camera)o;
                if (c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
            }
            return null;
        }

        /// <summary>Calls a mouse message on every script of go (enabled or not, like SendMessage).</summary>
        private static void SendMouse(GameObject go, string name)
        {
            if (go == null || go.m_bDestroyed) return;
            foreach (Component c in go.m_lstComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_bDestroyed && mb.m_bAwoken) CallMessage(mb, name);
            }
        }

        /// <summary>OnMouseEnter/Exit/Down/Drag/Up for the collider under the mouse (to its Rigidbody's object when it has one), seen from the main camera, as Unity sends them.</summary>
        private static void SendMouseEvents()
        {
            GameObject hitGo = null;
            Camera cam = FindMainCamera();
            if (cam != null)
            {
                RaycastHit hit;
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, cam.farClipPlane, cam.cullingMask & Physics.DefaultRaycastLayers)) hitGo = hit.collider.attachedRigidbody != null ? hit.collider.attachedRigidbody.gameObject : hit.collider.gameObject;
            }
            if (hitGo != s_objMouseOver)
            {
                if (s_objMouseOver != null) SendMouse(s_objMouseOver, "OnMouseExit");
                if (hitGo != null) SendMouse(hitGo, "OnMouseEnter");
                s_objMouseOver = hitGo;
            }
            if (Input.GetMouseButtonDown(0) && hitGo != null)
            {
                s_objMouseDown = hitGo;
                SendMouse(hitGo, "OnMouseDown");
            }
            else if (Input.GetMouseButton(0) && s_objMouseDown != null)
            {
                SendMouse(s_objMouseDown, "OnMouseDrag");
            }
            if (Input.GetMouseButtonUp(0) && s_objMouseDown != null)
            {
                GameObject down = s_objMouseDown;
                s_objMouseDown = null;
                SendMouse(down, "OnMouseUp");
            }
        }

        /// <summary>One frame: mouse messages, Start of new scripts, Update, coroutines, LateUpdate, OnPostRender of the cameras' scripts, end-of-frame coroutines, Destroy queue.</summary>
        internal static void RunFrame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            SendMouseEvents();
            MonoBehaviour[] all = s_lstBehaviours.ToArray();
            foreach (MonoBehaviour mb in all)
            {
                if (!mb.m_bStarted && IsRunnable(mb)) CallStart(mb);
            }
            foreach (MonoBehaviour mb in all)
            {
                if (mb.m_bStarted && IsRunnable(mb)) CallMessage(mb, "Update");
            }
            StepCoroutines(false);
            foreach (MonoBehaviour mb in all)
            {
                if (mb.m_bStarted && IsRunnable(mb)) CallMessage(mb, "LateUpdate");
            }
            // Each enabled camera renders (nothing is drawn); the scripts on its object get OnPostRender after it.
            foreach (MonoBehaviour mb in all)
            {
                Camera cam = mb.m_bStarted && IsRunnable(mb) ? mb.m_gameObject.FindComponent(typeof(Camera)) as Camera : null;
                if (cam != null && cam.enabled) CallMessage(mb, "OnPostRender");
            }
            StepCoroutines(true);
            Input.EndFrame();
            ProcessDestroyQueue();
        }

        /// <summary>Sends OnApplicationQuit to every script, as Unity does on quitting.</summary>
        internal static void SendApplicationQuit()
        {
            foreach (MonoBehaviour mb in s_lstBehaviours.ToArray())
            {
                if (!mb.m_bDestroyed && mb.m_bAwoken) CallMessage(mb, "OnApplicationQuit");
            }
        }
    }
}
