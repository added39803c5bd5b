/*
 * Models a rectangular flue on a floor. It holds a 2D centre, a width and depth, a rotation angle
 * and a height taken from the owning floor, plus per-face materials matched by face normal. Each
 * change of position, size or angle goes through UpdateFlueInfo, which rebuilds the four rotated
 * corner points, refills the CSG brush from them and asks the House to recreate. While the CSG
 * model builds polygons from the brush it calls OnPolygonCreate, which applies a stored face
 * material or records a new face; ChangeMaterialPure and AddFace edit that same face list.
 */
using UnityEngine;
using MinoLix.Tool;
using MinoLix.DataMgr;

using System.Collections.Generic;
using System.Linq;
using MinoLix.MathEx;
using MinoLix.Base;
using MinoLix.SceneGame;
using MinoLix.Actions;
using MinoLix.Game.HouseManager;

namespace MinoLix.Game {
    /// <summary>
    /// Sent through Notify by SetSize and SetAngle; SetvPos does not send it.
    /// </summary>
    public class FluePropertyChanged : ObservedEvent {}

    public class Flue : LogicObject {
        /// <summary>
        /// Starts 0.5 by 0.5 with depth equal to the floor height; corners and brush do not exist
        /// until a setter calls UpdateFlueInfo.
        /// </summary>
        public Flue(Floor floor) {
            SetOwner(floor);
            m_vSize = new Vector3(0.5f, 0.5f, floor.GetHeight());      
        }

        public float GetStartHeight()
        {
            return GetOwner<Floor>().GetStartHeight();
        }

        public List<Vector2> FluePoints {
            get { return m_vPoints; }
        }

        /// <summary>
        /// A face whose normal matches within GetFaceInfo's tolerance is overwritten in place, so
        /// this method never adds a second entry for the same normal.
        /// </summary>
        public void AddFace(Vector3 vNormal, EmMaterial material) {
            FaceInfo face = GetFaceInfo(vNormal);
            if (face != null) {
                face.m_Material = material;
                face.m_bMapped = true;
                return;
            }

            FaceInfo add_info = new FaceInfo();
            add_info.m_vNormal = vNormal;
            add_info.m_Material = material;
            add_info.m_bMapped = true;
            m_Faces.Add(add_info);
        }


        /// <summary>
        /// Reads Location, Size and Angle, and stops at the first missing one by deleting the flue
        /// and returning false. Location is read as 3D and cut to 2D; the height comes from the
        /// floor again later.
        /// </summary>
        public override bool SerializeIn(System.Xml.XmlDocument doc, System.Xml.XmlNode parent)
        {
            Vector3 vPos = Vector3.zero;
            if (!XmlWrapper.GetVector3(parent, "Location", out vPos)) {
                Debug.LogWarning("Flue.SerializeIn] Invalid location!");
                DeleteMe();
                return false;
            }
            m_vPos = CGMath.Vector3ToVector2(vPos);

            Vector3 vSize = Vector3.one;
            if (!XmlWrapper.GetVector3(parent, "Size", out vSize)) {
                Debug.LogWarning("[Flue.SerializeIn] Invalid size!");
                DeleteMe();
                return false;
            }
            m_vSize = vSize;

            float fAngle = 0;
            if (!XmlWrapper.GetFloat(parent, "Angle", out fAngle)) {
                Debug.LogWarning("[Flue.SerializeIn] Invalid angle!");
                DeleteMe();
                return false;
            }
            m_fAngle = fAngle;

            System.Xml.XmlNode nodeFaces = parent.SelectSingleNode("Faces");
            if (nodeFaces != null) {
                System.Xml.XmlNodeList nodeList = nodeFaces.SelectNodes("Face");
                if (nodeList != null) {
                    // The face list is replaced only when a Faces node with a Face list exists;
                    // otherwise the faces already held stay.
                    m_Faces.Clear();
                    foreach (System.Xml.XmlNode node in nodeList) {
                        FaceInfo info = new FaceInfo();
                        info.SerializeIn(doc, node);

                        // A face whose normal matches one already read is dropped, so the first
                        // occurrence of each normal wins.
                        FaceInfo map_info = GetFaceInfo(info.m_vNormal);
                        if (map_info != null) {
                            info.m_bMapped = true;
                        } else {
                            info.m_bMapped = true;
                            m_Faces.Add(info);
                        }
                    }
                }
            }
            // Rebuilds corners and brush; there the z of Size is replaced by the floor height
            // whenever an owner floor exists.
            UpdateFlueInfo();
            return true;
        }

