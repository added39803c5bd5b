using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using MinoLix.DataMgr;

namespace MinoLix.Game
{
    /// <summary>
    /// A placed 3D object of the house: the root GameObject it wraps (made at OnInstantiated,
    /// carrying a MonoActor), the loaded model under it (OnMeshInited), the SpawnInfo that keeps
    /// its placement, what it rests on (attach), its selection, and the material chosen per part.
    /// Transform changes notify observers unless IsNotifyAction is off (during a drag).
    /// </summary>
    public class Object3D : LogicObject
    {
        protected GameObject m_GameObject;
        /// <summary>
        /// The loaded model, a child of m_GameObject; null until OnMeshInited.
        /// </summary>
        protected GameObject m_MeshRoot;
        protected SpawnInfo m_SpawnInfo = new SpawnInfo();
        protected bool m_bValid = true;
        protected bool m_bMeshInited = false;
        protected bool m_bPickable = true;
        protected Object3D m_Attached;
        protected Coroutine m_SpawnCoroutine;
        /// <summary>
        /// The loading box shown while the model downloads; null otherwise.
        /// </summary>
        protected GameObject m_LoadingObject;
        /// <summary>
        /// Material chosen per part, keyed by the part's id.
        /// </summary>
        protected Dictionary<int, Object3DMaterialInfo> m_dictChangeMaterialInfo = new Dictionary<int, Object3DMaterialInfo>();

        /// <summary>
        /// Objects attached to this one (resting on it, or members of a group); TryAttach keeps it.
        /// </summary>
        protected List<Object3D> m_lstChildren = new List<Object3D>();

        /// <summary>
        /// A copy of the attached objects, so a caller may change it (SelectionManager removes a
        /// member, then hands the list to UpdateMembers) or walk it while members leave.
        /// </summary>
        public List<Object3D> Children
        {
            get { return new List<Object3D>(m_lstChildren); }
        }

        /// <summary>
        /// Materials each renderer of the model shows now, as the material slots last set them.
        /// </summary>
        public Dictionary<Renderer, Material[]> RendererMaterials = new Dictionary<Renderer, Material[]>();

        /// <summary>
        /// Whether a picked part may take another material.
        /// </summary>
        public bool IsOpenMatChange { get; set; }

        public bool IsMeshInited
        {
            get { return m_bMeshInited; }
        }

        /// <summary>
        /// The SelectionAttribute of the object's class (inherited), or null when none is set.
        /// </summary>
        public SelectionAttribute SelectAttr
        {
            get
            {
                object[] attrs = GetType().GetCustomAttributes(typeof(SelectionAttribute), true);
                return attrs.Length > 0 ? attrs[0] as SelectionAttribute : null;
            }
        }

        public Object3D()
        {
            IsOpenMatChange = true;
        }

        #region Spawn
        /// <summary>
        /// Creates a T through the SpawnManager: placed by the given transform, its model loaded
        /// from path when the file exists.
        /// </summary>
        public static T Spawn<T>(LogicObject owner, string path, Vector3 vSize, Vector3 vPos, Quaternion qRot, Vector3 vScale, object userdata = null, PlaceType eType = PlaceType.Floor) where T : Object3D
        {
            return Sington<SpawnManager>.Instance().Spawn<T>(owner, path, vSize, vPos, qRot, vScale, userdata, eType);
        }

        /// <summary>
        /// True for place types whose model origin is the bottom centre (standing objects).
        /// </summary>
        public static bool IsFloorPivot(PlaceType eType)
        {
            return eType == PlaceType.Floor || eType == PlaceType.Unmovable || eType == PlaceType.Diagonal
                || eType == PlaceType.Pillar || eType == PlaceType.Handrail || eType == PlaceType.DoorAndWindow;
        }

        /// <summary>
        /// True for place types whose model origin is the top centre (hanging objects).
        /// </summary>
        public static bool IsCeilingPivot(PlaceType eType)
        {
            return eType == PlaceType.Ceiling || eType == PlaceType.DropCeiling;
        }

