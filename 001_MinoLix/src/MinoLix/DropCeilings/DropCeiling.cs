/*
 * Models a drop ceiling attached to a room. CeilingData holds the glass thickness, an optional
 * edge, an optional lamp strip and the materials for each polygon. DropCeiling reaches that data
 * through its SimpleDropCeiling, which also holds the brush and the lamp-strip outline.
 * UpdateBrush must run after the inner polygon is set: it destroys the old resources,
 * re-initialises the data from the polygon and rebuilds. On failure it removes the ceiling from
 * its room. SerializeOut and SerializeIn save and load the ceiling by the room's index on the
 * current floor and the ring's index in that room's drop-ceiling layer, so rooms and rings must
 * already exist in the same order when loading.
 */
using MinoLix;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.Modeling;
using MinoLix.OM;
using MinoLix.Tool;
using MinoLix.UndoRedo;
using MinoLix.UndoRedo.Base;
using PritaDex.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml;
using MinoLix.DataMgr;
using MinoLix.DescribeMgr;
using MinoLix.UIMgr;
namespace MinoLix.DropCeilings
{
    public struct CeilingEdgeData
    {
        public float Width { get; set; }
    }
    public struct CeilingLampStripData
    {
        public float Width { get; set; }
        public float LampWidth { get; set; }
        public float LampHeight { get; set; }
    }

    public struct LampTroughData
    {
        public Vector2[] Points { get; set; }
        public float LightHeight { get; set; }
        public Vector3 Normal { get; set; }
        public float LightTroughHeight { get; set; }
    }

    /// <summary>
    /// Per-ceiling parameters held by SimpleDropCeiling and edited through DropCeiling.
    /// </summary>
    public class CeilingData
    {
        private float m_thickness;    //吊顶厚度-此处指玻璃实体厚度
        public float Thickness
        {
            // Reading clamps and stores the value, so a stored thickness below MIN_BRUSH_HEIGHT is
            // raised to it on the first read and stays raised.
            get
            {
                if(m_thickness < DefaultProperty.MIN_BRUSH_HEIGHT)
                {
                    m_thickness = DefaultProperty.MIN_BRUSH_HEIGHT;
                }
                return m_thickness;
            }
            set
            {
                m_thickness = value;
            }
        }

        /// <summary>
        /// Null means the ceiling has no edge; SerializeOut writes an "edge" node only when this is
        /// set.
        /// </summary>
        private CeilingEdgeData? m_edgeData;        //挡边数据
        public CeilingEdgeData? EdgeData
        {
            get
            {
                return m_edgeData;
            }
            set
            {
                m_edgeData = value;
            }
        }

        /// <summary>
        /// Null means no lamp strip; DropCeiling.IsAttachLamp is true exactly when this is set.
        /// </summary>
        private CeilingLampStripData? m_lampStripData;      //灯带数据
        public CeilingLampStripData? LampStripData
        {
            get
            {
                return m_lampStripData;
            }
            set
            {
                m_lampStripData = value;
            }
        }
        /// <summary>
        /// One material per polygon flag; SerializeOut uses each flag's name as the XML element
        /// name and SerializeIn parses it back with Enum.Parse.
        /// </summary>
        private Dictionary<PolygonFlag, EmMaterial> m_polyMats = new Dictionary<PolygonFlag, EmMaterial>();
        public Dictionary<PolygonFlag,EmMaterial> PolyMaterials
        {
            get
            {
                return m_polyMats;
            }
            private set
            {
                m_polyMats = value;
            }
        }
    }

    /// <summary>
    /// A room's drop ceiling; the owner and the attached room are the same room, and all shape data
    /// lives in the SimpleDropCeiling.
    /// </summary>
    public class DropCeiling : BaseArea
    {
        #region 基础数据

        //所依附的房间
        protected Room m_attachRoom;
        public Room AttachRoom
        {
            get
            {
                return m_attachRoom;
            }
        }

        //简易吊顶对象
        private SimpleDropCeiling m_simpleCeiling;
        public SimpleDropCeiling SimpleCeiling
        {
            get
            {
                return m_simpleCeiling;
            }
            set
            {
                m_simpleCeiling = value;
            }
        }

