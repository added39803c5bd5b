using System.Collections.Generic;
using PritaDex.Exporter;
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// The house's artificial sun: one directional light placed on the plan at Postion and aimed
    /// at a target (the floor's centre) from AngleX degrees above the horizon. It keeps its colour,
    /// intensity and V-Ray shadow settings, sends UnrealSunColorEvent, UnrealSunIntensityEvent,
    /// UnrealSunAngleXEvent or UnrealSunAngleYEvent to its observers when one of those changes, and
    /// makes its light object the first time it is asked for it.
    /// </summary>
    public class UnrealSun : IObserved, ILightWrapper
    {
        /// <summary>
        /// The sun values a light group saves and applies again.
        /// </summary>
        public struct UnrealSunParameters
        {
            public float AngleX;
            public float AngleY;
            public Color SunColor;
            public float Intensity;
            public Vector3 Position;
            public bool IsActive;
        }

        protected List<IObserver> m_lstObservers = new List<IObserver>();
        protected GameObject m_objSun = null;
        protected float m_fAngleX = 45f;
        protected float m_fAngleY = 0f;
        protected Color m_SunColor = Color.white;
        protected float m_fIntensity = 2f;
        protected Vector3 m_vPostion = Vector3.zero;
        protected bool m_bIsLightOn = true;
        protected List<string> m_lstExecludeName = new List<string>();
        protected List<int> m_lstExclude = new List<int>();

        /// <summary>
        /// Elevation of the sun above the horizon, in degrees.
        /// </summary>
        public float AngleX
        {
            get { return m_fAngleX; }
            set
            {
                if (m_fAngleX != value)
                {
                    m_fAngleX = value;
                    Notify(new UnrealSunAngleXEvent());
                }
            }
        }

        /// <summary>
        /// Heading of the sunlight around the vertical axis, in degrees; SetSun sets it from where
        /// the sun stands.
        /// </summary>
        public float AngleY
        {
            get { return m_fAngleY; }
            set
            {
                if (m_fAngleY != value)
                {
                    m_fAngleY = value;
                    Notify(new UnrealSunAngleYEvent());
                }
            }
        }

        public Color SunColor
        {
            get { return m_SunColor; }
            set
            {
                if (m_SunColor != value)
                {
                    m_SunColor = value;
                    UpdateLight();
                    Notify(new UnrealSunColorEvent());
                }
            }
        }

        public float Intensity
        {
            get { return m_fIntensity; }
            set
            {
                if (m_fIntensity != value)
                {
                    m_fIntensity = value;
                    UpdateLight();
                    Notify(new UnrealSunIntensityEvent());
                }
            }
        }

        /// <summary>
        /// Where the sun stands; SetSun lifts it to the height its angle gives.
        /// </summary>
        public Vector3 Postion
        {
            get { return m_vPostion; }
            set { m_vPostion = value; }
        }

        /// <summary>
        /// Whether the sun shines; SetSunActive switches it and its light object.
        /// </summary>
        public bool IsLightOn
        {
            get { return m_bIsLightOn; }
            set { m_bIsLightOn = value; }
        }

        public byte IsCastShadows { get; set; } = 1;
        public int ShadowGenerator { get; set; } = 0;
        public float Hotspot { get; set; } = 43f;
        public float FallOff { get; set; } = 45f;
        public int ConeShape { get; set; } = 0;

        /// <summary>
        /// Names of the objects the sun leaves out; the exporter turns them into SetExcludeList.
        /// </summary>
        public List<string> ExecludeNameList
        {
            get { return m_lstExecludeName; }
            set { m_lstExecludeName = value != null ? value : new List<string>(); }
        }

        public void SetExcludeList(List<int> lstExclude)
        {
            m_lstExclude = lstExclude != null ? lstExclude : new List<int>();
        }

        public void AddObserver(IObserver observer)
        {
            if (observer != null && !m_lstObservers.Contains(observer))
            {
                m_lstObservers.Add(observer);
            }
        }

        public void RemoveObserver(IObserver observer)
        {
            m_lstObservers.Remove(observer);
        }

        public void Notify(ObservedEvent e)
        {
            // A copy, so an observer may detach itself while it is told.
            IObserver[] arrObservers = m_lstObservers.ToArray();
            for (int i = 0; i < arrObservers.Length; i++)
            {
                arrObservers[i].OnNotify(this, e);
            }
        }

        /// <summary>
        /// The sun's light object, made (a directional light named "UnrealSun") on the first call.
        /// </summary>
        public GameObject GetSun()
        {
            if (m_objSun == null)
            {
                m_objSun = new GameObject("UnrealSun");
                Light light = m_objSun.AddComponent<Light>();
                light.type = LightType.Directional;
                light.shadows = LightShadows.Soft;
                m_objSun.SetActive(m_bIsLightOn);
                UpdateLight();
            }
            return m_objSun;
        }

        /// <summary>
        /// Switches the sun on or off.
        /// </summary>
        public void SetSunActive(bool bActive)
        {
            m_bIsLightOn = bActive;
            GetSun().SetActive(bActive);
        }

        /// <summary>
        /// Aims the sun at vTarget from its plan position at fAngleX degrees of elevation: stores
        /// the angle, lifts the sun to the height that angle gives over its plan distance from the
        /// target and turns the light to shine at the target. A sun standing right above the target
        /// shines straight down.
        /// </summary>
        public void SetSun(float fAngleX, Vector3 vTarget)
        {
            AngleX = fAngleX;
            Vector3 vFlat = vTarget - m_vPostion;
            vFlat.y = 0f;
            float fDistance = vFlat.magnitude;
            if (fDistance > 1E-4f)
            {
                AngleY = Quaternion.LookRotation(vFlat).eulerAngles.y;
            }
            m_vPostion.y = vTarget.y + fDistance * Mathf.Tan(Mathf.Clamp(fAngleX, 0f, 89.9f) * Mathf.Deg2Rad);
            Transform trans = GetSun().transform;
            trans.position = m_vPostion;
            trans.rotation = fDistance > 1E-4f ? Quaternion.Euler(fAngleX, m_fAngleY, 0f) : Quaternion.Euler(90f, m_fAngleY, 0f);
        }

        protected void UpdateLight()
        {
            if (m_objSun == null)
            {
                return;
            }
            Light light = m_objSun.GetComponent<Light>();
            if (light != null)
            {
                light.color = m_SunColor;
                light.intensity = m_fIntensity;
            }
        }

        #region ILightWrapper
        public float GetIntensity() { return m_fIntensity; }
        public float GetWidth() { return 0f; }
        public float GetHeight() { return 0f; }
        public float GetSphereSize() { return 0f; }
        public float GetSoftShadowAngle() { return 0f; }
        public float GetTemperature() { return 6500f; }
        public float GetShadowBias() { return 0.02f; }
        public float GetCutoff() { return 0.001f; }
        public float GetIntensityAt() { return 1f; }
        public float GetEmitLength() { return 0f; }
        public float GetEmitWidth() { return 0f; }
        public float GetEmitRadius() { return 0f; }
        public float GetContrast() { return 0f; }
        public float GetSoftenDiffuseEdge() { return 0f; }
        public float GetHotspot() { return Hotspot; }
        public float GetFallOff() { return FallOff; }
        public int GetSubdivs() { return 8; }
        public int GetUnits() { return 0; }
        public int GetColorMode() { return 0; }
        public int GetShadowGenerator() { return ShadowGenerator; }
        public int GetIntensityType() { return 0; }
        public int GetEmitLightType() { return 0; }
        public int GetConeShape() { return ConeShape; }
        public int[] GetExcludeList() { return m_lstExclude.ToArray(); }
        public byte GetIsCastShadows() { return IsCastShadows; }
        public byte GetIsDoubleSided() { return 0; }
        public byte GetIsInvisible() { return 1; }
        public byte GetIsNoDecay() { return 0; }
        public byte GetIsSkylightPortal() { return 0; }
        public byte GetIsStoreWithIrradianceMap() { return 0; }
        public byte GetIsAffectDiffuse() { return 1; }
        public byte GetIsAffectSpecular() { return 1; }
        public byte GetIsAffectReflections() { return 1; }
        public byte GetIsAmbientOnly() { return 0; }
        public string GetIES() { return ""; }
        public Color32 GetColor() { return m_SunColor; }
        public Transform GetTransform() { return GetSun().transform; }
        public float GetRange() { return 0f; }
        public float GetSpotAngle() { return 0f; }
        public LightType GetLightType() { return LightType.Directional; }
        #endregion
    }
}