        /// <summary>
        /// True for place types whose model origin lies on the back face (hung on a wall).
        /// </summary>
        public static bool IsWallPivot(PlaceType eType)
        {
            return eType == PlaceType.Wall;
        }

        /// <summary>
        /// Makes the root object, named after the object and carrying its MonoActor, placed by
        /// the spawn info.
        /// </summary>
        public virtual void OnInstantiated()
        {
            if (m_GameObject == null)
            {
                m_GameObject = new GameObject(m_strName);
                m_GameObject.AddComponent<MonoActor>().SetObject3D(this);
            }
            ApplySpawnTransform();
            Notify(new Obj3DInstantiate());
        }

        /// <summary>
        /// Puts the loaded model under the root (replacing an earlier one), applies the chosen
        /// part materials and tells the observers the object is ready.
        /// </summary>
        public virtual void OnMeshInited(GameObject obj)
        {
            if (m_GameObject == null)
            {
                OnInstantiated();
            }
            if (m_MeshRoot != null && m_MeshRoot != obj)
            {
                Object.Destroy(m_MeshRoot);
            }
            if (m_LoadingObject != null)
            {
                Object.Destroy(m_LoadingObject);
                m_LoadingObject = null;
            }
            RendererMaterials.Clear();

            m_MeshRoot = obj;
            if (obj != null)
            {
                obj.transform.SetParent(m_GameObject.transform, false);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                obj.layer = m_GameObject.layer;
            }
            ApplySpawnTransform();
            m_bMeshInited = true;
            BindMaterialParts();
            SetPickable(m_bPickable);
            Notify(new Obj3DMeshInited());
        }

        public virtual void OnLoadFailure()
        {
            Notify(new Obj3DLoadFailed());
        }

        /// <summary>
        /// Marks the object as waiting for its model, of the given native size and place type,
        /// and shows the loading box of that place type, scaled to the size, until the model is
        /// in (OnMeshInited). Place types without a loading box show nothing.
        /// </summary>
        protected void StartLoading(Vector3 vSize, PlaceType eType)
        {
            m_SpawnInfo.SetSize(vSize);
            m_SpawnInfo.SetPlaceType(eType);
            m_bMeshInited = false;
            if (m_LoadingObject != null || m_GameObject == null)
                return;
            m_LoadingObject = Sington<ResManager.ResourceManager>.Instance().GetLoadingObject(eType);
            if (m_LoadingObject != null)
            {
                m_LoadingObject.transform.SetParent(m_GameObject.transform, false);
                m_LoadingObject.transform.localPosition = Vector3.zero;
                m_LoadingObject.transform.localRotation = Quaternion.identity;
                m_LoadingObject.transform.localScale = vSize;
            }
        }

        public void SetSpawnCoroutine(Coroutine coroutine)
        {
            m_SpawnCoroutine = coroutine;
        }

        public void StopSpawnCoroutine()
        {
            if (m_SpawnCoroutine != null)
            {
                SingtonWithComponent<SystemManager>.Instance().StopCoroutine(m_SpawnCoroutine);
                m_SpawnCoroutine = null;
            }
        }

        protected void ApplySpawnTransform()
        {
            if (m_GameObject == null)
                return;
            Transform t = m_GameObject.transform;
            t.position = m_SpawnInfo.GetPosition();
            t.rotation = m_SpawnInfo.GetRotation();
            t.localScale = m_SpawnInfo.GetScale();
        }

        public virtual void Tick(float deltaTime)
        {
        }
        #endregion

        #region GameObject
        public SpawnInfo GetSpawnInfo()
        {
            return m_SpawnInfo;
        }

        /// <summary>
        /// The root GameObject takes the new name too (objects are found by their root's name).
        /// </summary>
        public override void SetName(string strName)
        {
            base.SetName(strName);
            if (m_GameObject != null)
                m_GameObject.name = strName;
        }