        //记录所依附房间的吊顶环索引，序列化时方便重构环
        protected int m_ringIndex = -1;
        public int RingIndex
        {
            get
            {
                return m_ringIndex;
            }
            set
            {
                m_ringIndex = value;
            }
        }
        /// <summary>
        /// Builds a new ceiling from the source's room, simple ceiling, inner polygon and ring
        /// fields without building new ones. Unlike the Room constructor, it does not register the
        /// copy with CeilingManager.
        /// </summary>
        public static DropCeiling CopyDropCeiling(DropCeiling dropCeiling)
        {
            DropCeiling copyDropCeiling = new DropCeiling
            {
                m_Owner = dropCeiling.AttachRoom,
                m_attachRoom = dropCeiling.AttachRoom,
                m_simpleCeiling = dropCeiling.SimpleCeiling,
                m_InnerPoly = dropCeiling.m_InnerPoly,
                RingIndex = dropCeiling.RingIndex,
                m_ReleatedRing = dropCeiling.m_ReleatedRing
            };
            return copyDropCeiling;
        }

        private Vector3 uvBase = Vector3.zero;
        private Vector2 m_vec2Pos = Vector2.zero;
        #endregion

        #region 结构化数据

        /// <summary>
        /// Leaves the simple ceiling null. SerializeIn and anything that reads Data need
        /// SimpleCeiling assigned first.
        /// </summary>
        public DropCeiling()
        { }

        /// <summary>
        /// Registers the new ceiling with the CeilingManager singleton as part of construction.
        /// </summary>
        public DropCeiling(Room attachRoom)
        {
            m_Owner = attachRoom;
            m_attachRoom = attachRoom;
            m_simpleCeiling = new SimpleDropCeiling();
            
            //存入吊顶层以方便管理
            Sington<CeilingManager>.Instance().AddCeiling(this);
		}

        #endregion

        #region 与笔刷有关

        //简易吊顶对象的函数统一封装
        public BrushManager GetBrushManager()
        {
            return m_simpleCeiling.GetBrushManager();
        }
        /// <summary>
        /// Delegates to the simple ceiling, so the thickness, lamp and edge settings belong to that
        /// object and not to this wrapper.
        /// </summary>
        public CeilingData Data
        {
            get
            {
                return m_simpleCeiling.Data;
            }
        }
        //获取灯槽数据
        public List<LampTroughData> GetLampTroughData()
        {
            // Builds one quad for each edge of the closed lamp-strip outline; with no outline the
            // list is empty. When an outline exists, LampStripData must be set, because .Value is
            // read.
            List<LampTroughData> lampTroughList = new List<LampTroughData>();

            if(m_simpleCeiling.LampStripPoly != null)
            {
                List<Vector2> lampTrough2Ds = m_simpleCeiling.LampStripPoly;
                Floor floor = Sington<House>.Instance().GetCurrentFloor();
                float lampTroughWidth = this.Data.LampStripData.Value.LampWidth;    //灯槽宽度
                // Worked example: floor start 0, floor height 2.8, thickness 0.1 and lamp height
                // 0.08 give 0 + 2.8 - 0.1 + 0.04 = 2.74. Heights come from the house's current
                // floor.
                float lightHeight = floor.GetStartHeight() + floor.GetHeight() - Data.Thickness + Data.LampStripData.Value.LampHeight * 0.5f;    //灯槽内灯体位置

                for (int i = 0; i < lampTrough2Ds.Count; i++)
                {
                    List<Vector2> points = new List<Vector2>();
                    // The modulo joins the last point back to the first, so n points give n quads.
                    Vector2 a = lampTrough2Ds[(i + 0) % lampTrough2Ds.Count];
                    Vector2 b = lampTrough2Ds[(i + 1) % lampTrough2Ds.Count];
                    // Edge a→b is moved by CGMath.VectorNormal(a - b) scaled by the lamp width
                    // (default 0.16) to form the far side, c to d.
                    Vector2 vtrans = CGMath.VectorNormal(a - b) * lampTroughWidth;

                    Vector2 c = a + vtrans;
                    Vector2 d = b + vtrans;
                    points.Add(a);
                    points.Add(b);
                    points.Add(d);
                    points.Add(c);
                
                    // Quads are stored clockwise, whatever the outline's direction.
                    if(!CGMath.IsPolygonInClockOrder(points))
                    {
                        points.Reverse();
                    }

                    LampTroughData data = new LampTroughData
                    {
                        Points = points.ToArray(),
                        LightHeight = lightHeight,
                        Normal = Vector3.up,
                        LightTroughHeight = Thickness * 1000f,
                    };

                    lampTroughList.Add(data);
                }
            }

            return lampTroughList;
        }

