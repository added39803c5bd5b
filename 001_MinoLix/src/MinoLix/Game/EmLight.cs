using System.Collections.Generic;
using System.Xml;
using MinoLix.DataMgr;
using PritaDex.Exporter;
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// A placed light of the house: an area (rectangle), spot or point light, spawned through
    /// Object3D.Spawn with a LightInfo naming its kind. It keeps the values the editors and the
    /// renderers read (intensity, colour, size, range, cone, IES and the V-Ray settings), mirrors
    /// the ones the engine knows onto a Light component of its object (which also carries the
    /// light's model, shown while SpawnManager.GlobalShowLight is on), and tells its observers of
    /// every change by the matching ObservedEvent (LightIntensity, LightColor…). A setter that gets
    /// the value the light already has sends nothing, so linked lights that copy each other's
    /// changes stop after one round. It is picked under SelectMask.Light.
    /// </summary>
    [Selection(SelectMask.Light)]
    public class EmLight : Object3D, ILightWrapper
    {
        protected LightType m_eLightType = LightType.Point;
        protected Light m_Light = null;
        protected GameObject m_objModel = null;

        protected float m_fIntensity = 1f;
        protected Color32 m_Color = new Color32(255, 255, 255, 255);
        protected float m_fWidth = 1f;
        protected float m_fHeight = 1f;
        protected float m_fRange = 5f;
        protected float m_fSpotAngle = 60f;
        protected string m_strIES = "";
        protected float m_fGroundLevel = 0f;
        protected List<int> m_lstExclude = new List<int>();

        protected float m_fTemperature = 6500f;
        protected float m_fShadowBias = 0.02f;
        protected float m_fCutoff = 0.001f;
        protected int m_nSubdivs = 8;
        protected int m_nUnits = 0;
        protected int m_nColorMode = 0;
        protected byte m_byIsCastShadows = 1;
        protected byte m_byIsDoubleSided = 0;
        protected byte m_byIsInvisible = 1;
        protected byte m_byIsSkylightPortal = 0;
        protected byte m_byIsNoDecay = 0;
        protected byte m_byIsStoreWithIrradianceMap = 0;
        protected byte m_byIsAffectDiffuse = 1;
        protected byte m_byIsAffectSpecular = 1;
        protected byte m_byIsAffectReflections = 1;
        protected byte m_byIsAmbientOnly = 0;
        protected float m_fIntensityAt = 1f;
        protected float m_fEmitLength = 0f;
        protected float m_fEmitWidth = 0f;
        protected float m_fEmitRadius = 0f;
        protected float m_fContrast = 0f;
        protected float m_fSoftenDiffuseEdge = 0f;
        protected int m_nShadowGenerator = 0;
        protected int m_nIntensityType = 0;
        protected int m_nEmitLightType = 0;
        protected List<string> m_lstExecludeName = new List<string>();

        /// <summary>
        /// Key of the group of linked lights this light belongs to (see AssociatedLight); empty
        /// when it is linked to none.
        /// </summary>
        public string AssociatedLightsIndex { get; set; } = "";

        /// <summary>
        /// True for a trough light that the auto layout placed along a drop ceiling; those are
        /// deleted again when the room's drop-ceiling lights are laid out anew.
        /// </summary>
        public bool IsDropCelling { get; set; } = false;

        /// <summary>
        /// The kind of light, fixed at spawn by the LightInfo handed to Object3D.Spawn.
        /// </summary>
        public LightType LightType
        {
            get { return m_eLightType; }
        }

        #region V-Ray settings
        public float Temperature { get { return m_fTemperature; } set { SetValue(ref m_fTemperature, value, new LightTemperature()); } }
        public float ShadowBias { get { return m_fShadowBias; } set { SetValue(ref m_fShadowBias, value, new LightShadowBias()); } }
        public float Cutoff { get { return m_fCutoff; } set { SetValue(ref m_fCutoff, value, new LightCutoff()); } }
        public int Subdivs { get { return m_nSubdivs; } set { SetValue(ref m_nSubdivs, value, new LightSubdivs()); } }
        public int Units { get { return m_nUnits; } set { SetValue(ref m_nUnits, value, new LightUnits()); } }
        public int ColorMode { get { return m_nColorMode; } set { SetValue(ref m_nColorMode, value, new LightColorMode()); } }
        public byte IsCastShadows { get { return m_byIsCastShadows; } set { SetValue(ref m_byIsCastShadows, value, new LightIsCastShadows()); } }
        public byte IsDoubleSided { get { return m_byIsDoubleSided; } set { SetValue(ref m_byIsDoubleSided, value, new LightIsDoubleSided()); } }
        public byte IsInvisible { get { return m_byIsInvisible; } set { SetValue(ref m_byIsInvisible, value, new LightIsInvisible()); } }
        public byte IsSkylightPortal { get { return m_byIsSkylightPortal; } set { SetValue(ref m_byIsSkylightPortal, value, new LightIsSkylightPortal()); } }
        public byte IsNoDecay { get { return m_byIsNoDecay; } set { SetValue(ref m_byIsNoDecay, value, new LightIsNoDecay()); } }
        public byte IsStoreWithIrradianceMap { get { return m_byIsStoreWithIrradianceMap; } set { SetValue(ref m_byIsStoreWithIrradianceMap, value, new LightIsStoreWithIrradianceMap()); } }
        public byte IsAffectDiffuse { get { return m_byIsAffectDiffuse; } set { SetValue(ref m_byIsAffectDiffuse, value, new LightIsAffectDiffuse()); } }
        public byte IsAffectSpecular { get { return m_byIsAffectSpecular; } set { SetValue(ref m_byIsAffectSpecular, value, new LightIsAffectSpecular()); } }
        public byte IsAffectReflections { get { return m_byIsAffectReflections; } set { SetValue(ref m_byIsAffectReflections, value, new LightIsAffectReflections()); } }
        public byte IsAmbientOnly { get { return m_byIsAmbientOnly; } set { SetValue(ref m_byIsAmbientOnly, value, new HSLightIsAmbientOnly()); } }
        public float IntensityAt { get { return m_fIntensityAt; } set { SetValue(ref m_fIntensityAt, value, new LightIntensityAt()); } }
        public float EmitLength { get { return m_fEmitLength; } set { SetValue(ref m_fEmitLength, value, new LightEmitLength()); } }
        public float EmitWidth { get { return m_fEmitWidth; } set { SetValue(ref m_fEmitWidth, value, new LightEmitWidth()); } }
        public float EmitRadius { get { return m_fEmitRadius; } set { SetValue(ref m_fEmitRadius, value, new LightEmitRadius()); } }
        public float Contrast { get { return m_fContrast; } set { SetValue(ref m_fContrast, value, new LightContrast()); } }
        public float SoftenDiffuseEdge { get { return m_fSoftenDiffuseEdge; } set { SetValue(ref m_fSoftenDiffuseEdge, value, new LightSoftenDiffuseEdge()); } }
        public int ShadowGenerator { get { return m_nShadowGenerator; } set { SetValue(ref m_nShadowGenerator, value, new LightShadowGenerator()); } }
        public int IntensityType { get { return m_nIntensityType; } set { SetValue(ref m_nIntensityType, value, new LightIntensityType()); } }
        public int EmitLightType { get { return m_nEmitLightType; } set { SetValue(ref m_nEmitLightType, value, new LightEmitLightType()); } }

        /// <summary>
        /// Names of the objects this light leaves out of its lighting; the exporter turns them into
        /// the mesh indices of SetExcludeList. Setting it sends LightExecludeNameList.
        /// </summary>
        public List<string> ExecludeNameList
        {
            get { return m_lstExecludeName; }
            set
            {
                m_lstExecludeName = value != null ? new List<string>(value) : new List<string>();
                Notify(new LightExecludeNameList());
            }
        }
        #endregion

        /// <summary>
        /// Stores a value and sends the event only when the value changed.
        /// </summary>
        protected void SetValue<T>(ref T field, T value, ObservedEvent e)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            field = value;
            Notify(e);
        }

        /// <summary>
        /// Takes the light kind from the spawn's LightInfo (a point light when there is none),
        /// gives the light that kind's default values and puts a Light component on its object.
        /// </summary>
        public override void OnInstantiated()
        {
            LightInfo info = m_SpawnInfo != null ? m_SpawnInfo.GetUserData() as LightInfo : null;
            m_eLightType = info != null ? info.m_eLigthType : LightType.Point;
            m_Color = DefaultProperty.DEFAULT_LIGHT_COLOR;
            switch (m_eLightType)
            {
                case LightType.Area:
                    m_fIntensity = DefaultProperty.DEFAULT_AREA_LIGHT_INTENSITY;
                    m_fWidth = DefaultProperty.DEFAUTL_AREA_LIGHT_WIDTH;
                    m_fHeight = DefaultProperty.DEFAUTL_AREA_LIGHT_HEITH;
                    break;
                case LightType.Spot:
                    m_fIntensity = DefaultProperty.DEFAULT_SPOT_LIGHT_INTENSITY;
                    m_fRange = DefaultProperty.DEFAULT_SPOT_LIGHT_RANGE;
                    m_fSpotAngle = DefaultProperty.DEFAULT_SPOT_LIGHT_SPOTANGLE;
                    break;
                default:
                    m_fIntensity = DefaultProperty.DEFAULT_POINT_LIGHT_INTENSITY;
                    m_fRange = DefaultProperty.DEFAULT_POINT_LIGHT_RANGE;
                    break;
            }
            // The kind and values are set before the base tells the observers the light exists.
            base.OnInstantiated();
            GameObject root = GetRoot();
            if (root != null)
            {
                m_Light = root.GetComponent<Light>();
                if (m_Light == null)
                {
                    m_Light = root.AddComponent<Light>();
                }
                // The light's model: a quad the size of an area light, a small ball for the
                // others, drawn with the light material and shown while SpawnManager's
                // GlobalShowLight is on.
                m_objModel = GameObject.CreatePrimitive(m_eLightType == LightType.Area ? PrimitiveType.Quad : PrimitiveType.Sphere);
                m_objModel.name = "LightModel";
                m_objModel.transform.SetParent(root.transform, false);
                Material mat = DefaultProperty.LIGHT_MATERIAL;
                if (mat != null)
                {
                    m_objModel.GetComponent<MeshRenderer>().sharedMaterial = mat;
                }
                m_objModel.SetActive(SpawnManager.GlobalShowLight);
            }
            UpdateLight();
        }

        /// <summary>
        /// Shows or hides the light's model as SpawnManager.GlobalShowLight says.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            if (m_objModel != null && m_objModel.activeSelf != SpawnManager.GlobalShowLight)
            {
                m_objModel.SetActive(SpawnManager.GlobalShowLight);
            }
        }

        /// <summary>
        /// Copies the values the engine's Light knows onto the component, if there is one.
        /// </summary>
        protected void UpdateLight()
        {
            if (m_Light == null)
            {
                return;
            }
            m_Light.type = m_eLightType;
            m_Light.intensity = m_fIntensity;
            m_Light.color = m_Color;
            m_Light.range = m_fRange;
            if (m_objModel != null)
            {
                m_objModel.transform.localScale = m_eLightType == LightType.Area ? new Vector3(m_fWidth, m_fHeight, 1f) : Vector3.one * 0.1f;
            }
        }

        public LightType GetLightType()
        {
            return m_eLightType;
        }

        public bool IsPointLight()
        {
            return m_eLightType == LightType.Point;
        }

        public float GetIntensity()
        {
            return m_fIntensity;
        }

        /// <summary>
        /// Sets the brightness and sends LightIntensity when it changed.
        /// </summary>
        public void SetIntensity(float fIntensity)
        {
            SetValue(ref m_fIntensity, fIntensity, new LightIntensity());
            UpdateLight();
        }

        public Color32 GetColor()
        {
            return m_Color;
        }

        /// <summary>
        /// Sets the colour (kept as bytes, as the renderers take it) and sends LightColor when it
        /// changed.
        /// </summary>
        public void SetColor(Color color)
        {
            SetValue(ref m_Color, (Color32)color, new LightColor());
            UpdateLight();
        }

        /// <summary>
        /// Width of an area light, along its local x axis.
        /// </summary>
        public float GetWidth()
        {
            return m_fWidth;
        }

        public void SetWidth(float fWidth)
        {
            SetValue(ref m_fWidth, fWidth, new LightWidth());
            UpdateLight();
        }

        /// <summary>
        /// Length of an area light, along its local y axis (the editors call it the length).
        /// </summary>
        public float GetHeight()
        {
            return m_fHeight;
        }

        public void SetHeight(float fHeight)
        {
            SetValue(ref m_fHeight, fHeight, new LightLength());
            UpdateLight();
        }

        /// <summary>
        /// Reach of a spot or point light.
        /// </summary>
        public float GetRange()
        {
            return m_fRange;
        }

        public void SetRange(float fRange)
        {
            SetValue(ref m_fRange, fRange, new LightRange());
            UpdateLight();
        }

        /// <summary>
        /// Full cone angle of a spot light, in degrees.
        /// </summary>
        public float GetSpotAngle()
        {
            return m_fSpotAngle;
        }

        public void SetSpotAngle(float fAngle)
        {
            SetValue(ref m_fSpotAngle, fAngle, new LightAngle());
        }

        /// <summary>
        /// Id of the IES profile of a spot light; empty for none.
        /// </summary>
        public string GetIES()
        {
            return m_strIES;
        }

        public void SetIES(string strIES)
        {
            SetValue(ref m_strIES, strIES ?? "", new LightIES());
        }

        /// <summary>
        /// Indices of the meshes this light leaves out, in the order the exporter set them.
        /// </summary>
        public int[] GetExcludeList()
        {
            return m_lstExclude.ToArray();
        }

        public void SetExcludeList(List<int> lstExclude)
        {
            m_lstExclude = lstExclude != null ? lstExclude : new List<int>();
            Notify(new LightExecludeIndexList());
        }

        /// <summary>
        /// Records the light's height above the start of its floor after an editor moved it up or
        /// down, and sends LightHeight.
        /// </summary>
        public void SetGroundLevel()
        {
            var floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
            float fStart = floor != null ? floor.GetStartHeight() : 0f;
            m_fGroundLevel = GetPosition().y - fStart;
            Notify(new LightHeight());
        }

        /// <summary>
        /// Tells the observers that the light's tilt was changed (LightAngle).
        /// </summary>
        public void SetHSLightAngle()
        {
            Notify(new LightAngle());
        }

        /// <summary>
        /// The size the 3D axis gizmo scales: (width, length, 1) for an area light, (range, 1, 1)
        /// for a spot light and the range on all three axes for a point light.
        /// </summary>
        public Vector3 GetScaleForAxis()
        {
            switch (m_eLightType)
            {
                case LightType.Area:
                    return new Vector3(m_fWidth, m_fHeight, 1f);
                case LightType.Spot:
                    return new Vector3(m_fRange, 1f, 1f);
                default:
                    return new Vector3(m_fRange, m_fRange, m_fRange);
            }
        }

        /// <summary>
        /// Takes a size from the gizmo back in the form GetScaleForAxis gives. A point light takes
        /// the component of the dragged axis as its range (x when none is named).
        /// </summary>
        public void SetScaleForAxis(Vector3 vScale, Axis3D.EHoverType eAxis)
        {
            switch (m_eLightType)
            {
                case LightType.Area:
                    SetWidth(vScale.x);
                    SetHeight(vScale.y);
                    break;
                case LightType.Spot:
                    SetRange(vScale.x);
                    break;
                default:
                    float fRange = eAxis == Axis3D.EHoverType.Y ? vScale.y : (eAxis == Axis3D.EHoverType.Z ? vScale.z : vScale.x);
                    SetRange(fRange);
                    break;
            }
        }

        /// <summary>
        /// The four corners of an area light in world space, in perimeter order: (-x,-y), (+x,-y),
        /// (+x,+y), (-x,+y) of its local rectangle.
        /// </summary>
        public Vector3[] GetAreaLightPoints()
        {
            Vector3 vPos = GetPosition();
            Quaternion rot = GetRotation();
            float fHalfW = m_fWidth * 0.5f;
            float fHalfH = m_fHeight * 0.5f;
            return new Vector3[]
            {
                vPos + rot * new Vector3(-fHalfW, -fHalfH, 0f),
                vPos + rot * new Vector3(fHalfW, -fHalfH, 0f),
                vPos + rot * new Vector3(fHalfW, fHalfH, 0f),
                vPos + rot * new Vector3(-fHalfW, fHalfH, 0f),
            };
        }

        /// <summary>
        /// Resizes an area light by dragging one of its eight control points (0-3 the corners of
        /// GetAreaLightPoints, 4-7 the edge midpoints) from currentPos to newPos; pointPos is where
        /// the dragged point was. The opposite corner or edge stays put; the size keeps within the
        /// configured minimum and maximum.
        /// </summary>
        public void ChangeAreaLight(Vector3 newPos, Vector3 currentPos, int index, Vector3 pointPos)
        {
            if (m_eLightType != LightType.Area || index < 0 || index > 7)
            {
                return;
            }
            Quaternion rot = GetRotation();
            Vector3 vAxisX = rot * Vector3.right;
            Vector3 vAxisY = rot * Vector3.up;
            Vector3 vDelta = newPos - currentPos;
            Vector3 vFromCenter = pointPos - GetPosition();
            float fDotX = Vector3.Dot(vFromCenter, vAxisX);
            float fDotY = Vector3.Dot(vFromCenter, vAxisY);
            float fSignX = Mathf.Sign(fDotX);
            float fSignY = Mathf.Sign(fDotY);
            if (index >= 4)
            {
                // An edge midpoint moves one side only: the axis it lies out along.
                if (Mathf.Abs(fDotX) > Mathf.Abs(fDotY))
                {
                    fSignY = 0f;
                }
                else
                {
                    fSignX = 0f;
                }
            }
            float fNewW = Mathf.Clamp(m_fWidth + fSignX * Vector3.Dot(vDelta, vAxisX), DefaultProperty.MIN_LIGHT_WIDTH, DefaultProperty.MAX_LIGHT_WIDTH);
            float fNewH = Mathf.Clamp(m_fHeight + fSignY * Vector3.Dot(vDelta, vAxisY), DefaultProperty.MIN_LIGHT_HEIGHT, DefaultProperty.MAX_LIGHT_HEIGHT);
            Vector3 vShift = vAxisX * (fSignX * (fNewW - m_fWidth) * 0.5f) + vAxisY * (fSignY * (fNewH - m_fHeight) * 0.5f);
            SetWidth(fNewW);
            SetHeight(fNewH);
            SetPosition(GetPosition() + vShift);
        }

        /// <summary>
        /// The horizontal direction the light's local y axis points to (its heading in the plan);
        /// forward when the light stands upright.
        /// </summary>
        protected Vector3 GetPlanHeading()
        {
            Vector3 vDir = GetRotation() * Vector3.up;
            vDir.y = 0f;
            if (vDir.sqrMagnitude < 1E-6f)
            {
                vDir = GetRotation() * Vector3.forward;
                vDir.y = 0f;
            }
            return vDir.sqrMagnitude < 1E-6f ? Vector3.forward : vDir.normalized;
        }

        /// <summary>
        /// Where the rotate handle of the top view sits: behind the light along its plan heading,
        /// half a unit past an area light's edge or half a unit from a spot light.
        /// </summary>
        public Vector3 GetHandle3DPos()
        {
            float fDist = m_eLightType == LightType.Area ? m_fHeight * 0.5f + 0.5f : 0.5f;
            return GetPosition() - GetPlanHeading() * fDist;
        }

        /// <summary>
        /// Corner offsets, in pixels, of the square the rotate handle can be grabbed in.
        /// </summary>
        public List<Vector2> GetHandleSize()
        {
            return new List<Vector2> { new Vector2(0, 10), new Vector2(0, -10), new Vector2(-10, 0), new Vector2(10, 0) };
        }

        /// <summary>
        /// Radius on the plan of the circle a spot light lights: its range times the sine of half
        /// its cone.
        /// </summary>
        protected float GetSpotRadius()
        {
            return m_fRange * Mathf.Sin(m_fSpotAngle * 0.5f * Mathf.Deg2Rad);
        }

        /// <summary>
        /// A world point on the edge of the circle a spot light lights, beside the light.
        /// </summary>
        public Vector3 GetSpotLightRadius()
        {
            return GetPosition() + Vector3.right * GetSpotRadius();
        }

        /// <summary>
        /// A world point on the edge of a point light's reach, beside the light.
        /// </summary>
        public Vector3 GetPointLightRadius()
        {
            return GetPosition() + Vector3.right * m_fRange;
        }

        /// <summary>
        /// The square on the plan around the lit circle of a spot light (the reach of a point
        /// light), in perimeter order; the top view hit-tests it.
        /// </summary>
        public List<Vector3> GetSpotLightArea3DPoints()
        {
            float r = m_eLightType == LightType.Spot ? GetSpotRadius() : m_fRange;
            Vector3 v = GetPosition();
            return new List<Vector3>
            {
                v + new Vector3(-r, 0f, -r),
                v + new Vector3(r, 0f, -r),
                v + new Vector3(r, 0f, r),
                v + new Vector3(-r, 0f, r),
            };
        }

        /// <summary>
        /// Draws the light's outline in 3D: the rectangle of an area light, the cone of a spot
        /// light or the reach of a point light.
        /// </summary>
        public void Render()
        {
            if (IsDeleted())
            {
                return;
            }
            Color color = m_Color;
            switch (m_eLightType)
            {
                case LightType.Area:
                    Vector3[] arrPoints = GetAreaLightPoints();
                    GLDraw.DrawLine3Ds(new Vector3[] { arrPoints[0], arrPoints[1], arrPoints[2], arrPoints[3], arrPoints[0] }, color);
                    break;
                case LightType.Spot:
                    Vector3 vTop = GetPosition();
                    Vector3 vForward = GetRotation() * Vector3.forward;
                    GLDraw.DrawCircleCone(vTop + vForward * m_fRange * Mathf.Cos(m_fSpotAngle * 0.5f * Mathf.Deg2Rad), vTop, GetSpotRadius(), color);
                    break;
                default:
                    GLDraw.DrawCircle3D(GetPosition(), Vector3.up, m_fRange, 64, color);
                    break;
            }
        }

        /// <summary>
        /// Spawns a new light of the same kind, owner, place and pose as src and copies every
        /// value of it, its link key included. Null gives null.
        /// </summary>
        public static EmLight CopyLights(EmLight src)
        {
            if (src == null)
            {
                return null;
            }
            SpawnInfo info = src.GetSpawnInfo();
            EmLight light = Object3D.Spawn<EmLight>(src.GetOwner<LogicObject>(), info.GetAssetPath(), info.GetSize(), src.GetPosition(), src.GetRotation(),
                src.GetScale(), new LightInfo(src.GetLightType()), info.GetPlaceType());
            if (light == null)
            {
                return null;
            }
            light.CopyValues(src);
            light.AssociatedLightsIndex = src.AssociatedLightsIndex;
            light.IsDropCelling = src.IsDropCelling;
            return light;
        }

        /// <summary>
        /// Takes every light value of src (not its pose).
        /// </summary>
        protected void CopyValues(EmLight src)
        {
            m_fIntensity = src.m_fIntensity;
            m_Color = src.m_Color;
            m_fWidth = src.m_fWidth;
            m_fHeight = src.m_fHeight;
            m_fRange = src.m_fRange;
            m_fSpotAngle = src.m_fSpotAngle;
            m_strIES = src.m_strIES;
            m_fGroundLevel = src.m_fGroundLevel;
            m_lstExclude = new List<int>(src.m_lstExclude);
            m_fTemperature = src.m_fTemperature;
            m_fShadowBias = src.m_fShadowBias;
            m_fCutoff = src.m_fCutoff;
            m_nSubdivs = src.m_nSubdivs;
            m_nUnits = src.m_nUnits;
            m_nColorMode = src.m_nColorMode;
            m_byIsCastShadows = src.m_byIsCastShadows;
            m_byIsDoubleSided = src.m_byIsDoubleSided;
            m_byIsInvisible = src.m_byIsInvisible;
            m_byIsSkylightPortal = src.m_byIsSkylightPortal;
            m_byIsNoDecay = src.m_byIsNoDecay;
            m_byIsStoreWithIrradianceMap = src.m_byIsStoreWithIrradianceMap;
            m_byIsAffectDiffuse = src.m_byIsAffectDiffuse;
            m_byIsAffectSpecular = src.m_byIsAffectSpecular;
            m_byIsAffectReflections = src.m_byIsAffectReflections;
            m_byIsAmbientOnly = src.m_byIsAmbientOnly;
            m_fIntensityAt = src.m_fIntensityAt;
            m_fEmitLength = src.m_fEmitLength;
            m_fEmitWidth = src.m_fEmitWidth;
            m_fEmitRadius = src.m_fEmitRadius;
            m_fContrast = src.m_fContrast;
            m_fSoftenDiffuseEdge = src.m_fSoftenDiffuseEdge;
            m_nShadowGenerator = src.m_nShadowGenerator;
            m_nIntensityType = src.m_nIntensityType;
            m_nEmitLightType = src.m_nEmitLightType;
            m_lstExecludeName = new List<string>(src.m_lstExecludeName);
            UpdateLight();
        }

        /// <summary>
        /// Writes the light under parent: its kind as "Type" (the number of LightType, which the
        /// loaders read before spawning), its link key as the "associatedIndex" attribute, its
        /// pose and every value.
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.CreateAttribute(doc, parent, "associatedIndex", AssociatedLightsIndex);
            XmlWrapper.CreateNode(doc, parent, "Type", ((int)m_eLightType).ToString());
            XmlWrapper.CreateVector3Node(doc, parent, "Location", GetPosition());
            XmlWrapper.CreateRotationNode(doc, parent, "Rotation", GetRotation());
            XmlWrapper.CreateNode(doc, parent, "Intensity", m_fIntensity.ToString());
            XmlWrapper.CreateColorNode(doc, parent, "Color", m_Color);
            XmlWrapper.CreateNode(doc, parent, "Width", m_fWidth.ToString());
            XmlWrapper.CreateNode(doc, parent, "Height", m_fHeight.ToString());
            XmlWrapper.CreateNode(doc, parent, "Range", m_fRange.ToString());
            XmlWrapper.CreateNode(doc, parent, "SpotAngle", m_fSpotAngle.ToString());
            XmlWrapper.CreateNode(doc, parent, "IES", m_strIES);
            XmlWrapper.CreateNode(doc, parent, "DropCelling", IsDropCelling ? "1" : "0");
            XmlNode vray = XmlWrapper.CreateSubNode(doc, parent, "VrayParam");
            XmlWrapper.CreateNode(doc, vray, "Temperature", m_fTemperature.ToString());
            XmlWrapper.CreateNode(doc, vray, "ShadowBias", m_fShadowBias.ToString());
            XmlWrapper.CreateNode(doc, vray, "Cutoff", m_fCutoff.ToString());
            XmlWrapper.CreateNode(doc, vray, "Subdivs", m_nSubdivs.ToString());
            XmlWrapper.CreateNode(doc, vray, "Units", m_nUnits.ToString());
            XmlWrapper.CreateNode(doc, vray, "ColorMode", m_nColorMode.ToString());
            XmlWrapper.CreateNode(doc, vray, "IsCastShadows", m_byIsCastShadows.ToString());
            XmlWrapper.CreateNode(doc, vray, "IsDoubleSided", m_byIsDoubleSided.ToString());
            XmlWrapper.CreateNode(doc, vray, "IsInvisible", m_byIsInvisible.ToString());
            XmlWrapper.CreateNode(doc, vray, "IsSkylightPortal", m_byIsSkylightPortal.ToString());
            XmlWrapper.CreateNode(doc, vray, "IsNoDecay", m_byIsNoDecay.ToString());
            XmlWrapper.CreateNode(doc, vray, "IsStoreWithIrradianceMap", m_byIsStoreWithIrradianceMap.ToString());
            XmlWrapper.CreateNode(doc, vray, "IsAffectDiffuse", m_byIsAffectDiffuse.ToString());
            XmlWrapper.CreateNode(doc, vray, "IsAffectSpecular", m_byIsAffectSpecular.ToString());
            XmlWrapper.CreateNode(doc, vray, "IsAffectReflections", m_byIsAffectReflections.ToString());
            XmlWrapper.CreateNode(doc, vray, "IsAmbientOnly", m_byIsAmbientOnly.ToString());
            XmlWrapper.CreateNode(doc, vray, "IntensityAt", m_fIntensityAt.ToString());
            XmlWrapper.CreateNode(doc, vray, "EmitLength", m_fEmitLength.ToString());
            XmlWrapper.CreateNode(doc, vray, "EmitWidth", m_fEmitWidth.ToString());
            XmlWrapper.CreateNode(doc, vray, "EmitRadius", m_fEmitRadius.ToString());
            XmlWrapper.CreateNode(doc, vray, "Contrast", m_fContrast.ToString());
            XmlWrapper.CreateNode(doc, vray, "SoftenDiffuseEdge", m_fSoftenDiffuseEdge.ToString());
            XmlWrapper.CreateNode(doc, vray, "ShadowGenerator", m_nShadowGenerator.ToString());
            XmlWrapper.CreateNode(doc, vray, "IntensityType", m_nIntensityType.ToString());
            XmlWrapper.CreateNode(doc, vray, "EmitLightType", m_nEmitLightType.ToString());
            XmlNode names = XmlWrapper.CreateSubNode(doc, parent, "ExecludeNames");
            for (int i = 0; i < m_lstExecludeName.Count; i++)
            {
                XmlWrapper.CreateNode(doc, names, "Name", m_lstExecludeName[i]);
            }
        }

        /// <summary>
        /// Reads what SerializeOut wrote. The kind is not read here (the loader spawned the light
        /// with it); an empty or missing link key keeps the one the light has. A light without a
        /// "Location" node fails (false); any other missing value keeps the light's default.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            Vector3 vPos;
            if (!XmlWrapper.GetVector3(parent, "Location", out vPos))
            {
                Debug.LogWarning("[EmLight.SerializeIn] No light location found.");
                return false;
            }
            SetPosition(vPos);
            string strIndex = XmlWrapper.GetAttribute(parent, "associatedIndex");
            if (!string.IsNullOrEmpty(strIndex))
            {
                AssociatedLightsIndex = strIndex;
            }
            Quaternion rot;
            if (XmlWrapper.GetRotation(parent, "Rotation", out rot))
            {
                SetRotation(rot);
            }
            XmlWrapper.GetFloat(parent, "Intensity", out m_fIntensity);
            XmlWrapper.GetColor(parent, "Color", out m_Color);
            XmlWrapper.GetFloat(parent, "Width", out m_fWidth);
            XmlWrapper.GetFloat(parent, "Height", out m_fHeight);
            XmlWrapper.GetFloat(parent, "Range", out m_fRange);
            XmlWrapper.GetFloat(parent, "SpotAngle", out m_fSpotAngle);
            m_strIES = XmlWrapper.GetNodeValue(parent, "IES") ?? "";
            IsDropCelling = XmlWrapper.GetNodeValue(parent, "DropCelling") == "1";
            XmlNode vray = parent.SelectSingleNode("VrayParam");
            if (vray != null)
            {
                XmlWrapper.GetFloat(vray, "Temperature", out m_fTemperature);
                XmlWrapper.GetFloat(vray, "ShadowBias", out m_fShadowBias);
                XmlWrapper.GetFloat(vray, "Cutoff", out m_fCutoff);
                XmlWrapper.GetInt(vray, "Subdivs", out m_nSubdivs);
                XmlWrapper.GetInt(vray, "Units", out m_nUnits);
                XmlWrapper.GetInt(vray, "ColorMode", out m_nColorMode);
                m_byIsCastShadows = GetByte(vray, "IsCastShadows", m_byIsCastShadows);
                m_byIsDoubleSided = GetByte(vray, "IsDoubleSided", m_byIsDoubleSided);
                m_byIsInvisible = GetByte(vray, "IsInvisible", m_byIsInvisible);
                m_byIsSkylightPortal = GetByte(vray, "IsSkylightPortal", m_byIsSkylightPortal);
                m_byIsNoDecay = GetByte(vray, "IsNoDecay", m_byIsNoDecay);
                m_byIsStoreWithIrradianceMap = GetByte(vray, "IsStoreWithIrradianceMap", m_byIsStoreWithIrradianceMap);
                m_byIsAffectDiffuse = GetByte(vray, "IsAffectDiffuse", m_byIsAffectDiffuse);
                m_byIsAffectSpecular = GetByte(vray, "IsAffectSpecular", m_byIsAffectSpecular);
                m_byIsAffectReflections = GetByte(vray, "IsAffectReflections", m_byIsAffectReflections);
                m_byIsAmbientOnly = GetByte(vray, "IsAmbientOnly", m_byIsAmbientOnly);
                XmlWrapper.GetFloat(vray, "IntensityAt", out m_fIntensityAt);
                XmlWrapper.GetFloat(vray, "EmitLength", out m_fEmitLength);
                XmlWrapper.GetFloat(vray, "EmitWidth", out m_fEmitWidth);
                XmlWrapper.GetFloat(vray, "EmitRadius", out m_fEmitRadius);
                XmlWrapper.GetFloat(vray, "Contrast", out m_fContrast);
                XmlWrapper.GetFloat(vray, "SoftenDiffuseEdge", out m_fSoftenDiffuseEdge);
                XmlWrapper.GetInt(vray, "ShadowGenerator", out m_nShadowGenerator);
                XmlWrapper.GetInt(vray, "IntensityType", out m_nIntensityType);
                XmlWrapper.GetInt(vray, "EmitLightType", out m_nEmitLightType);
            }
            XmlNode names = parent.SelectSingleNode("ExecludeNames");
            m_lstExecludeName = new List<string>();
            if (names != null)
            {
                foreach (XmlNode node in names.SelectNodes("Name"))
                {
                    m_lstExecludeName.Add(node.InnerText);
                }
            }
            UpdateLight();
            return true;
        }

        /// <summary>
        /// Reads a byte flag; a missing or bad value keeps the given default.
        /// </summary>
        protected static byte GetByte(XmlNode parent, string name, byte byDefault)
        {
            byte byValue;
            return byte.TryParse(XmlWrapper.GetNodeValue(parent, name), out byValue) ? byValue : byDefault;
        }

        #region ILightWrapper
        public float GetSphereSize() { return m_fEmitRadius; }
        public float GetSoftShadowAngle() { return 0f; }
        public float GetTemperature() { return m_fTemperature; }
        public float GetShadowBias() { return m_fShadowBias; }
        public float GetCutoff() { return m_fCutoff; }
        public float GetIntensityAt() { return m_fIntensityAt; }
        public float GetEmitLength() { return m_fEmitLength; }
        public float GetEmitWidth() { return m_fEmitWidth; }
        public float GetEmitRadius() { return m_fEmitRadius; }
        public float GetContrast() { return m_fContrast; }
        public float GetSoftenDiffuseEdge() { return m_fSoftenDiffuseEdge; }
        /// <summary>
        /// A light has one cone: the hotspot and the falloff are both its spot angle.
        /// </summary>
        public float GetHotspot() { return m_fSpotAngle; }
        public float GetFallOff() { return m_fSpotAngle; }
        public int GetSubdivs() { return m_nSubdivs; }
        public int GetUnits() { return m_nUnits; }
        public int GetColorMode() { return m_nColorMode; }
        public int GetShadowGenerator() { return m_nShadowGenerator; }
        public int GetIntensityType() { return m_nIntensityType; }
        public int GetEmitLightType() { return m_nEmitLightType; }
        public int GetConeShape() { return 0; }
        public byte GetIsCastShadows() { return m_byIsCastShadows; }
        public byte GetIsDoubleSided() { return m_byIsDoubleSided; }
        public byte GetIsInvisible() { return m_byIsInvisible; }
        public byte GetIsNoDecay() { return m_byIsNoDecay; }
        public byte GetIsSkylightPortal() { return m_byIsSkylightPortal; }
        public byte GetIsStoreWithIrradianceMap() { return m_byIsStoreWithIrradianceMap; }
        public byte GetIsAffectDiffuse() { return m_byIsAffectDiffuse; }
        public byte GetIsAffectSpecular() { return m_byIsAffectSpecular; }
        public byte GetIsAffectReflections() { return m_byIsAffectReflections; }
        public byte GetIsAmbientOnly() { return m_byIsAmbientOnly; }
        #endregion
    }
}