        public GameObject GetRoot()
        {
            return m_GameObject;
        }

        public GameObject GetGameObject()
        {
            return m_GameObject;
        }

        public GameObject GetMeshObject()
        {
            return m_MeshRoot;
        }

        public Transform GetTransform()
        {
            return m_GameObject != null ? m_GameObject.transform : null;
        }

        public string GetGameObjectName()
        {
            return m_GameObject != null ? m_GameObject.name : m_strName;
        }

        public bool IsGONull()
        {
            return m_GameObject == null;
        }

        public bool IsVisible()
        {
            return m_GameObject != null && m_GameObject.activeSelf;
        }

        /// <summary>
        /// Whether the object goes into a saved or exported scene: valid, not deleted, and shown
        /// unless bIgnoreVisible.
        /// </summary>
        public bool IsExportable(bool bIgnoreVisible)
        {
            return m_bValid && !IsDeleted() && m_GameObject != null && (bIgnoreVisible || IsVisible());
        }

        public void ShowMe(bool bShow)
        {
            if (m_GameObject != null)
                m_GameObject.SetActive(bShow);
        }

        /// <summary>
        /// Turns the colliders of the object on or off, so rays pass through it while it is
        /// dragged.
        /// </summary>
        public virtual void SetPickable(bool bEnable)
        {
            m_bPickable = bEnable;
            if (m_GameObject == null)
                return;
            foreach (Collider c in m_GameObject.GetComponentsInChildren<Collider>(true))
            {
                c.enabled = bEnable;
            }
        }

        public virtual void SelectMe(bool bSelect)
        {
            if (IsSelected == bSelect)
                return;
            IsSelected = bSelect;
            if (bSelect)
                Notify(new Obj3DSelected());
            else
                Notify(new Obj3DUnselected());
        }