        public int GetRingIndex()
        {
            // Searches the room's drop-ceiling closed rings with Equals. A hit is cached in
            // m_ringIndex. A null list or no match returns -1 and leaves the cached index
            // unchanged.
            List<Ring> rings = m_attachRoom.GetDropCeilsLayer().GetLayerClosedRingList();
            if (rings == null)
            {
                return -1;
            }
            for (int i = 0; i < rings.Count; ++i)
            {
                if (rings[i].Equals(m_ReleatedRing))
                {
                    m_ringIndex = i;
                    return i;
                }
            }
            return -1;
        }


        public float Thickness
        {
            get
            {
                return Data.Thickness;
            }
            set
            {
                //如果有灯带，则厚度不小于灯带高度
                if(IsAttachLamp)
                {
                    float lampHeight = Data.LampStripData.Value.LampHeight + 0.01f;
                    if(value < lampHeight)
                    {
                        value = lampHeight;
                    }
                }
                
                Data.Thickness = value;
            }
        }
        public bool IsAttachLamp
        {
            get
            {
                return Data.LampStripData != null;
            }
            // Setting the current state again does nothing. Turning it off drops the strip but
            // keeps the thickness; the edge data is never touched.
            set
            {
                if(Data.LampStripData == null && value == true)
                {
                    // Default strip: width 0.2, lamp width 0.16, lamp height 0.08.
                    CeilingLampStripData lampStripData = new CeilingLampStripData
                    {
                        Width = 0.2f,
                        LampWidth = 0.16f,
                        LampHeight = 0.08f,
                    };

                    float lampHeight = lampStripData.LampHeight + 0.01f;
                    // Raises the thickness before the strip is stored, so the Thickness setter
                    // sees no lamp here and applies just this 0.09 floor.
                    if (Thickness < lampHeight)
                    {
                        Thickness = lampHeight;
                    }

                    Data.LampStripData = lampStripData;
                }
                else if(Data.LampStripData != null && value == false)
                {
                    Data.LampStripData = null;
                }
            }
        }



        //初始化吊顶数据
        public override void Init(Ring ring)
        {
            base.Init(ring);

            ring.GetVertexArray();
        }

        //通用初始化模型操作
        public void UpdateBrush()
        {
            //先销毁资源
            Destroy();

            //更新画笔数据
            m_simpleCeiling.InitData(m_InnerPoly);

            //移除标签
            Sington<DescribeManager>.Instance().ClearDropCeilingDescribe();
            Sington<DropCeilDescribrMgr>.Instance().Clear();

            // If the rebuild fails, the room deletes this ceiling and the user is told the invalid
            // part will be removed.
            if (!m_simpleCeiling.UpdateBrush())
            {
                AttachRoom.DeleteDropCeil(this);

                Sington<UIHelper>.Instance().LogMessage("吊顶创建失败，将移除无效部分...", HUD.MessageColor.Black);
            }
        }

        public void Destroy()
        {
            // The simple ceiling can be null when the parameterless constructor was used.
            if (m_simpleCeiling != null)
            {
                m_simpleCeiling.Destroy();
            }
        }


