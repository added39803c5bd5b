using System;
using UnityEngine;

namespace PritaDex.Exporter
{
    /// <summary>
    /// A scene for the built-in renderer: camera, post-processing and lighting settings, meshes
    /// and lights, in render space. Light values are taken from each ILightWrapper as they are;
    /// only positions, directions and colors are converted.
    /// </summary>
    public struct CppScene
    {
        public CppCameraInfo CameraInfo;
        public CppPostProcessSetting PostProcessSetting;
        public CppLightSULSetting LightSULSetting;
        /// <summary>
        /// The object meshes first, then the house meshes.
        /// </summary>
        public CppMesh[] Meshes;
        public int ObjectMeshNum;
        public POINTLIGHT[] PointLights;
        public SPOTLIGHT[] SpotLights;
        public VRAYAREALIGHT[] AreaLights;
        public VRAYDIRECTIONLIHGT DirectionalLight;
        /// <summary>
        /// 1 when DirectionalLight holds a sun, 0 when the scene has none.
        /// </summary>
        public Byte HasDirectionalLight;

        public void SetCameraInfo(CppCameraInfo cameraInfo) { CameraInfo = cameraInfo; }

        public void SetPostProcessSetting(CppPostProcessSetting setting) { PostProcessSetting = setting; }

        public void SetLightSULSetting(CppLightSULSetting setting) { LightSULSetting = setting; }

        public void InitMeshes(GameObject[] objectMeshes, GameObject[] houseMeshes)
        {
            Meshes = CppVrayScene.BuildMeshes(objectMeshes, houseMeshes, out ObjectMeshNum);
        }

        /// <summary>
        /// Sets the sun; null leaves the scene without one.
        /// </summary>
        public void AddDirectionalLight(ILightWrapper light)
        {
            HasDirectionalLight = (byte)(light != null ? 1 : 0);
            DirectionalLight = light != null ? CppVrayScene.ToDirectional(light) : new VRAYDIRECTIONLIHGT();
        }

        public void InitPointLights(ILightWrapper[] lights)
        {
            PointLights = new POINTLIGHT[lights.Length];
            for (int i = 0; i < lights.Length; ++i)
            {
                POINTLIGHT item = new POINTLIGHT();
                item.Color = CppVrayScene.ToColor(lights[i].GetColor());
                item.Position = DataUtilsWrapper.ToRenderPoint(lights[i].GetTransform().position);
                item.SphereSize = lights[i].GetSphereSize();
                item.LightBound = lights[i].GetRange();
                item.Brightness = lights[i].GetIntensity();
                PointLights[i] = item;
            }
        }

        public void InitSpotLights(ILightWrapper[] lights)
        {
            SpotLights = new SPOTLIGHT[lights.Length];
            for (int i = 0; i < lights.Length; ++i)
            {
                SPOTLIGHT item = new SPOTLIGHT();
                item.IESFile.InitFromString(lights[i].GetIES());
                item.Color = CppVrayScene.ToColor(lights[i].GetColor());
                item.Position = DataUtilsWrapper.ToRenderPoint(lights[i].GetTransform().position);
                item.Direction = DataUtilsWrapper.ToRenderVector(lights[i].GetTransform().forward);
                item.SphereSize = lights[i].GetSphereSize();
                item.LightBound = lights[i].GetRange();
                item.Brightness = lights[i].GetIntensity();
                item.InnerConeAngle = lights[i].GetHotspot();
                item.OuterConeAngle = lights[i].GetFallOff();
                SpotLights[i] = item;
            }
        }

        public void InitAreaLights(ILightWrapper[] lights)
        {
            AreaLights = CppVrayScene.ToAreaLights(lights);
        }
    }
}
