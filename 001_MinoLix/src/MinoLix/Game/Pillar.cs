/*
 * Builds a resizable pillar from a model whose child meshes are sorted by name into header, body
 * and footer groups. Only the body stretches along y; the header and footer keep their own y
 * scale. After each scale change, UpdatePillarPosition puts the body on top of the footer and the
 * header on top of the scaled body. The size setters turn target dimensions into scale factors
 * using the spawn info's base size; for height, they first subtract the fixed header and footer
 * height. SerializeIn and SerializeOut store position, scale, material, size, and either an asset
 * id or a path under "Pillar" in XML.
 */
using System.IO;
using System.Xml;
using UnityEngine;
using MinoLix.DataMgr;
using MinoLix.FilePathMgr;
using MinoLix.Game.HouseManager;
using MinoLix.MaterialMgr;
using MinoLix.DatabaseTableObj;
using MinoLix.Impl;
namespace MinoLix.Game
{

    /// <summary>
    /// Sent to observers by SetScale after every scale change.
    /// </summary>
    public class PillarPropertyChanged : ObservedEvent
    {
    }

    public class Pillar : Object3D
    {
        #region Property
        private bool m_bInvalid = true;
        public bool IsValid { get { return m_bInvalid; } set { m_bInvalid = value; } }
        /// <summary>
        /// Local-space mesh bounds of each part group, rebuilt in OnMeshInited and used for the
        /// height math.
        /// </summary>
        protected Bounds m_HeaderBound;
        protected Bounds m_BodyBound;
        protected Bounds m_FooterBound;
        /// <summary>
        /// Child objects of each group; SetScale and UpdatePillarPosition scale and move them.
        /// </summary>
        protected System.Collections.Generic.List<GameObject> m_lstObjHeader = new System.Collections.Generic.List<GameObject>();
        protected System.Collections.Generic.List<GameObject> m_lstObjBody = new System.Collections.Generic.List<GameObject>();
        protected System.Collections.Generic.List<GameObject> m_lstObjFooter = new System.Collections.Generic.List<GameObject>();

        protected Resource m_Resource;
        public Resource ResInfo
        {
            get { return m_Resource; }
            set { m_Resource = value; }
        }
        #endregion           

        #region Override : Object3D
        public override void OnMeshInited(GameObject obj)
        {
            base.OnMeshInited(obj);

            // Clears the results of any earlier mesh, so a replaced model does not keep stale
            // parts.
            m_lstObjHeader.Clear();
            m_lstObjBody.Clear();
            m_lstObjFooter.Clear();

            // Each bound starts as a zero-size box at the origin, so Encapsulate also keeps the
            // origin inside it: a body mesh spanning y from 1 to 3 yields a height of 3, not 2.
            m_HeaderBound = new Bounds();
            m_BodyBound = new Bounds();
            m_FooterBound = new Bounds();

            int nCount = obj.transform.childCount;
            for (int i = 0; i < nCount; i++)
            {
                var child = obj.transform.GetChild(i).gameObject;
                child.layer = LayerMask.NameToLayer("Pillar");
                // Names are tested in order, so a child whose name contains both "header" and
                // "body" counts as a header; children that match none are only moved to the Pillar
                // layer.
                if (child.name.Contains("header"))
                {
                    m_lstObjHeader.Add(child);
                    var mf = child.GetComponent<MeshFilter>();
                    if (mf != null && mf.sharedMesh != null)
                        m_HeaderBound.Encapsulate(mf.sharedMesh.bounds);
                }
                else if (child.name.Contains("body"))
                {
                    m_lstObjBody.Add(child);
                    var mf = child.GetComponent<MeshFilter>();
                    if (mf != null && mf.sharedMesh != null)
                        m_BodyBound.Encapsulate(mf.sharedMesh.bounds);
                }
                else if (child.name.Contains("footer"))
                {
                    m_lstObjFooter.Add(child);
                    var mf = child.GetComponent<MeshFilter>();
                    if (mf != null && mf.sharedMesh != null)
                        m_FooterBound.Encapsulate(mf.sharedMesh.bounds);
                }
            }

            // User data holding a Vector3 is read as absolute dimensions and converted to scale;
            // otherwise the stored scale is reused.
            if (m_SpawnInfo.GetUserData() is Vector3)
            {
                Vector3 vSize = (Vector3)m_SpawnInfo.GetUserData();
                SetSize(vSize);
            }
            else
            {
                SetScale(m_SpawnInfo.GetScale());
            }

            // A model missing any of the three groups is marked invalid, and its parts are not
            // stacked.
            if (m_lstObjHeader.Count < 1 || m_lstObjBody.Count < 1 || m_lstObjFooter.Count < 1)
            {
                m_bValid = false;
                return;
            }

            UpdatePillarPosition();
        }

        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            ResInfo = new Resource();

            Vector3 vLocation = Vector3.zero;
            if (!XmlWrapper.GetVector3(parent, "Location", out vLocation))
            {
                Debug.LogWarning("[Pillar.SerializeIn] Invalid location!");
                DeleteMe();
                return false;
            }
            // The saved height is ignored; the pillar stands on the current floor's start height.
            vLocation.y = Sington<House>.Instance().GetCurrentFloor().GetStartHeight();
            SetPosition(vLocation);