        public override void SerializeOut(System.Xml.XmlDocument doc, System.Xml.XmlNode parent)
        {
            XmlWrapper.CreateAttribute(doc, parent, "name", m_strName.ToString());

            Floor owner = GetOwner<Floor>();
            string ownerName = owner != null ? owner.GetName() : "";
            XmlWrapper.CreateNode(doc, parent, "owner", ownerName);

            // Location is written with the floor start height as z, which SerializeIn discards.
            XmlWrapper.CreateVector3Node(doc, parent, "Location", Get3DPos());
            XmlWrapper.CreateVector3Node(doc, parent, "Size", m_vSize);
            XmlWrapper.CreateNode(doc, parent, "Angle", m_fAngle.ToString());

            System.Xml.XmlNode nodeFaces = XmlWrapper.CreateSubNode(doc, parent, "Faces");
            for (int idx = 0; idx < m_Faces.Count; ++idx) {
                System.Xml.XmlNode nodeFace = XmlWrapper.CreateSubNode(doc, nodeFaces, "Face");
                m_Faces[idx].SerializeOut(doc, nodeFace);
            }
        }

        /// <summary>
        /// The brush is removed by its stored name, and the House recreated, only if UpdateFlueInfo
        /// ever built it.
        /// </summary>
        public override void DeleteMe()
        {
            base.DeleteMe();
            if (m_BrushData != null) {
                CsgModelFactory.Get("HouseBspToWall").RemoveBrush(m_BrushData.name);
                Sington<House>.Instance().MarkRecreate();
            }
        }

        public bool IsValid {
            get { return m_isInvalid; }
            set { m_isInvalid = value; }
        }