        /// <summary>
        /// Turns shadow casting of every renderer of the model on or off.
        /// </summary>
        public void EnableShadow(bool bEnable)
        {
            if (m_GameObject == null)
                return;
            foreach (Renderer r in m_GameObject.GetComponentsInChildren<Renderer>(true))
            {
                r.shadowCastingMode = bEnable ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }

        /// <summary>
        /// Applies the shadow setting shown for the object's kind (see ShadowManager).
        /// </summary>
        public void UpdateShadow()
        {
            MinoLix.Main.ShadowType eType = (this is WinDoor.WinDoorBase) ? MinoLix.Main.ShadowType.WinDoor : MinoLix.Main.ShadowType.Furniture;
            EnableShadow(Sington<MinoLix.Main.ShadowManager>.Instance().IsShowShadow(eType));
        }
        #endregion

        #region Delete / recover
        /// <summary>
        /// Hides the object, unselects it and tells the observers; Recover shows it again.
        /// </summary>
        public override void DeleteMe()
        {
            base.DeleteMe();
            SelectMe(false);
            if (m_GameObject != null)
                m_GameObject.SetActive(false);
        }

        public override void Recover()
        {
            base.Recover();
            if (m_GameObject != null)
                m_GameObject.SetActive(true);
        }

        /// <summary>
        /// Leaves what it rests on and destroys the GameObjects.
        /// </summary>
        public override void ForceDestroy()
        {
            TryAttach(null);
            base.ForceDestroy();
            if (m_GameObject != null)
            {
                Object.Destroy(m_GameObject);
                m_GameObject = null;
                m_MeshRoot = null;
            }
        }
        #endregion

        #region Transform
        /// <summary>
        /// Observers hear of a new owner (Obj3DUpdateOwner) only once the object is loaded, so
        /// an object being spawned is not filed in the house before its model exists.
        /// </summary>
        public override void SetOwner(LogicObject owner)
        {
            bool bChanged = owner != m_Owner;
            base.SetOwner(owner);
            if (bChanged && m_bMeshInited && IsNotifyAction)
                Notify(new Obj3DUpdateOwner());
        }

        public Vector3 GetPosition()
        {
            return m_GameObject != null ? m_GameObject.transform.position : m_SpawnInfo.GetPosition();
        }

        public void SetPosition(Vector3 vPos)
        {
            m_SpawnInfo.SetPosition(vPos);
            if (m_GameObject != null)
                m_GameObject.transform.position = vPos;
            if (IsNotifyAction)
                Notify(new Obj3DMoved());
        }

        public Quaternion GetRotation()
        {
            return m_GameObject != null ? m_GameObject.transform.rotation : m_SpawnInfo.GetRotation();
        }

        public void SetRotation(Quaternion qRot)
        {
            m_SpawnInfo.SetRotation(qRot);
            if (m_GameObject != null)
                m_GameObject.transform.rotation = qRot;
            if (IsNotifyAction)
                Notify(new Obj3DRotated());
        }

        /// <summary>
        /// Sets the local rotation to fAngle degrees about the axis (GetRotateAxis).
        /// </summary>
        public void SetRotation(float fAngle, Vector3 vAxis)
        {
            if (m_GameObject == null)
                return;
            m_GameObject.transform.localRotation = Quaternion.AngleAxis(fAngle, vAxis);
            m_SpawnInfo.SetRotation(m_GameObject.transform.rotation);
            if (IsNotifyAction)
                Notify(new Obj3DRotated());
        }

        public virtual Vector3 GetScale()
        {
            return m_GameObject != null ? m_GameObject.transform.localScale : m_SpawnInfo.GetScale();
        }

        public virtual void SetScale(Vector3 vScale)
        {
            m_SpawnInfo.SetScale(vScale);
            if (m_GameObject != null)
                m_GameObject.transform.localScale = vScale;
            OnScaleChanged();
            if (IsNotifyAction)
                Notify(new Obj3DScaled());
        }

        public Vector3 GetAbsScale()
        {
            Vector3 v = GetScale();
            return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
        }

        protected virtual void OnScaleChanged()
        {
        }

        /// <summary>
        /// Axis the object turns about: up for most; wall objects override.
        /// </summary>
        public virtual Vector3 GetRotateAxis()
        {
            return m_SpawnInfo.GetPlaceType() == PlaceType.Wall ? Vector3.forward : Vector3.up;
        }

        public virtual float GetAxisAngle()
        {
            if (m_GameObject == null)
                return 0;
            Vector3 euler = m_GameObject.transform.localRotation.eulerAngles;
            return m_SpawnInfo.GetPlaceType() == PlaceType.Wall ? euler.z : euler.y;
        }

        /// <summary>
        /// World box of the object's renderers; without any, a box of the scaled native size
        /// around the pivot.
        /// </summary>
        public Bounds GetBounds()
        {
            bool bFound = false;
            Bounds bounds = new Bounds(GetPosition(), Vector3.zero);
            if (m_GameObject != null)
            {
                foreach (Renderer r in m_GameObject.GetComponentsInChildren<Renderer>())
                {
                    if (!bFound)
                    {
                        bounds = r.bounds;
                        bFound = true;
                    }
                    else
                    {
                        bounds.Encapsulate(r.bounds);
                    }
                }
            }
            if (!bFound)
            {
                bounds = CaculateBounds(m_SpawnInfo.GetSize(), m_SpawnInfo.GetTransformMatrix());
            }
            return bounds;
        }

        /// <summary>
        /// Box, in the space trans maps into, of a model of native size vSize whose origin is
        /// its pivot (bottom centre for floor objects, top centre for ceiling ones, back centre
        /// for wall ones).
        /// </summary>
        public Bounds CaculateBounds(Vector3 vSize, Matrix4x4 trans)
        {
            Vector3 vCenter = Vector3.zero;
            PlaceType eType = m_SpawnInfo.GetPlaceType();
            if (IsFloorPivot(eType))
                vCenter = new Vector3(0, vSize.y * 0.5f, 0);
            else if (IsCeilingPivot(eType))
                vCenter = new Vector3(0, -vSize.y * 0.5f, 0);
            else if (IsWallPivot(eType))
                vCenter = new Vector3(0, 0, vSize.z * 0.5f);

            Vector3 vHalf = vSize * 0.5f;
            Bounds bounds = new Bounds(trans.MultiplyPoint(vCenter), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = vCenter + new Vector3((i & 1) == 0 ? -vHalf.x : vHalf.x, (i & 2) == 0 ? -vHalf.y : vHalf.y, (i & 4) == 0 ? -vHalf.z : vHalf.z);
                bounds.Encapsulate(trans.MultiplyPoint(corner));
            }
            return bounds;
        }

        /// <summary>
        /// The footprint seen from above: the four corners of the scaled native size about the
        /// pivot, turned with the object, counter-clockwise.
        /// </summary>
        public List<Vector2> GetTopPolygon2()
        {
            Matrix4x4 trans = Matrix4x4.TRS(GetPosition(), GetRotation(), GetScale());
            Vector3 vHalf = m_SpawnInfo.GetSize() * 0.5f;
            Vector3 vCenter = IsWallPivot(m_SpawnInfo.GetPlaceType()) ? new Vector3(0, 0, vHalf.z) : Vector3.zero;
            List<Vector2> lst = new List<Vector2>();
            lst.Add(CGMath.Vector3ToVector2(trans.MultiplyPoint(vCenter + new Vector3(-vHalf.x, 0, -vHalf.z))));
            lst.Add(CGMath.Vector3ToVector2(trans.MultiplyPoint(vCenter + new Vector3(vHalf.x, 0, -vHalf.z))));
            lst.Add(CGMath.Vector3ToVector2(trans.MultiplyPoint(vCenter + new Vector3(vHalf.x, 0, vHalf.z))));
            lst.Add(CGMath.Vector3ToVector2(trans.MultiplyPoint(vCenter + new Vector3(-vHalf.x, 0, vHalf.z))));
            return lst;
        }

        public virtual int CanHitLayers()
        {
            return HitCheck.DefaultCheckedLayers;
        }

        public virtual bool OnMoveBegin(Ray initRay, Vector3 vHit)
        {
            return false;
        }

        public virtual bool OnMoving()
        {
            return false;
        }

        public virtual void OnMoveEnd()
        {
        }
        #endregion

        #region Attach
        /// <summary>
        /// What this object rests on or belongs to; null when free.
        /// </summary>
        public Object3D GetAttached()
        {
            return m_Attached;
        }

        /// <summary>
        /// Rests the object on target (null frees it): it joins target's Children and follows its
        /// transform. Refused (false) when target already rests on this object or is itself.
        /// Groups are told through Obj3DAttach2Group / Obj3DDetachFromGroup.
        /// </summary>
        public bool TryAttach(Object3D target)
        {
            if (target == m_Attached)
                return true;
            for (Object3D o = target; o != null; o = o.m_Attached)
            {
                if (o == this)
                    return false;
            }

            Object3D old = m_Attached;
            if (old != null)
            {
                // Told while still attached, so observers can tell the multi-selection template
                // from a real group (as they do on attach).
                if (old is ObjectGroup)
                    Notify(new Obj3DDetachFromGroup());
                old.m_lstChildren.Remove(this);
                m_Attached = null;
                if (m_GameObject != null)
                    m_GameObject.transform.SetParent(null, true);
            }

            if (target != null)
            {
                m_Attached = target;
                if (!target.m_lstChildren.Contains(this))
                    target.m_lstChildren.Add(this);
                if (m_GameObject != null && target.m_GameObject != null)
                    m_GameObject.transform.SetParent(target.m_GameObject.transform, true);
                if (target is ObjectGroup)
                    Notify(new Obj3DAttach2Group());
            }
            return true;
        }

        /// <summary>
        /// Frees every object resting on this one.
        /// </summary>
        public void DetachAll()
        {
            foreach (Object3D child in Children.ToArray())
            {
                child.TryAttach(null);
            }
        }
        #endregion

        #region Material
        /// <summary>
        /// Materials of every renderer of the model, each once.
        /// </summary>
        public List<Material> GetAllMaterials()
        {
            List<Material> lst = new List<Material>();
            if (m_GameObject == null)
                return lst;
            foreach (Renderer r in m_GameObject.GetComponentsInChildren<Renderer>(true))
            {
                foreach (Material m in r.materials)
                {
                    if (m != null && !lst.Contains(m))
                        lst.Add(m);
                }
            }
            return lst;
        }

        public List<Object3DMaterialInfo> GetChangeMaterialInfos()
        {
            return new List<Object3DMaterialInfo>(m_dictChangeMaterialInfo.Values);
        }

        public void ClearDictChangeMaterialInfos()
        {
            m_dictChangeMaterialInfo.Clear();
        }

        public Dictionary<int, Object3DMaterialInfo> GetDictChangeMaterialInfosCopy()
        {
            Dictionary<int, Object3DMaterialInfo> dict = new Dictionary<int, Object3DMaterialInfo>();
            foreach (var pair in m_dictChangeMaterialInfo)
            {
                dict[pair.Key] = pair.Value.Copy();
            }
            return dict;
        }

        /// <summary>
        /// Takes the part materials (undo of a change) and shows them on the model.
        /// </summary>
        public void SetDictChangeMaterialInfos(Dictionary<int, Object3DMaterialInfo> dict)
        {
            m_dictChangeMaterialInfo = dict != null ? dict : new Dictionary<int, Object3DMaterialInfo>();
            foreach (var pair in m_dictChangeMaterialInfo)
            {
                if (pair.Value.Material != null)
                    pair.Value.ChangeMaterial(pair.Value.Material);
            }
        }

        /// <summary>
        /// The chosen material per part id (the same material objects).
        /// </summary>
        public Dictionary<int, EmMaterial> GetHSMaterialDictClone()
        {
            Dictionary<int, EmMaterial> dict = new Dictionary<int, EmMaterial>();
            foreach (var pair in m_dictChangeMaterialInfo)
            {
                dict[pair.Key] = pair.Value.Material;
            }
            return dict;
        }

        /// <summary>
        /// The chosen part materials as the goods data keeps them (part id, slot, part name and
        /// the material's id, name and business), in part id order.
        /// </summary>
        public List<MatPartInfo> GetMatPartsInfoList()
        {
            List<MatPartInfo> lst = new List<MatPartInfo>();
            List<int> keys = new List<int>(m_dictChangeMaterialInfo.Keys);
            keys.Sort();
            foreach (int key in keys)
            {
                Object3DMaterialInfo info = m_dictChangeMaterialInfo[key];
                MatPartInfo part = new MatPartInfo();
                part.ID = key.ToString();
                part.SubID = info.Index.ToString();
                part.PartName = info.PartName;
                if (info.Material != null)
                {
                    part.AssetId = info.Material.AssetID;
                    part.Name = info.Material.Name;
                    part.Bussiness = info.Material.Bussiness;
                }
                lst.Add(part);
            }
            return lst;
        }

        /// <summary>
        /// Id of the part material the ray hit, or -1 when the hit is on no known part.
        /// </summary>
        public int GetHitMaterialIndex(RaycastHit hitInfo)
        {
            if (hitInfo.collider == null)
                return -1;
            GameObject hitObj = hitInfo.collider.gameObject;
            foreach (var pair in m_dictChangeMaterialInfo)
            {
                foreach (GameObject part in pair.Value.PartObjs)
                {
                    if (part != null && (part == hitObj || IsUnder(hitObj.transform, part.transform)))
                        return pair.Key;
                }
            }
            return -1;
        }

        static bool IsUnder(Transform t, Transform parent)
        {
            for (; t != null; t = t.parent)
            {
                if (t == parent)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// One changer per part of the model, to change that part's material.
        /// </summary>
        public List<Object3DMaterialChange> GetObject3DMaterialChange()
        {
            List<Object3DMaterialChange> lst = new List<Object3DMaterialChange>();
            foreach (int key in m_dictChangeMaterialInfo.Keys)
            {
                lst.Add(new Object3DMaterialChange(this, key));
            }
            return lst;
        }

        /// <summary>
        /// Material chosen for the part, or null when the part has none.
        /// </summary>
        public EmMaterial GetPartMaterial(int nIndex)
        {
            Object3DMaterialInfo info;
            return m_dictChangeMaterialInfo.TryGetValue(nIndex, out info) ? info.Material : null;
        }

        /// <summary>
        /// Puts back the materials the model came with and forgets the part choices.
        /// </summary>
        public void ResetMaterial()
        {
            m_dictChangeMaterialInfo.Clear();
            RendererMaterials.Clear();
            if (m_MeshRoot == null)
                return;
            foreach (Renderer r in m_MeshRoot.GetComponentsInChildren<Renderer>(true))
            {
                r.materials = r.sharedMaterials;
            }
        }

        /// <summary>
        /// data is the part id (int): that part takes the material. Without a part id nothing
        /// changes.
        /// </summary>
        protected override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            if (!(data is int))
                return;
            int nKey = (int)data;
            Object3DMaterialInfo info;
            if (!m_dictChangeMaterialInfo.TryGetValue(nKey, out info))
                return;
            info.ChangeMaterial(mat);
        }

        /// <summary>
        /// Finds, for each part material read from the file, the model's objects named after the
        /// part, and shows the material on them.
        /// </summary>
        protected void BindMaterialParts()
        {
            if (m_MeshRoot == null)
                return;
            foreach (var pair in m_dictChangeMaterialInfo)
            {
                Object3DMaterialInfo info = pair.Value;
                if (info.PartObjs.Count == 0 || info.PartObjs.TrueForAll(o => o == null))
                {
                    info.PartObjs.Clear();
                    foreach (Transform t in m_MeshRoot.GetComponentsInChildren<Transform>(true))
                    {
                        if (t.name == info.PartName)
                            info.AddSubObject(t.gameObject);
                    }
                }
                if (info.Material != null)
                    info.ChangeMaterial(info.Material);
            }
        }

        /// <summary>
        /// Reads the part materials written by MaterialSerializeOut ("Part" nodes with ID, SubID,
        /// PartName and the material); a part with a negative id is skipped with a warning.
        /// </summary>
        protected void MaterialSerializeIn(XmlNode parent)
        {
            if (parent == null)
                return;
            foreach (XmlNode node in parent.SelectNodes("Part"))
            {
                int nId;
                int nSubId;
                EmMaterial mat;
                if (!XmlWrapper.GetInt(node, "ID", out nId) || !XmlWrapper.GetInt(node, "SubID", out nSubId) || nId < 0 || nSubId < 0)
                {
                    Debug.LogWarning("[Object3D.MaterialSerializeIn] Invalid change material info: " + m_strName);
                    continue;
                }
                XmlWrapper.GetMaterial(node, "Material", out mat);
                m_dictChangeMaterialInfo[nId] = new Object3DMaterialInfo(null, mat, XmlWrapper.GetNodeValue(node, "PartName"), nSubId, this);
            }
            if (m_bMeshInited)
                BindMaterialParts();
        }

        protected void MaterialSerializeOut(XmlDocument doc, XmlNode parent)
        {
            foreach (var pair in m_dictChangeMaterialInfo)
            {
                XmlNode node = XmlWrapper.CreateSubNode(doc, parent, "Part");
                XmlWrapper.CreateNode(doc, node, "ID", pair.Key.ToString());
                XmlWrapper.CreateNode(doc, node, "SubID", pair.Value.Index.ToString());
                XmlWrapper.CreateNode(doc, node, "PartName", pair.Value.PartName);
                XmlWrapper.CreateMaterialNode(doc, node, "Material", pair.Value.Material);
            }
        }
        #endregion
    }
}
