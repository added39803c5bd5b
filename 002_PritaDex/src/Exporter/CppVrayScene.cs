/*
 * Gathers a V-Ray render scene from Unity objects and light wrappers into one value for the native
 * side. InitMeshes turns game objects into CppMesh entries and records where the object meshes
 * end. Each light Init replaces its array, copying the light values as they are and converting
 * positions, directions and colors. The internal static helpers are also called by CppScene, so
 * both scene types share the same meshes, sun, area lights and colors. Every exclude list is
 * copied into unmanaged memory, and the light keeps only a pointer and a count.
 */
using System;
using UnityEngine;
using PritaDex.Utility;

namespace PritaDex.Exporter
{
    /// <summary>
    /// A scene for the V-Ray renderer: camera, render settings, meshes and lights, in render
    /// space. Light values are taken from each ILightWrapper as they are; only positions,
    /// directions (from the light's Transform) and colors (from Color32) are converted.
    /// </summary>
    public struct CppVrayScene
    {
        /// <summary>
        /// Held by value. SetCameraInfo stores a copy, so later changes to the caller's
        /// CppCameraInfo do not reach the scene.
        /// </summary>
        public CppCameraInfo CameraInfo;
        public CppVrayRenderingSetting VrayRenderingSetting;
        /// <summary>
        /// The object meshes first, then the house meshes; light exclude offsets count into the
        /// object meshes.
        /// </summary>
        public CppMesh[] Meshes;
        /// <summary>
        /// Written only through BuildMeshes' out parameter in InitMeshes. It is the index in Meshes
        /// where the house meshes begin.
        /// </summary>
        public int ObjectMeshNum;
        public VRAYPOINTLIGHT[] PointLights;
        public VRAYSPOTLIGHT[] SpotLights;
        public VRAYAREALIGHT[] AreaLights;
        public VRAYDIRECTIONLIHGT DirectionalLight;
        /// <summary>
        /// 1 when DirectionalLight holds a sun, 0 when the scene has none.
        /// </summary>
        public Byte HasDirectionalLight;

        public void SetCameraInfo(CppCameraInfo cameraInfo) { CameraInfo = cameraInfo; }

        public void SetVrayRendingSetting(CppVrayRenderingSetting setting) { VrayRenderingSetting = setting; }

        public void InitMeshes(GameObject[] objectMeshes, GameObject[] houseMeshes)
        {
            Meshes = BuildMeshes(objectMeshes, houseMeshes, out ObjectMeshNum);
        }

        /// <summary>
        /// Sets the sun; null leaves the scene without one.
        /// </summary>
        public void AddVrayDirectionalLight(ILightWrapper light)
        {
            // Both fields are set on every call, so a null light also replaces any sun set earlier
            // with an empty default.
            HasDirectionalLight = (byte)(light != null ? 1 : 0);
            DirectionalLight = light != null ? ToDirectional(light) : new VRAYDIRECTIONLIHGT();
        }

        public void InitVrayPointLights(ILightWrapper[] lights)
        {
            // The array is rebuilt on each call. An empty input gives an empty array, and a null
            // input throws at lights.Length.
            PointLights = new VRAYPOINTLIGHT[lights.Length];
            for (int i = 0; i < lights.Length; ++i)
            {
                ILightWrapper light = lights[i];
                VRAYPOINTLIGHT item = new VRAYPOINTLIGHT();
                item.Color = ToColor(light.GetColor());
                item.Position = DataUtilsWrapper.ToRenderPoint(light.GetTransform().position);
                item.SphereSize = light.GetSphereSize();
                item.LightBound = light.GetRange();
                item.Brightness = light.GetIntensity();
                item.Temperature = light.GetTemperature();
                item.ShadowBias = light.GetShadowBias();
                item.Cutoff = light.GetCutoff();
                item.Subdivs = light.GetSubdivs();
                item.Units = light.GetUnits();
                item.ColorMode = light.GetColorMode();
                // ExcludeNum is filled through the out parameter, and each light gets its own
                // unmanaged block.
                item.ExcludeList = ToExcludeList(light, out item.ExcludeNum);
                item.IsCastShadows = light.GetIsCastShadows();
                item.IsDoubleSided = light.GetIsDoubleSided();
                item.IsInvisible = light.GetIsInvisible();
                item.IsNoDecay = light.GetIsNoDecay();
                item.IsSkylightPortal = light.GetIsSkylightPortal();
                item.IsStoreWithIrradianceMap = light.GetIsStoreWithIrradianceMap();
                item.IsAffectDiffuse = light.GetIsAffectDiffuse();
                item.IsAffectSpecular = light.GetIsAffectSpecular();
                item.IsAffectReflections = light.GetIsAffectReflections();
                PointLights[i] = item;
            }
        }