        public bool IsPointInDropCeil(Vector2 vPos, float fEpsilon = 0.0001f)
        {
            // With no polygon, no point is inside.
            if (m_InnerPoly == null)
            {
                return false;
            }

            // The point must lie inside every outer contour and outside every hole. With zero
            // contours, the loop is skipped and the point counts as inside.
            for (int i = 0; i < m_InnerPoly.NofContours; ++i)
            {
                Vector2[] contour_i = m_InnerPoly.GetContour(i);
                if (m_InnerPoly.ContourIsHole[i])
                {
                    if (CGMath.IsPointInPolygonByScanline(vPos, contour_i.ToList()))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!CGMath.IsPointInPolygonByScanline(vPos, contour_i.ToList()))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion

        #region 序列化
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            //保存版本
            XmlWrapper.CreateNode(doc, parent, "version", "1.0.0");
            XmlWrapper.CreateNode(doc, parent, "type", GetType().GetPureTypeName());
            XmlWrapper.CreateNode(doc, parent, "name", null);

            XmlNode shapeNode = doc.CreateNode(XmlNodeType.Element, "shape", null);
            XmlWrapper.CreateAttribute(doc, shapeNode, "type", "layer");
            parent.AppendChild(shapeNode);

            // Reads through CeilingData.Thickness, so the written value is already raised to
            // MIN_BRUSH_HEIGHT.
            XmlWrapper.CreateNode(doc, shapeNode, "thickness", this.Data.Thickness.ToString());

            //灯槽数据序列化
            if(this.Data.LampStripData != null)
            {
                CeilingLampStripData lampStripData = this.Data.LampStripData.Value;
                XmlNode lampStripNode = doc.CreateNode(XmlNodeType.Element, "lampstrip", null);
                shapeNode.AppendChild(lampStripNode);

                XmlWrapper.CreateNode(doc, lampStripNode, "width", lampStripData.Width.ToString());
                XmlWrapper.CreateNode(doc, lampStripNode, "lampWidth", lampStripData.LampWidth.ToString());
                XmlWrapper.CreateNode(doc, lampStripNode, "lampHeight", lampStripData.LampHeight.ToString());
            }

            //遮盖维数据序列化
            if(this.Data.EdgeData != null)
            {
                XmlNode edgeNode = doc.CreateNode(XmlNodeType.Element, "edge", null);
                shapeNode.AppendChild(edgeNode);

                XmlWrapper.CreateNode(doc, edgeNode, "width", this.Data.EdgeData.Value.Width.ToString());
            }

            XmlNode ringNode = doc.CreateNode(XmlNodeType.Element, "ring", null);
            parent.AppendChild(ringNode);
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            XmlWrapper.CreateNode(doc, ringNode, "ownerType", typeof(Room).GetPureTypeName());
            // IndexOf returns -1 when the room is not on the current floor.
            XmlWrapper.CreateNode(doc, ringNode, "ownerIndex", floor.GetRooms().IndexOf(m_attachRoom).ToString());
            // GetRingIndex also refreshes the cached m_ringIndex as it writes the value.
            XmlWrapper.CreateNode(doc, ringNode, "ringIndex", GetRingIndex().ToString());

            XmlNode materialsNode = doc.CreateNode(XmlNodeType.Element, "materials", null);
            parent.AppendChild(materialsNode);
            if (this.Data.PolyMaterials.Count > 0)
            {
                // ElementAt(i) walks the dictionary's enumeration order on each pass, so keys and
                // values at the same i stay paired.
                for (int i = 0; i < this.Data.PolyMaterials.Count; i++)
                {
                    string strFlag = this.Data.PolyMaterials.Keys.ElementAt(i).ToString();
                    EmMaterial mat = this.Data.PolyMaterials.Values.ElementAt(i);
                    XmlNode childNode = doc.CreateNode(XmlNodeType.Element, strFlag, null);
                    materialsNode.AppendChild(childNode);
                    mat.SerializeOut(doc, childNode);
                };
            }


        }

        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // Returns false for a missing version or an unknown version, and also when the reader
            // throws, because the catch turns any exception into false. Fields read before the
            // exception stay set.
            XmlNode versionNode = parent.SelectSingleNode("version");
            if (versionNode == null)
            {
                return false;
            }

            bool bSuc = false;
            try
            {
                string version = versionNode.InnerText;
                if (version == "1.0.0")
                {
                    bSuc = SerializeIn_1_0_0(doc, parent);
                }
            }
            catch
            {
                return false;
            }

            return bSuc;
        }

