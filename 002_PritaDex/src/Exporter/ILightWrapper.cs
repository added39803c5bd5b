/*
 * Declares one getter per light setting, returning floats, ints, bytes and a string that match the
 * field types of the packed light structs, alongside Unity's Color32, Transform and LightType.
 */
using UnityEngine;


namespace PritaDex.Exporter
{
    public interface ILightWrapper
    {
        float GetIntensity();

        float GetWidth();

        float GetHeight();

        float GetSphereSize();

        float GetSoftShadowAngle();

        float GetTemperature();

        float GetShadowBias();

        float GetCutoff();

        float GetIntensityAt();

        float GetEmitLength();

        float GetEmitWidth();

        float GetEmitRadius();

        float GetContrast();

        float GetSoftenDiffuseEdge();

        float GetHotspot();

        float GetFallOff();

        int GetSubdivs();

        int GetUnits();

        int GetColorMode();

        int GetShadowGenerator();

        int GetIntensityType();

        int GetEmitLightType();

        int GetConeShape();

        /// <summary>
        /// Returns a managed int array, whereas the light structs store an ExcludeNum count field
        /// plus an IntPtr ExcludeList field.
        /// </summary>
        int[] GetExcludeList();

        /// <summary>
        /// Flags come back as byte rather than bool, the same type as the Is fields in the packed
        /// light structs.
        /// </summary>
        byte GetIsCastShadows();

        byte GetIsDoubleSided();

        byte GetIsInvisible();

        byte GetIsNoDecay();

        byte GetIsSkylightPortal();

        byte GetIsStoreWithIrradianceMap();

        byte GetIsAffectDiffuse();

        byte GetIsAffectSpecular();

        byte GetIsAffectReflections();

        byte GetIsAmbientOnly();

        string GetIES();

        Color32 GetColor();

        Transform GetTransform();

        float GetRange();

        float GetSpotAngle();

        LightType GetLightType();
    }
}