            //设置缩放
            Vector3 vScale = Vector3.one;
            if (!XmlWrapper.GetVector3(parent, "Scale", out vScale))
            {
                Debug.LogWarning("[Pillar.SerializeIn] Invalid scale!");
                DeleteMe();
                return false;
            }
            SetScale(vScale);
            var nodeMaterial = parent.SelectSingleNode("Resource");
            base.MaterialSerializeIn(nodeMaterial);


            // A missing Size falls back to the default pillar size, which also sets the resource
            // dimensions.
            Vector3 nSize = DefaultProperty.PILLAR_SIZE;
            //如有设置大小则按照设置大小
            if (!XmlWrapper.GetVector3(parent, "Size", out nSize))
            {
                nSize = DefaultProperty.PILLAR_SIZE;
            }

            ResInfo.X = nSize.x;
            ResInfo.Y = nSize.y;
            ResInfo.Z = nSize.z;
            var assetPath = XmlWrapper.GetNodeValue(parent, "AssetID");
            // An asset id loads the model asynchronously. Otherwise the Path, or the default path
            // when it is empty, is resolved under streaming assets and the model is replaced
            // directly.
            if (!string.IsNullOrEmpty(assetPath))
            {
                ResInfo.Guid = assetPath;
                StartLoading(nSize, m_SpawnInfo.GetPlaceType());
                m_SpawnInfo.SetSize(nSize);
                Sington<SpawnManager>.Instance().StartToInitModelAsync(this, ResInfo, null);
            }
            else
            {
                var strPath = XmlWrapper.GetNodeValue(parent, "Path");
                if (string.IsNullOrEmpty(strPath))
                {
                    strPath = FilePathManager.GetStreamingAssetPath(DefaultProperty.PILLAR_PATH);
                }
                else
                {
                    strPath = FilePathManager.GetStreamingAssetPath(strPath);
                }

                Sington<SpawnManager>.Instance().ReplaceModel(this, strPath, nSize, null);
            }

            return true;
        }

        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.CreateAttribute(doc, parent, "name", m_strName.ToString());
            var floor = this.GetOwner<Floor>();
            string strOwner = floor != null ? floor.GetName() : "";
            XmlWrapper.CreateNode(doc, parent, "owner", strOwner);
            XmlWrapper.CreateVector3Node(doc, parent, "Location", this.GetPosition());
            XmlWrapper.CreateVector3Node(doc, parent, "Scale", this.GetScale());

            var nodeMaterial = XmlWrapper.CreateSubNode(doc, parent, "Resource");
            base.MaterialSerializeOut(doc, nodeMaterial);

            string guid = "";
            if(m_Resource != null)
            {
                guid = ResInfo.Guid;
            }
            // An empty AssetID tells SerializeIn to load from Path instead.
            XmlWrapper.CreateNode(doc, parent, "AssetID", guid);

            XmlWrapper.CreateVector3Node(doc, parent, "Size", m_SpawnInfo.GetSize());

