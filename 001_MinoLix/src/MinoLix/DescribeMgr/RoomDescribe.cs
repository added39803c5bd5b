/*
 * Builds the text labels and dimension lines of a 2D floor plan. RoomDescribe places a prefab
 * panel with a room's name, its area and a name input field. SegmentDescribe offsets a line from a
 * wall segment, builds its tick marks as colored segments for drawing, and shows the length on a
 * label. WallSegmentDescribe measures along the segment ends, along the InterStart/InterEnd
 * points, or piece by piece between windows, doors and wall holes. Geometry stays in meters and
 * becomes screen pixels only when shown, so OnRefresh has to compute positions before OnShow
 * places the panels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.DescribeMgr
{
    /*****单个房间绘制文字*****/
    public class RoomDescribe
    {
        public delegate void ChangeNameFunc(string name);
        public delegate void EditNameFunc(GameObject obj);

        private GameObject m_goInfoPanel;
        private GameObject m_goName;
        private Text m_textName;
        private GameObject m_goProportion ;
        private Text m_textAcreage ;
        private string strResourcesPath = "Prefab/UI/SubUI/";
        private GameObject m_goInputField;
        private InputField m_nameInputField;

        /// <summary>
        /// Instantiates the RoomInfoPanel prefab from Resources and finds its children Name, Area
        /// and InputField by those exact names. A missing child throws here. The input field starts
        /// hidden.
        /// </summary>
        public RoomDescribe(LogicObject obj, bool bShowName, bool bShowPortion)
        {
            m_goInfoPanel = Object.Instantiate(Resources.Load(strResourcesPath + "RoomInfoPanel", typeof(GameObject))) as GameObject;
            m_goName = m_goInfoPanel.gameObject.transform.Find("Name").gameObject;
            m_textName = m_goName.GetComponent<Text>();
            m_textName.gameObject.SetActive(bShowName);
            m_goProportion = m_goInfoPanel.gameObject.transform.Find("Area").gameObject;
            m_textAcreage = m_goProportion.GetComponent<Text>();
            m_textAcreage.gameObject.SetActive(bShowPortion);
            m_goInputField = m_goInfoPanel.gameObject.transform.Find("InputField").gameObject;
            m_goInputField.SetActive(false);
            m_nameInputField = m_goInputField.GetComponent<InputField>();
        }

        public void OnShow(bool bShow)
        {
            m_goInfoPanel.SetActive(bShow);
        }

        public void SetTextName(string name)
        {
            m_textName.text = name;
        }
        public void SetAcreage(string acreage)
        {
			// Appends the square-meter sign, so the caller passes an already formatted number.
			m_textAcreage.text = acreage + "㎡";
        }
        public void SetInputFieldText(string input)
        {
            // Writes to the Placeholder child's Text, which shows only while the field is empty.
            // The field's own value is not changed.
            m_goInputField.gameObject.transform.Find("Placeholder").GetComponent<Text>().text = input; ;
        }

        public void ShowTextName(bool bShow)
        {
            m_textName.gameObject.SetActive(bShow);
        }
        public void ShowAcreage(bool bShow)
        {
            m_textAcreage.gameObject.SetActive(bShow);
        }

        public void ShowInputField(bool bShow)
        {
            m_goInputField.SetActive(bShow);
        }

        /// <summary>
        /// IsActive is true only when the component is enabled and its GameObject is active in the
        /// hierarchy, so a hidden panel reports false even if the label itself is switched on.
        /// </summary>
        public bool IsShowTextName()
        {
            return m_textName.IsActive();
        }
        public bool IsShowAcreage()
        {
            return m_textAcreage.IsActive();
        }

        /// <summary>
        /// pos is a screen point. Subtracting the panel's world x,y turns it into the panel's local
        /// frame, and the fixed offsets stack the name 16.8 above, the area 4 below and the input
        /// field 19.2 above. For example, pos (500,300) with the panel at (400,200) puts the name
        /// at (100,116.8) and the area at (100,96).
        /// </summary>
        public void RefreshPosition(Vector2 pos)
        {
            m_textName.transform.localPosition = pos - new Vector2(m_goInfoPanel.transform.position.x, m_goInfoPanel.transform.position.y) + new Vector2(0, 16.8f);
            m_textAcreage.transform.localPosition = pos - new Vector2(m_goInfoPanel.transform.position.x, m_goInfoPanel.transform.position.y) + new Vector2(0, -4);
            m_nameInputField.transform.localPosition = pos - new Vector2(m_goInfoPanel.transform.position.x, m_goInfoPanel.transform.position.y) + new Vector2(0, 19.20f);
        }

        /// <summary>
        /// DestroyImmediate removes the panel at once, so the instance must not be shown or updated
        /// afterward.
        /// </summary>
        public void OnDestroy()
        {
            if (null != m_goInfoPanel)
            {
                Object.DestroyImmediate(m_goInfoPanel);
            }
        }
    }

    /*****单个墙体边绘制文字*****/
    public class SegmentDescribe
    {
        protected GameObject m_goObj;
        protected GameObject m_Panel;
        protected Text m_Text;
        protected InputField m_InputField;
        protected float m_fExtDis;
        /// <summary>
        /// Angle of the slanted tick marks at each end. m_fSin and m_fCos cache its sine and cosine
        /// for the rotation in Reset.
        /// </summary>
        protected const float m_fRotAngle = 45f;
        /// <summary>
        /// Ends of the dimension line in meters, already shifted off the segment. Reset sets them,
        /// and OnShow centers the label between them.
        /// </summary>
        public Vector2 m_vStart = Vector2.zero;
        public Vector2 m_vEnd = Vector2.zero;
        protected string strResourcesPath = "Prefab/UI/";
        /// <summary>
        /// Gap in meters between the segment and its dimension line; m_fExtDis is added on top.
        /// m_fSide is half the length of each tick mark.
        /// </summary>
        protected float m_fDis = 0.3f;
        protected float m_fSide = 0.07f;
        protected float m_fSin = Mathf.Sin(m_fRotAngle * Mathf.Deg2Rad);
        protected float m_fCos = Mathf.Cos(m_fRotAngle * Mathf.Deg2Rad);
        protected OM.Segment m_segment;
        protected Draw2D.DelMeterToScreen m_dlgFunc;
        /// <summary>
        /// Rebuilt on every Reset with the dimension line and its end ticks, and handed out through
        /// GetColorSegment2D for drawing.
        /// </summary>
        protected List<ColorSegment2D> colorSegs = new List<ColorSegment2D>();
        /// <summary>
        /// While true, new length text goes to the input field instead of the label, so an open
        /// edit sees updated values.
        /// </summary>
        protected bool m_bInEdit = false;
        private Color m_NormalColor = Color.cyan;
        private bool m_bShowSide = true;

        /// <summary>
        /// The prefab is created only when a segment is given; otherwise the panel, text and input
        /// field stay null.
        /// </summary>
        public SegmentDescribe(LogicObject obj, OM.Segment seg, Color col, float distance = 0.3f, Draw2D.DelMeterToScreen fucMeterToSceen = null)
        {
            m_segment = seg;
            m_dlgFunc = fucMeterToSceen;
            m_fDis = distance;
            m_NormalColor = col;
            if (null != m_segment)
            {
                m_goObj = Object.Instantiate(Resources.Load(strResourcesPath + "SegmentDescribe", typeof(GameObject))) as GameObject;
                var trans = m_goObj.gameObject.transform.Find("Panel");
                m_Panel = trans.gameObject;
                m_Text = m_Panel.GetComponentInChildren<Text>();
                m_InputField = m_Panel.GetComponentInChildren<InputField>();

                // OnRefresh is virtual. In WallSegmentDescribe the override runs here while
                // m_wallDesLineType still holds its field default Center, because the lineType
                // argument is applied only afterwards. The panel gets its geometry and text first
                // and then starts hidden through OnHide.
                OnRefresh();

                m_goObj.gameObject.SetActive(true);
				OnHide();
            }
            return;
        }

        public void OnShow(bool bShow)
        {
            if (bShow)
            {
                OnShow();
            }
            else
            {
                OnHide();
            }
        }

        public OM.Segment GetSegment()
        {
            return m_segment;
        }

        /// <summary>
        /// Returns a new array, so callers cannot add to or remove from the internal list.
        /// </summary>
        public ColorSegment2D[] GetColorSegment2D()
        {
            return colorSegs.ToArray();
        }

        /// <summary>
        /// Without a delegate, the point's y is negated, the point is scaled by pixels per meter
        /// and the pixel origin is added. For example, (2,1) at 50 px/m with origin (400,300) gives
        /// (100,-50) + (400,300) = (500,250).
        /// </summary>
        protected Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            if (null != m_dlgFunc)
            {
                return m_dlgFunc(ptInOpLayer);
            }
            else
            {
                Draw2D.Draw2DModel model = Sington<UIMgr.UIController>.Instance().GetView<Draw2D.Draw2DView>().GetModel().Cast<Draw2D.Draw2DModel>();

                ptInOpLayer.y = -ptInOpLayer.y;
                ptInOpLayer *= model.GetPixelPerMeter();
                return ptInOpLayer + model.GetPixelOrigin();
            }
        }

        /// <summary>
        /// The new distance takes effect at once, because OnRefresh recomputes the geometry.
        /// </summary>
        public void SetExtDis(float fDis)
        {
            m_fExtDis = fDis;
            OnRefresh();
        }

        /// <summary>
        /// The segment normal is reversed and both ends move along it by m_fDis + m_fExtDis.
        /// vSideNormal turns that direction by 45 degrees with the 2D rotation matrix. For example,
        /// a reversed normal of (0,1) with distance 0.3 lifts both ends by 0.3, and the side normal
        /// becomes (-0.707, 0.707).
        /// </summary>
        public virtual void Reset(Vector2 vStart, Vector2 vEnd)
        {
            Vector2 vNormal = m_segment.GetNormal() * -1;
            Vector2 vOff = vNormal * (m_fDis + m_fExtDis);
            Vector2 vSideNormal = new Vector2(vNormal.x * m_fCos - vNormal.y * m_fSin, vNormal.x * m_fSin + vNormal.y * m_fCos);

            m_vStart = vStart + vOff;
            m_vEnd = vEnd + vOff;

            // The length is taken from the unshifted points, which equals the shifted length
            // because both ends move by the same offset. It is scaled by UNIT_RATIO and formatted
            // with UNIT_DECIMAL_DIGITS.
            string String = (Vector2.Distance(vStart, vEnd) * Game.DefaultProperty.UNIT_RATIO).ToString(Game.DefaultProperty.UNIT_DECIMAL_DIGITS);
            if (!m_bInEdit)
                m_Text.text = String;
            else
                m_InputField.text = String;

            // Perpendicular ticks 2 * m_fSide long are centered on each end. With m_bShowSide the
            // two slanted ticks are added, so the list holds 5 segments, or 3 without them.
            vOff = vNormal * m_fSide;
            colorSegs.Clear();
            colorSegs.Add(new ColorSegment2D(new Segment2D(m_vStart, m_vEnd), m_NormalColor));
            colorSegs.Add(new ColorSegment2D(new Segment2D(m_vStart + vOff, m_vStart - vOff), m_NormalColor));
            colorSegs.Add(new ColorSegment2D(new Segment2D(m_vEnd + vOff, m_vEnd - vOff), m_NormalColor));

            if (m_bShowSide)
            {
                vOff = vSideNormal * m_fSide;
                colorSegs.Add(new ColorSegment2D(new Segment2D(m_vStart + vOff, m_vStart - vOff), m_NormalColor));
                colorSegs.Add(new ColorSegment2D(new Segment2D(m_vEnd + vOff, m_vEnd - vOff), m_NormalColor));
            }
        }

        protected void RotatePanel(Vector2 vDir)
        {
            // Vector2.Angle is unsigned (0 to 180). The branches fold it into -90..90, so (1,1)
            // and (-1,-1) both give -45, (-1,1) and (1,-1) both give 45, and horizontal gives 0.
            // Text therefore never turns upside down. Straight up gives -90 and straight down
            // gives 90.
            float angle = Vector2.Angle(vDir, Vector2.right);
            if (vDir.y > 0)
            {
                if (vDir.x >= 0)
                    angle = -angle;
                else
                    angle = 180 - angle;
            }
            else
            {
                if (vDir.x < 0)
                    angle = -(180 - angle);
            }

            // Rotate is relative, so the rotation is cleared first; otherwise angles would pile up
            // over repeated calls.
            m_Panel.transform.localRotation = Quaternion.identity;
            m_Panel.transform.Rotate(Vector3.forward, angle);
        }

        public void BeginEdit(UIMgr.UIEventListener.InputOnEndEdit delOnEndEdit)
        {
            Color _color = Color.gray;
            m_Panel.GetComponent<Image>().color = _color;
            m_Text.gameObject.SetActive(false);
            // The prefill comes from the shifted ends, which are as far apart as the segment ends.
            string _text = (Vector2.Distance(m_vStart, m_vEnd) * Game.DefaultProperty.UNIT_RATIO).ToString(Game.DefaultProperty.UNIT_DECIMAL_DIGITS);
            m_InputField.gameObject.SetActive(true);
            m_InputField.text = _text;
            m_bInEdit = true;
            UIMgr.UIEventListener.AddInputOnEndEdit(m_InputField.gameObject, delOnEndEdit);
        }

        public void EndEdit()
        {
            Color _color = Color.white;
            m_Panel.GetComponent<Image>().color = _color;
            UIMgr.UIEventListener.AddInputOnEndEdit(m_InputField.gameObject, null);
            m_Text.gameObject.SetActive(true);
            m_InputField.gameObject.SetActive(false);
            m_bInEdit = false;
        }

        public virtual void OnDestroy()
        {
            if (null != m_goObj)
            {
                Object.DestroyImmediate(m_goObj);
            }
        }

        public virtual void OnRefresh()
        {
            // Remeasures from the segment's current ends, so it must be called again after the
            // segment moves.
            Reset(m_segment.GetStart().GetVector(), m_segment.GetEnd().GetVector());
        }

        public virtual void OnShow()
        {
            Vector2 vCenter = (m_vStart + m_vEnd) / 2;
            // Converts the midpoint to screen pixels and subtracts the root object's world
            // position to get a local position for the panel.
            m_Panel.transform.localPosition = MeterToScreen(vCenter) - new Vector2(m_goObj.transform.position.x, m_goObj.transform.position.y);
            m_Panel.SetActive(true);
            // OnHide also hides the input field, so it is brought back here while m_bInEdit says
            // an edit is open.
            if (m_bInEdit)
            {
                m_InputField.gameObject.SetActive(true);
            }
        }

        public virtual void OnHide()
        {
            m_Panel.SetActive(false);
            m_InputField.gameObject.SetActive(false);
        }

        public virtual void OnRefreshText()
        {
            string _text = (Vector2.Distance(m_vStart, m_vEnd) * Game.DefaultProperty.UNIT_RATIO).ToString(Game.DefaultProperty.UNIT_DECIMAL_DIGITS);
            if (!m_bInEdit)
                m_Text.text = _text;
            else
                m_InputField.text = _text;
        }

        public void HideSide()
        {
            // Only affects the next Reset; the current colorSegs keep the slanted ticks until
            // then.
            m_bShowSide = false;
        }
    }

    /*****墙体专用类*****/
    public class WallSegmentDescribe : SegmentDescribe
    {
        /// <summary>
        /// Selects what is measured: Center uses the segment ends, Inter uses InterStart/InterEnd,
        /// and Divide uses the pieces between openings.
        /// </summary>
        protected WallDesLineType m_wallDesLineType = WallDesLineType.Center;
        protected Vector2 m_vInterStart = Vector2.zero;
        protected Vector2 m_vInterEnd = Vector2.zero;
        protected bool m_bShowDivide;
        /// <summary>
        /// One label panel per measured piece. Entry 0 is the base Panel, and further entries are
        /// the Panels of prefab clones made in AdjustDivideTxts.
        /// </summary>
        protected List<GameObject> m_lstText = new List<GameObject>();
        /// <summary>
        /// Points sorted by distance from the segment start and read in pairs (2i, 2i+1) as the
        /// ends of each piece.
        /// </summary>
        protected List<Vector2> m_lstDivideVectors = new List<Vector2>();
        protected LogicObject m_OwerObj;

        public Vector2 InterStart
        {
            set { m_vInterStart = value; }
            get { return m_vInterStart; }
        }

        public Vector2 InterEnd
        {
            set { m_vInterEnd = value; }
            get { return m_vInterEnd; }
        }

        public LogicObject OwnerObj
        {
            set { m_OwerObj = value; }
            get { return m_OwerObj; }
        }

        public WallSegmentDescribe(LogicObject obj, OM.Segment seg, Color32 col, WallDesLineType lineType = WallDesLineType.Center, float distance = 0.3f, Draw2D.DelMeterToScreen fucMeterToSceen = null)
            : base(obj, seg, col, distance, fucMeterToSceen)
        {
            m_wallDesLineType = lineType;
            // Neither the base constructor nor its virtual calls add to m_lstText, so the base
            // Panel becomes entry 0 here.
            if (m_lstText.Count <= 0)
            {
                m_lstText.Add(m_Panel);
            }
            OwnerObj = obj;
        }

        public override void Reset(Vector2 vStart, Vector2 vEnd)
        {
            base.Reset(vStart, vEnd);
            // Normalizing does not change the angle; only the direction from start to end matters
            // to RotatePanel.
            Vector2 vDir = (vEnd - vStart).normalized;

            RotatePanel(vDir);
        }

        public override void OnRefreshText()
        {
            if (!m_bShowDivide)
            {
                m_lstText[0].GetComponentInChildren<Text>().text = (Vector2.Distance(m_vStart, m_vEnd) * Game.DefaultProperty.UNIT_RATIO)
                                    .ToString(Game.DefaultProperty.UNIT_DECIMAL_DIGITS);
            }
            else
            {
                // Label i shows the distance between points 2i and 2i+1. This needs at least
                // Count/2 labels, which AdjustDivideTxts provides.
                for (int _i = 0; _i < m_lstDivideVectors.Count; _i += 2)
                {
                    m_lstText[_i / 2].GetComponentInChildren<Text>().text = (Vector2.Distance(m_lstDivideVectors[_i], m_lstDivideVectors[_i + 1]) * Game.DefaultProperty.UNIT_RATIO)
                            .ToString(Game.DefaultProperty.UNIT_DECIMAL_DIGITS);
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();
            HideDivideTxts();
        }

        public override void OnRefresh()
        {
            // Center and Inter first hide the extra divide labels and then reuse the single-line
            // Reset. Inter uses whatever InterStart/InterEnd hold, which are zero until set.
            switch (m_wallDesLineType)
            {
                case WallDesLineType.Center:
                    HideDivideTxts();
                    Reset(m_segment.GetStart().GetVector(), m_segment.GetEnd().GetVector());
                    break;
                case WallDesLineType.Inter:
                    HideDivideTxts();
                    Reset(m_vInterStart, m_vInterEnd);
                    break;
                case WallDesLineType.Divide:
                    RefreshDivideDescribe();
                    break;
                default:
                    break;
            }
        }

        public override void OnShow()
        {
            // Outside divide mode only label 0 is placed; divide mode places one label per piece.
            if (m_wallDesLineType != WallDesLineType.Divide)
            {
                Vector2 vCenter = (m_vStart + m_vEnd) / 2;
                if (m_lstText[0] != null)
                {
                    m_lstText[0].transform.localPosition = MeterToScreen(vCenter) - new Vector2(m_goObj.transform.position.x, m_goObj.transform.position.y);
                    m_lstText[0].SetActive(true);
                }
            }
            else
            {
                ShowDivideTxts();
            }
            if (m_bInEdit)
            {
                m_InputField.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Same placement as OnShow but through a caller-supplied converter. The edit field is not
        /// restored here.
        /// </summary>
        public void ShowWithSpecificMeterToScreen(Draw2D.DelMeterToScreen meterToScreen)
        {
            if (m_wallDesLineType != WallDesLineType.Divide)
            {
                Vector2 vCenter = (m_vStart + m_vEnd) / 2;
                if (m_lstText[0] != null)
                {
                    m_lstText[0].transform.localPosition = meterToScreen(vCenter) - new Vector2(m_goObj.transform.position.x, m_goObj.transform.position.y);
                    m_lstText[0].SetActive(true);
                }
            }
            else
            {
                ShowDivideTxtsSpecific(meterToScreen);
            }
        }

        public override void OnDestroy()
        {
            for (int _i = 0; _i < m_lstText.Count; ++_i)
            {
                if (m_lstText[_i] != null)
                {
                    // Entry 0's parent is m_goObj itself, so it is destroyed here. Unity's
                    // overloaded null check then makes base.OnDestroy skip it.
                    GameObject _goParent = m_lstText[_i].transform.parent.gameObject;
                    if (_goParent != null)
                    {
                        Object.DestroyImmediate(_goParent);
                    }
                }
            }
            m_lstText.Clear();
            base.OnDestroy();
        }

        public void SetSegment(OM.Segment seg)
        {
            // An equal segment returns early without a refresh.
            if (null != m_segment && m_segment.Equals(seg))
            {
                return;
            }
            m_segment = seg;
            // Creates the prefab lazily when the constructor got no segment, and puts its Panel
            // into slot 0.
            if (null == m_goObj)
            {
                m_goObj = Object.Instantiate(Resources.Load(strResourcesPath + "SegmentDescribe", typeof(GameObject))) as GameObject;
                m_Panel = m_goObj.gameObject.transform.Find("Panel").gameObject;
                m_Text = m_Panel.GetComponentInChildren<Text>();
                m_InputField = m_Panel.GetComponentInChildren<InputField>();
                if (m_lstText.Count <= 0)
                {
                    m_lstText.Add(m_Panel);
                }
                else
                {
                    m_lstText[0] = m_Panel;
                }
            }
            OnRefresh();
        }

        public void OnShowInter()
        {
            m_wallDesLineType = WallDesLineType.Inter;
            OnRefresh();
        }

        public void OnShowCenter()
        {
            m_wallDesLineType = WallDesLineType.Center;
            OnRefresh();
        }

        public void OnShowDivide()
        {
            m_wallDesLineType = WallDesLineType.Divide;
            OnRefresh();
        }

        /// <summary>
        /// Collects the segment ends plus the drag start and end of each window, door and wall hole
        /// on this wall, then sorts them along the wall. For example, a 5 m wall with a door from 1
        /// m to 2 m gives the points 0, 1, 2, 5, which pair into the pieces 0–1 and 2–5 of 1 and 3
        /// m before UNIT_RATIO. Without a current floor the list stays cleared and nothing is
        /// redrawn.
        /// </summary>
        protected void RefreshDivideDescribe()
        {
            m_lstDivideVectors.Clear();
            Vector2 vStart = m_segment.GetStart().GetVector();
            Vector2 vEnd = m_segment.GetEnd().GetVector();
            Game.HouseManager.Floor m_floor = Sington<Game.HouseManager.House>.Instance().GetCurrentFloor();
            if(m_floor == null)
            {
                return;
            }
            Game.HouseManager.Wall m_wall = m_floor.GetWall(m_segment);
            List<Game.WinDoor.WinDoorBase> listWinDoor = m_floor.GetWinDoors(m_wall);
            List<Game.HouseManager.WallHole> listWallHole = m_floor.GetWallHoles(m_wall);
            m_lstDivideVectors.Add(vStart);
            for (int _i = 0; _i < listWinDoor.Count; ++_i)
            {
                m_lstDivideVectors.Add(listWinDoor[_i].GetDragInfo().m_DragStart.GetVector());
                m_lstDivideVectors.Add(listWinDoor[_i].GetDragInfo().m_DragEnd.GetVector());
            }
            for (int _i = 0; _i < listWallHole.Count; ++_i)
            {
                m_lstDivideVectors.Add(listWallHole[_i].GetDragInfo().m_DragStart.GetVector());
                m_lstDivideVectors.Add(listWallHole[_i].GetDragInfo().m_DragEnd.GetVector());
            }
            m_lstDivideVectors.Add(vEnd);

            // Sorting by distance from vStart orders the points along the wall because they all
            // lie on the segment.
            m_lstDivideVectors.Sort((v1, v2) => Vector2.Distance(vStart, v1).CompareTo(Vector2.Distance(vStart, v2)));

            if (m_lstDivideVectors.Count > 0)
            {
                AdjustDivideTxts();
                Reset(m_lstDivideVectors);
            }
        }

        protected void AdjustDivideTxts()
        {
            // For example, 6 points need 3 labels; with 1 existing label, 2 clones of m_goObj are
            // made. Surplus labels are destroyed from the end, together with their clone roots.
            int _count = m_lstDivideVectors.Count / 2;
            if (m_lstText.Count < _count)
            {
                if (m_goObj != null)
                {
                    int _diff = m_lstText.Count;
                    for (int _i = 0; _i < _count - _diff; ++_i)
                    {
                        // Cloning the whole root copies the Panel's current state, and the clone's
                        // own Panel is taken as the new label.
                        GameObject _parent = Object.Instantiate<GameObject>(m_goObj);
                        m_lstText.Add(_parent.transform.Find("Panel").gameObject);
                    }
                }
            }
            else if (m_lstText.Count > _count)
            {
                for (int _i = m_lstText.Count - 1; _i > _count - 1; --_i)
                {
                    Object.DestroyImmediate(m_lstText[_i].transform.parent.gameObject);
                    m_lstText.RemoveAt(_i);
                }
            }
        }

        protected void HideDivideTxts()
        {
            // Acts only while divide labels are shown. It hides entries from 1 upward, leaves
            // label 0 for single-line mode, and clears the flag so repeated calls do nothing.
            if (!m_bShowDivide)
            {
                return;
            }
            if (m_lstText.Count > 1)
            {
                for (int _i = 1; _i < m_lstText.Count; ++_i)
                {
                    m_lstText[_i].SetActive(false);
                }
            }
            m_bShowDivide = false;
        }

        protected void ShowDivideTxts()
        {
            // Labels are switched on only on the first show after a hide. Placement runs on every
            // call.
            if (!m_bShowDivide)
            {
                for (int _i = 0; _i < m_lstText.Count; ++_i)
                {
                    m_lstText[_i].SetActive(true);
                }
            }
            // The loop is bounded by both lists, so a leftover odd point or a missing label is
            // skipped.
            for (int _i = 0; _i < m_lstText.Count && 2 * _i + 1 < m_lstDivideVectors.Count; ++_i)
            {
                Vector2 vCenter = (m_lstDivideVectors[2 * _i] + m_lstDivideVectors[2 * _i + 1]) / 2;
                m_lstText[_i].transform.localPosition = MeterToScreen(vCenter) - new Vector2(m_goObj.transform.position.x, m_goObj.transform.position.y);
            }
            m_bShowDivide = true;
        }

        private void ShowDivideTxtsSpecific(Draw2D.DelMeterToScreen meterToScreen)
        {
            if (!m_bShowDivide)
            {
                for (int _i = 0; _i < m_lstText.Count; ++_i)
                {
                    m_lstText[_i].SetActive(true);
                }
            }
            for (int _i = 0; _i < m_lstText.Count && 2 * _i + 1 < m_lstDivideVectors.Count; ++_i)
            {
                Vector2 vCenter = (m_lstDivideVectors[2 * _i] + m_lstDivideVectors[2 * _i + 1]) / 2;
                m_lstText[_i].transform.localPosition = meterToScreen(vCenter) - new Vector2(m_goObj.transform.position.x, m_goObj.transform.position.y);
            }
            m_bShowDivide = true;
        }

        protected void Reset(List<Vector2> lstVector)
        {
            // Uses the same reversed normal and offset as the single-line Reset, but the ticks are
            // only perpendicular.
            Vector2 vNormal = m_segment.GetNormal() * -1;
            Vector2 vOff = vNormal * (m_fDis + m_fExtDis);
            Vector2 vSide = vNormal * m_fSide;
            Vector2 vSideNormal = lstVector[lstVector.Count - 1] - lstVector[0];
            float angle;

            // Shifts the passed list in place. RefreshDivideDescribe rebuilds the list before each
            // call, so the shift is applied once, and later OnRefreshText and ShowDivideTxts read
            // the shifted points.
            for (int _i = 0; _i < lstVector.Count; ++_i)
            {
                lstVector[_i] += vOff;
            }

            angle = Vector2.Angle(vSideNormal, Vector2.right);
            if (vSideNormal.y > 0)
            {
                if (vSideNormal.x >= 0)
                    angle = -angle;
                else
                    angle = 180 - angle;
            }
            else
            {
                if (vSideNormal.x < 0)
                    angle = -(180 - angle);
            }

            colorSegs.Clear();
            // Each pair adds a red line, a green tick at its start and a yellow tick at its end.
            // m_vStart and m_vEnd are left holding the last pair.
            for (int _i = 0; _i < lstVector.Count; _i += 2)
            {
                m_vStart = lstVector[_i];
                m_vEnd = lstVector[_i + 1];
                Text _text = m_lstText[_i / 2].GetComponentInChildren<Text>();
                _text.text = (Vector2.Distance(m_vStart, m_vEnd) * Game.DefaultProperty.UNIT_RATIO)
                                                    .ToString(Game.DefaultProperty.UNIT_DECIMAL_DIGITS);
                _text.transform.localRotation = new Quaternion(0, 0, 0, 0);
                colorSegs.Add(new ColorSegment2D(new Segment2D(m_vStart, m_vEnd), UnityEngine.Color.red));
                colorSegs.Add(new ColorSegment2D(new Segment2D(m_vStart + vSide, m_vStart - vSide), UnityEngine.Color.green));
                colorSegs.Add(new ColorSegment2D(new Segment2D(m_vEnd + vSide, m_vEnd - vSide), UnityEngine.Color.yellow));
            }
        }
    }
}