        public void InitVraySpotLights(ILightWrapper[] lights)
        {
            SpotLights = new VRAYSPOTLIGHT[lights.Length];
            for (int i = 0; i < lights.Length; ++i)
            {
                ILightWrapper light = lights[i];
                VRAYSPOTLIGHT item = new VRAYSPOTLIGHT();
                // The IES data comes from the light's IES string. None of the point or area light
                // builders read it.
                item.IESFile.InitFromString(light.GetIES());
                item.Color = ToColor(light.GetColor());
                item.Position = DataUtilsWrapper.ToRenderPoint(light.GetTransform().position);
                // The direction is the transform's forward axis, converted with ToRenderVector.
                // Position goes through ToRenderPoint instead.
                item.Direction = DataUtilsWrapper.ToRenderVector(light.GetTransform().forward);
                item.SphereSize = light.GetSphereSize();
                item.LightBound = light.GetRange();
                item.Brightness = light.GetIntensity();
                item.InnerConeAngle = light.GetHotspot();
                item.OuterConeAngle = light.GetFallOff();
                item.IntensityAt = light.GetIntensityAt();
                item.EmitLength = light.GetEmitLength();
                item.EmitWidth = light.GetEmitWidth();
                item.EmitRadius = light.GetEmitRadius();
                item.Contrast = light.GetContrast();
                item.SoftenDiffuseEdge = light.GetSoftenDiffuseEdge();
                item.Subdivs = light.GetSubdivs();
                item.ShadowGenerator = light.GetShadowGenerator();
                item.IntensityType = light.GetIntensityType();
                item.EmitLightType = light.GetEmitLightType();
                item.ExcludeList = ToExcludeList(light, out item.ExcludeNum);
                item.IsAffectDiffuse = light.GetIsAffectDiffuse();
                item.IsAffectSpecular = light.GetIsAffectSpecular();
                item.IsAmbientOnly = light.GetIsAmbientOnly();
                SpotLights[i] = item;
            }
        }

        public void InitVrayAreaLights(ILightWrapper[] lights)
        {
            AreaLights = ToAreaLights(lights);
        }

        /// <summary>
        /// With 2 object meshes and 3 house meshes, the array has 5 entries: indices 0 to 1 come
        /// from objectMeshes and 2 to 4 from houseMeshes[0..2]. The out count is 2.
        /// </summary>
        internal static CppMesh[] BuildMeshes(GameObject[] objectMeshes, GameObject[] houseMeshes, out int nObjectMeshNum)
        {
            nObjectMeshNum = objectMeshes.Length;
            CppMesh[] meshes = new CppMesh[objectMeshes.Length + houseMeshes.Length];
            for (int i = 0; i < meshes.Length; ++i)
            {
                // Each element is filled in place through ref, which works because the array holds
                // structs.
                CppMesh.InitFromMesh(i < objectMeshes.Length ? objectMeshes[i] : houseMeshes[i - objectMeshes.Length], ref meshes[i]);
            }
            return meshes;
        }