        public BrushData GetBrushData() { return m_BrushData; }
        /// <summary>
        /// Uses the rotated corners from the last UpdateFlueInfo call.
        /// </summary>
        public bool HitTest2D(Vector2 vPos) {
            if (CGMath.IsPointInPolygonByScanline(vPos, m_vPoints)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Cleared flags are set again by OnPolygonCreate for each face it meets during the next
        /// rebuild.
        /// </summary>
        protected void ResetFaces() {
            for (int idx = 0; idx < m_Faces.Count; ++idx) {
                m_Faces[idx].m_bMapped = false;
            }
        }

        public FaceInfo GetFaceInfo(Vector3 vNormal) {
            List<FaceInfo> infos = m_Faces.Where((FaceInfo info) => {
                return CGMath.IsZeroVector(vNormal - info.m_vNormal, 1e-4f);
            }).ToList();
            
            if (infos != null && infos.Count > 0) {
                return infos[0];
            }
            return null;
        }

        /// <summary>
        /// Rejects an empty material or data that is not a FlagPolygon, then updates the one face
        /// whose normal matches the polygon. If none matches, the CSG model is left untouched. It
        /// marks the house dirty instead of recreating it.
        /// </summary>
        protected override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            if (mat.IsEmpty()) {
                Debug.LogWarning("[WindoorBase] change material failed");
                return; 
            }

            PolygonFlag flag;
            FlagPolygon polygon = data as FlagPolygon;
            if (polygon != null) {
                flag = polygon.PolyFlag;
            } else {
                Debug.LogError("[WindoorBase] change material failed! data isn't FlagPolygon");
                return;
            }
            
            Vector3 vNormal = polygon.GetNormal();
            FaceInfo info = m_Faces.Find((FaceInfo test) => {
                return CGMath.IsZeroVector(vNormal - test.m_vNormal, 1e-4f);
            });
            if (info == null) {
                return;
            }

            info.m_Material = mat;
            info.m_bMapped = true;

            CsgModelFactory.Get("HouseBspToWall").ChangeMaterial(
                this, flag, mat
            );
            Sington<House>.Instance().MarkDirty(true);
        }

        public Vector2 Get2DPos() { return m_vPos; }
        public Vector3 Get3DPos() { return CGMath.Vector2ToVector3(m_vPos, GetStartHeight()); }
        public void SetvPos(Vector2 vPos) { 
            m_vPos = vPos;
            UpdateFlueInfo();
        }
        public void SetSize(Vector2 vRect) {
            m_vSize = new Vector3(vRect.x, vRect.y, m_vSize.z);
            UpdateFlueInfo();
            Notify(new FluePropertyChanged());
        }
        public void SetAngle(float angle) {
            m_fAngle = angle;
            UpdateFlueInfo();
            Notify(new FluePropertyChanged());
        }
        
        public float GetAngle() { return m_fAngle; }
        public Vector2 GetSize() { return new Vector2(m_vSize.x, m_vSize.y); }
        /// <summary>
        /// For size 0.5 by 0.5 at (2,3), the corners are (1.75,3.25), (1.75,2.75), (2.25,2.75),
        /// (2.25,3.25): top-left, bottom-left, bottom-right, top-right. They are then rotated about
        /// the centre by m_fAngle.
        /// </summary>
        public void UpdateFlueInfo() {
            float width = m_vSize.x / 2.0f, height = m_vSize.y /2.0f;

            m_vPoints.Clear();
            m_vPoints.Add(m_vPos + new Vector2(-width, height));
            m_vPoints.Add(m_vPos + new Vector2(-width, -height));
            m_vPoints.Add(m_vPos + new Vector2(width, -height));
            m_vPoints.Add(m_vPos + new Vector2(width, height));

            m_vPoints = CGMath.RotateVectors(m_vPoints, m_vPos, m_fAngle);

            // The brush is refilled before MarkRecreate, so the recreated house sees the new
            // corners.
            InitBrushData();
            MinoLix.Game.HouseManager.House.Instance().MarkRecreate();
        }

        /// <summary>
        /// Creates the brush once, flagged Flue and wired to OnPolygonCreate. On every call it
        /// refills the face points from the corners at 0.004 above the floor start height and sets
        /// the thickness to the depth.
        /// </summary>
        private void InitBrushData()
        {
            ResetFaces();
            if (m_BrushData == null) {
                m_BrushData = new BrushData();
                m_BrushData.name = "csg_" + GetName();
                m_BrushData.m_cbOnCreate = OnPolygonCreate;
                m_BrushData.m_objOwner = this;
                m_BrushData.m_eFlag = BrushFlag.Flue;
            }
            m_BrushData.m_FacePoints.Clear();

            for (int idx = 0; idx < m_vPoints.Count; ++idx) {
                    m_BrushData.m_FacePoints.Add(
                        CGMath.Vector2ToVector3(m_vPoints[idx], GetStartHeight() + 0.004f)
                    );
            }
            m_BrushData.m_Material = m_Material == null ? 
                DefaultProperty.WALL_MATERIAL : m_Material; 
            
            Floor curFloor = GetOwner<Floor>();
            if (curFloor != null) {
                // Depth is reset from the current floor height on every rebuild, replacing a z
                // loaded from XML or set by the constructor.
                m_vSize.z = curFloor.GetHeight() - 0.003f;
            }
            m_BrushData.m_fThickness = m_vSize.z;
            m_BrushData.m_eCsgMode = Sellelia.SabreCSG.CSGMode.Add;
        }
        
        /// <summary>
        /// Called for each polygon built from this brush. It flags the polygon as a flue and gives
        /// it the stored material for its normal, or else records the polygon's own material as a
        /// new face. It returns this flue as the polygon's owner.
        /// </summary>
        private LogicObject OnPolygonCreate(BrushData inst, FlagPolygon polygon) {
            polygon.PolyFlag = PolygonFlag.Flue;            
            Vector3 vNormal = polygon.GetNormal();


            FaceInfo face = GetFaceInfo(vNormal);
            if (face != null) {
                polygon.SetMaterial(face.m_Material);
                face.m_bMapped = true;
            } else {
                AddFace(vNormal, polygon.Material);
            }
            return this;
        }

        protected BrushData m_BrushData;

        private float m_fAngle;
        private Vector3 m_vSize = Vector3.zero;
        private Vector2 m_vPos = Vector2.zero;
        private List<Vector2>  m_vPoints = new List<Vector2>();
        /// <summary>
        /// Backing field of IsValid; FlueOperation sets it from its overlap check.
        /// </summary>
        private bool m_isInvalid = true;

        protected EmMaterial m_Material = DefaultProperty.WALL_MATERIAL;
        protected List<FaceInfo> m_Faces = new List<FaceInfo>();
    }
}
