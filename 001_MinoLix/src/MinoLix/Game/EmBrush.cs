/*
 * BrushData carries the inputs for building a thick-surface brush, plus the callback EmBrush calls
 * for each polygon it wraps. FlagPolygon pairs one CSG polygon with its owning model, its brush, a
 * related logic object, a flag, a material and the CSG mode. EmBrush wraps its raw polygons into
 * FlagPolygons, groups them by the logic object the callback returns, and filters the ones that
 * rays may hit. BrushModel gathers that filtered set for its hitable caches and applies material
 * changes to FlagPolygons it has queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Sellelia.SabreCSG;

using UnityEngine;

namespace MinoLix.Game
{
    public class BrushData
    {
        public string name = "";

        public List<Vector3> m_FacePoints = new List<Vector3>();
        public float m_fThickness = 1f;
        public Vector2 m_v2Normals = Vector2.zero;
        public bool m_bSetSideUV = true;
        public Vector3 m_vV = Vector3.zero;
        public Vector3 m_vU = Vector3.zero;
        public Vector3 m_vBase = Vector3.zero;

        public CSGMode m_eCsgMode;
        public EmMaterial m_Material;
        public Vector2 m_uvScale = Vector2.one;
        public LogicObject m_objOwner;
        public BrushFlag m_eFlag;
        public List<float> m_UVBasePointDistance;
        public bool m_bUseUV;
        public Quaternion m_uvQua;

        /// <summary>
        /// Called once per polygon in EmBrush.SetPolygons; a non-null return becomes that polygon's
        /// related object.
        /// </summary>
        public OnPolygonCreate m_cbOnCreate = null;
        public delegate LogicObject OnPolygonCreate(BrushData inst, FlagPolygon polygon);
    }

    public class FlagPolygon : ICoroutineTool
    {
        // in
        Polygon m_Polygon;
        BrushModel m_Owner;

        // out, usual never set
        LogicObject m_objRelated;
        EmBrush m_Brush;
        PolygonFlag m_eFlag = PolygonFlag.None;
        EmMaterial m_Material;
        CSGMode m_eCSGMode;

        public BrushModel Owner { get { return m_Owner; } private set { m_Owner = value; } }

        public Polygon Polygon { get { return m_Polygon; } set { m_Polygon = value; } }

        public LogicObject ObjRelated { get { return m_objRelated; } set { m_objRelated = value; } }

        public EmBrush Brush { get { return m_Brush; } set { m_Brush = value; } }

        public PolygonFlag PolyFlag { get { return m_eFlag; } set { m_eFlag = value; } }

        public EmMaterial Material { get { return m_Material; } set { m_Material = value; } }

        public CSGMode CsgMode { get { return m_eCSGMode; } set { m_eCSGMode = value; } }

        public FlagPolygon(Polygon polygon, BrushModel model, PolygonFlag eFlag, EmMaterial material, CSGMode mode)
        {
            Polygon = polygon;
            Owner = model;
            PolyFlag = eFlag;
            Material = material;
            CsgMode = mode;
        }

        /// <summary>
        /// Returns -1 when no polygon is attached.
        /// </summary>
        public int GetUniqueId()
        {
            if (null == Polygon)
            {
                return -1;
            }
            return Polygon.UniqueIndex;
        }
        public Vector3 GetNormal()
        {
            if (null != Polygon)
            {
                // A subtractive brush flips the face, so the plane normal is negated; for example
                // (0,1,0) becomes (0,-1,0).
                return Polygon.Plane.normal * (CsgMode == CSGMode.Subtract ? -1 : 1);
            }
            return Vector3.zero;
        }
        public Material GetMaterial()
        {
            if (null != Material)
            {
                return Material.material;
            }
            return null;
        }
        public void SetMaterial(EmMaterial material)
        {
            Material = material;
            Polygon.Material = material.material;
        }
        public bool IsPositive(Vector3 vPoint)
        {
            if (null != Polygon)
            {
                bool bIsPositive = Polygon.Plane.GetSide(vPoint);

                // The side test is inverted for subtractive brushes, for the same reason as the
                // flipped normal.
                return CsgMode == CSGMode.Subtract ? !bIsPositive : bIsPositive;
            }
            return false;
        }

        /// <summary>
        /// Runs the routine on the owning model's MonoBehaviour; it returns null when there is no
        /// owner.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (Owner != null)
            {
                return Owner.StartCoroutine(routine);
            }
            return null;
        }

        

        public static bool IsTemporaryMaterial(Material material)
        {
            // Matches by name prefix, so material instances whose names have a suffix appended (as
            // Unity does for instantiated materials) still count as temporary.
            return material == null ? false : material.name.StartsWith(DefaultProperty.TRANS_MATERIAL.name) || material.name.StartsWith(DefaultProperty.FULL_TRANS_MATERIAL.name)
                || material.name.StartsWith(DefaultProperty.BSP_COVER_MATEIRAL.material.name);
        }
        /// <summary>
        /// Only delegates to the related logic object; with no related object or no material it
        /// returns false and nothing changes.
        /// </summary>
        public bool ChangeMaterial(EmMaterial mat, System.Object data = null)
        {
            if (mat == null || ObjRelated == null)
            {
                return false;
            }
            return ObjRelated.ChangeMaterial(mat, this);
        }
    }

    public class EmBrush : PrimitiveBrush
    {
        /// <summary>
        /// Groups wrapped polygons by the logic object returned from the create callback; filled
        /// only in SetPolygons.
        /// </summary>
        Dictionary<LogicObject, List<FlagPolygon>> m_mapPolygons = new Dictionary<LogicObject, List<FlagPolygon>>();
        List<FlagPolygon> m_FlagPolygons = new List<FlagPolygon>();

        public LogicObject Owner { get { return m_BrushData.m_objOwner; } }

        public BrushFlag BrushFlag { get { return m_BrushData.m_eFlag; } }

        public BrushData BrushData
        {
            get
            {
                return m_BrushData;
            }

            set
            {
                m_BrushData = value;
            }
        }

        public List<FlagPolygon> FlagPolygons
        {
            get
            {
                return m_FlagPolygons;
            }
        }

        /// <summary>
        /// A key that is not present yields a new empty list, so adding to it registers nothing.
        /// </summary>
        public List<FlagPolygon> this[LogicObject key]
        {
            get
            {
                List<FlagPolygon> arr = null;
                if (m_mapPolygons.TryGetValue(key, out arr))
                {
                    return arr;
                }
                return new List<FlagPolygon>();
            }
        }

        /// <summary>
        /// Filters on every call and returns a new list.
        /// </summary>
        public List<FlagPolygon> this[PolygonFlag eFlag]
        {
            get
            {
                return m_FlagPolygons.Where(poly => poly != null && poly.PolyFlag == eFlag).ToList();
            }
        }

        BrushData m_BrushData = new BrushData();

        /// <summary>
        /// Wraps each raw polygon and appends it; nothing is cleared, so repeated calls add to the
        /// existing lists. Throws when rawPolys is null or BrushFlag is still zero. The related
        /// object and the initial material change are set only when a create callback exists.
        /// </summary>
        public void SetPolygons(BrushModel model, List<Sellelia.SabreCSG.Polygon> rawPolys)
        {
            if (rawPolys == null || 0 == BrushFlag)
            {
                throw new ArgumentException("调用SetPolygons前必须设置BrushFlag");
            }

            for (int i = 0; i < rawPolys.Count; i++)
            {
                FlagPolygon flagPolygon = new FlagPolygon(rawPolys[i], model, PolygonFlag.None, BrushData.m_Material, BrushData.m_eCsgMode);
                flagPolygon.Brush = this;

                // on create
                if (BrushData.m_cbOnCreate != null)
                {
                    LogicObject source = BrushData.m_cbOnCreate(BrushData, flagPolygon);
                    // 管理表
                    if (null != source)
                    {
                        flagPolygon.ObjRelated = source;
                        if (!m_mapPolygons.ContainsKey(source))
                        {
                            m_mapPolygons[source] = new List<FlagPolygon>();
                        }
                        m_mapPolygons[source].Add(flagPolygon);
                    }

                    if (flagPolygon.Material != null)
                    {
                        // Succeeds only when the callback returned a related object, because
                        // ChangeMaterial needs one.
                        flagPolygon.ChangeMaterial(flagPolygon.Material);
                    }
                }

                m_FlagPolygons.Add(flagPolygon);
            }
        }

        // 获得可以射线碰撞的面
        public List<FlagPolygon> GetHitablePolygons()
        {
            // Inactive or disabled brushes contribute no hitable faces.
            if (!isActiveAndEnabled) { return new List<FlagPolygon>(); }

            // 有绑定关系 && 不为透明材质
            return m_FlagPolygons.Where(flagPoly => flagPoly != null && flagPoly.PolyFlag != PolygonFlag.None && flagPoly.ObjRelated != null && flagPoly.Polygon != null && flagPoly.Polygon.Material != DefaultProperty.TRANS_MATERIAL &&
                flagPoly.Polygon.Material != DefaultProperty.FULL_TRANS_MATERIAL &&
                !flagPoly.Polygon.UserExcludeFromFinal).ToList();
        }
    }
}