        internal static VRAYDIRECTIONLIHGT ToDirectional(ILightWrapper light)
        {
            // Used for both the V-Ray and the built-in scene. It takes the sun's position as well
            // as its direction.
            VRAYDIRECTIONLIHGT item = new VRAYDIRECTIONLIHGT();
            item.Color = ToColor(light.GetColor());
            item.Direction = DataUtilsWrapper.ToRenderVector(light.GetTransform().forward);
            item.Position = DataUtilsWrapper.ToRenderPoint(light.GetTransform().position);
            item.Brightness = light.GetIntensity();
            item.SoftShadowAngel = light.GetSoftShadowAngle();
            item.Hotspot = light.GetHotspot();
            item.FallOff = light.GetFallOff();
            item.ShadowGenerator = light.GetShadowGenerator();
            item.ConeShape = light.GetConeShape();
            item.ExcludeList = ToExcludeList(light, out item.ExcludeNum);
            item.IsCastShadows = light.GetIsCastShadows();
            return item;
        }

        internal static VRAYAREALIGHT[] ToAreaLights(ILightWrapper[] lights)
        {
            VRAYAREALIGHT[] result = new VRAYAREALIGHT[lights.Length];
            for (int i = 0; i < lights.Length; ++i)
            {
                ILightWrapper light = lights[i];
                // The transform is read once. Its forward, right and up axes give Dir, UDir and
                // VDir, while the width and height give the rectangle's lengths along U and V.
                Transform transform = light.GetTransform();
                VRAYAREALIGHT item = new VRAYAREALIGHT();
                item.Color = ToColor(light.GetColor());
                item.Position = DataUtilsWrapper.ToRenderPoint(transform.position);
                item.Dir = DataUtilsWrapper.ToRenderVector(transform.forward);
                item.UDir = DataUtilsWrapper.ToRenderVector(transform.right);
                item.VDir = DataUtilsWrapper.ToRenderVector(transform.up);
                item.Brightness = light.GetIntensity();
                item.UDirLength = light.GetWidth();
                item.VDirLength = light.GetHeight();
                item.Temperature = light.GetTemperature();
                item.ShadowBias = light.GetShadowBias();
                item.Cutoff = light.GetCutoff();
                item.Subdivs = light.GetSubdivs();
                item.Units = light.GetUnits();
                item.ColorMode = light.GetColorMode();
                item.ExcludeList = ToExcludeList(light, out item.ExcludeNum);
                item.IsCastShadows = light.GetIsCastShadows();
                item.IsDoubleSided = light.GetIsDoubleSided();
                item.IsInvisible = light.GetIsInvisible();
                item.IsNoDecay = light.GetIsNoDecay();
                item.IsSkylightPortal = light.GetIsSkylightPortal();
                item.IsStoreWithIrradianceMap = light.GetIsStoreWithIrradianceMap();
                item.IsAffectDiffuse = light.GetIsAffectDiffuse();
                item.IsAffectSpecular = light.GetIsAffectSpecular();
                item.IsAffectReflections = light.GetIsAffectReflections();
                result[i] = item;
            }
            return result;
        }

        internal static FVector ToColor(Color32 color)
        {
            // Scales the 0–255 channels to the 0–1 range and drops alpha. For example, (255, 128,
            // 0) becomes (1, 0.502, 0).
            return new FVector(color.r / 255f, color.g / 255f, color.b / 255f);
        }

        /// <summary>
        /// The light's exclude offsets in unmanaged memory (AllocHGlobal, kept for the scene's
        /// native reader); none gives a zero pointer and a count of zero.
        /// </summary>
        internal static IntPtr ToExcludeList(ILightWrapper light, out int nCount)
        {
            // A null or empty list allocates nothing and returns a zero pointer with a count of 0.
            int[] excludes = light.GetExcludeList();
            nCount = excludes != null ? excludes.Length : 0;
            if (nCount == 0)
            {
                return IntPtr.Zero;
            }
            IntPtr ptr = IntPtr.Zero;
            // ptr starts at zero and is filled through ref. Nothing in this struct frees the
            // block.
            StaticFuncs.InitIntPtrFromStructArray(ref ptr, excludes);
            return ptr;
        }
    }
}