        public bool SerializeIn_1_0_0(XmlDocument doc, XmlNode parent)
        {
            int iParam;
            //关联信息
            XmlNode ringNode = parent.SelectSingleNode("ring");
            if (ringNode == null)
                return false;
            if (ringNode.SelectSingleNode("ownerIndex") != null)
            {
                // If the text does not parse, TryParse leaves iParam at 0, so room 0 is used.
                int.TryParse(ringNode.SelectSingleNode("ownerIndex").InnerText, out iParam);
                m_attachRoom = Sington<House>.Instance().GetCurrentFloor().GetRooms()[iParam];
                // The loaded room is also handed to the DropCeilingXmlDocOperation singleton.
                Sington<DropCeilingXmlDocOperation>.Instance().SetRoom(m_attachRoom);
            }
            else
            {
                return false;
            }

            if (ringNode.SelectSingleNode("ringIndex") != null)
            {
                int.TryParse(ringNode.SelectSingleNode("ringIndex").InnerText, out iParam);
                m_ReleatedRing = m_attachRoom.GetDropCeilsLayer().GetLayerClosedRingList()[iParam];
                // Marked dirty so the ring recomputes its data after loading.
                m_ReleatedRing.MarkDirty();    //设置为脏，重新刷新环信息
            }
            else
            {
                return false;
            }

            //基本信息
            XmlNode shapeNode = parent.SelectSingleNode("shape");
            if (shapeNode == null)
                return false;

            this.Data.Thickness = float.Parse(shapeNode.SelectSingleNode("thickness").InnerText);

            //灯槽
            XmlNode lampStripNode = shapeNode.SelectSingleNode("lampstrip");
            // A lamp strip takes precedence; the edge is read only in the else branch.
            if(lampStripNode != null)
            {
                CeilingLampStripData lampStripData = new CeilingLampStripData
                {
                    Width = float.Parse(lampStripNode.SelectSingleNode("width").InnerText),
                    LampWidth = float.Parse(lampStripNode.SelectSingleNode("lampWidth").InnerText),
                    LampHeight = float.Parse(lampStripNode.SelectSingleNode("lampHeight").InnerText),
                };

                this.Data.LampStripData = lampStripData;
            }
            else
            {
                //挡边
                XmlNode edgeNode = shapeNode.SelectSingleNode("edge");
                if(edgeNode != null)
                {
                    CeilingEdgeData edgeData = new CeilingEdgeData
                    {
                        Width = float.Parse(edgeNode.SelectSingleNode("width").InnerText)
                    };
                    this.Data.EdgeData = edgeData;
                }
            }

            //材质
            XmlNodeList materialsNodes = parent.SelectSingleNode("materials").ChildNodes;
            if (materialsNodes != null && materialsNodes.Count > 0)
            {
                PolygonFlag polyFalg;
                EmMaterial mat;
                for (int i = 0; i < materialsNodes.Count; i++)
                {
                    polyFalg = (PolygonFlag)Enum.Parse(typeof(PolygonFlag), materialsNodes[i].Name);

                    mat = new EmMaterial();
                    mat.SerializeIn(materialsNodes[i].OwnerDocument, materialsNodes[i]);
                    // Materials are added to the existing dictionary; a repeated flag makes Add
                    // throw, and loading fails.
                    this.Data.PolyMaterials.Add(polyFalg, mat);
                }
            }

            return true;
        }
        #endregion

        public static bool CanMoveInDropCeiling(PolygonFlag flag)
        {
            // True only for the four flag kinds listed here; every other flag returns false.
            if(flag == PolygonFlag.SC_Ceiling || flag == PolygonFlag.DropCeiling
                || flag == PolygonFlag.SC_CoveredEdge || flag == PolygonFlag.SC_Indent)
            {
                return true;
            }
            return false;
        }
    }

}