            if (string.IsNullOrEmpty(guid))
            {
                var strPath = m_SpawnInfo.GetAssetPath();
                // The index is found in the directory name but applied to the full path, which
                // shares that prefix: for ".../StreamingAssets/Pillar/round/a.prefab" the saved
                // path becomes "Pillar/round/a.prefab", which SerializeIn resolves again under
                // streaming assets.
                int nIndex = Path.GetDirectoryName(strPath).LastIndexOf("Pillar");
                if (nIndex > 0)
                {
                    strPath = strPath.Substring(nIndex);
                }

                XmlWrapper.CreateNode(doc, parent, "Path", strPath);
            }
        }
        #endregion

        #region Interface
        public bool HitTest2D(Vector2 vPos)
        {
            var pos = Get2DPos();
            var vSize = Sington<PillarOperation>.Instance().GetQuad2DSize(m_SpawnInfo.GetRealSize().z, m_SpawnInfo.GetRealSize().x);
            // vSize holds offsets from the centre: [0] is the top y, [1] the bottom y, [2] the
            // left x and [3] the right x. Points exactly on an edge count as hits.
            if (vPos.y > (pos + vSize[0]).y || vPos.y < (pos + vSize[1]).y || vPos.x < (pos + vSize[2]).x || vPos.x > (pos + vSize[3]).x)
            {
                return false;
            }
            return true;
        }

        public Vector2 Get2DPos()
        {
            return CGMath.Vector3ToVector2(m_SpawnInfo.GetPosition());
        }

        public float GetBodySizeY()
        {
            float fBodySizeY = m_BodyBound.extents.y * 2.0f;
            // An empty body bound falls back to a fixed height, so the scale math never divides by
            // a zero body height.
            if (fBodySizeY < 0.0001f)
            {
                return 2.561f;
            }
            else
            {
                return fBodySizeY;
            }            
        }

        public float GetOtherSizeY()
        {
            // Header plus footer height: extents of 0.05 each give 0.2. When both are empty, the
            // spawn size's y minus the body height is used instead.
            float fOtherSizeY = (m_HeaderBound.extents.y + m_FooterBound.extents.y) * 2.0f;
            if (fOtherSizeY < 0.0001f)
            {
                fOtherSizeY = GetSpawnInfo().GetSize().y - GetBodySizeY();
            }
            return fOtherSizeY;
        }

        //设置高度
        public void SetHeight(float value)
        {
            // Only the body scales. With other parts at 0.2 and a body of 2.561, a height of 3
            // gives scale.y = (3 - 0.2) / 2.561 ≈ 1.093, and GetHeight returns 2.561 * 1.093 + 0.2
            // ≈ 3.
            float ratio = (value - GetOtherSizeY()) / GetBodySizeY();
            Vector3 scale = GetScale();
            scale.y = ratio;
            SetScale(scale);
        }

        public float GetHeight()
        {
            Vector3 scale = GetScale();
            return GetBodySizeY() * scale.y + GetOtherSizeY();
        }

        //设置长度
        public void SetLength(float value)
        {
            // Length maps to z against the base size: a base of 0.4 and a value of 0.6 give
            // scale.z 1.5, and GetLength multiplies back.
            float fSize = m_SpawnInfo.GetSize().z;
            float ratio = value / fSize;
            Vector3 scale = GetScale();
            scale.z = ratio;
            SetScale(scale);
        }

        public float GetLength()
        {
            return m_SpawnInfo.GetSize().z * GetScale().z;
        }

        //设置宽
        public void SetWidth(float value)
        {
            // Same as SetLength, on the x axis.
            float fSize = m_SpawnInfo.GetSize().x;
            float ratio = value / fSize;
            Vector3 scale = GetScale();
            scale.x = ratio;
            SetScale(scale);
        }

        public float GetWidth()
        {
            return m_SpawnInfo.GetSize().x * GetScale().x;
        }

        public void SetSize(Vector3 size)
        {
            // Applies all three setter formulas and calls SetScale once, so observers get a single
            // notification.
            Vector3 scale = GetScale();
            float fSize = m_SpawnInfo.GetSize().z;
            float ratio = (size.z / fSize);
            scale.z = ratio;

            fSize = m_SpawnInfo.GetSize().x;
            ratio = (size.x / fSize);
            scale.x = ratio;

            ratio = (size.y - GetOtherSizeY()) / GetBodySizeY();
            scale.y = ratio;
            SetScale(scale);
        }
        #endregion

        public override void SetScale(Vector3 vScale)
        {
            // The spawn info holds the scale that GetScale and UpdatePillarPosition read, so it is
            // stored before the children change.
            m_SpawnInfo.SetScale(vScale);

            int nCount = 0;

            nCount = m_lstObjBody.Count;
            for (int i = 0; i < nCount; i++)
            {
                m_lstObjBody[i].transform.localScale = vScale;
            }

            nCount = m_lstObjHeader.Count;
            for (int i = 0; i < nCount; i++)
            {
                // Header and footer take x and z from the new scale but keep their own y, so their
                // height stays fixed.
                var v3Orig = m_lstObjHeader[i].transform.localScale;
                m_lstObjHeader[i].transform.localScale = new Vector3(vScale.x, v3Orig.y, vScale.z);
            }

            nCount = m_lstObjFooter.Count;
            for (int i = 0; i < nCount; i++)
            {
                var v3Orig = m_lstObjFooter[i].transform.localScale;
                m_lstObjFooter[i].transform.localScale = new Vector3(vScale.x, v3Orig.y, vScale.z);
            }

            // Re-stacks the parts before observers are told.
            OnScaleChanged();
            this.Notify(new PillarPropertyChanged());
        }

        public void SetPos(Vector2 vPos)
        {
            // Keeps the current height and moves only on the ground plane.
            float y = GetPosition().y;
            Vector3 vPos3 = CGMath.Vector2ToVector3(vPos, y);
            SetPosition(vPos3);
        }

        public override Vector3 GetScale()
        {
            return m_SpawnInfo.GetScale();
        }

        private void UpdatePillarPosition()
        {
            Vector3 vScale = m_SpawnInfo.GetScale();

            // The body sits on top of the footer, and the header sits on the body's scaled height:
            // a footer of 0.1, a body of 2.561 and a scale.y of 1.093 put the header at about 2.9.
            // Raw bounds are used here, without the GetBodySizeY fallback.
            float fFooterSizeY = m_FooterBound.extents.y * 2.0f;
            for (int i = 0; i < m_lstObjBody.Count; i++)
            {
                m_lstObjBody[i].transform.localPosition = new Vector3(0, fFooterSizeY, 0f);
            }

            float fBodySizeY = fFooterSizeY + m_BodyBound.extents.y * 2.0f * vScale.y;
            for (int i = 0; i < m_lstObjHeader.Count; i++)
            {
                m_lstObjHeader[i].transform.localPosition = new Vector3(0, fBodySizeY, 0f);
            }
        }

        protected override void OnScaleChanged()
        {
            UpdatePillarPosition();
        }
    }

}
