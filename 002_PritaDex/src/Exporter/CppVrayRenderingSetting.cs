/*
 * Field-for-field mirror of the native V-Ray settings block, filled through the setters and handed
 * to CppVrayScene by SetVrayRendingSetting. Sequential layout with Pack = 1 means declaration
 * order is the byte layout, with no padding. Moving, adding or retyping a field shifts the offsets
 * of every field after it. The setters only assign. Because the struct is a value type, a setter
 * called on a copy, such as the copy a scene already holds, leaves the other copy unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// V-Ray render settings of a scene, packed to one byte like every struct for the native side.
    /// Switches (FilterOn, GiAoOn, DmcTimeDependent) are 1 for on, 0 for off.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CppVrayRenderingSetting
    {
        /// <summary>
        /// All 28 fields are 4 bytes wide (float or Int32), so the block is 112 bytes.
        /// ColorMappingBrightMult sits at offset 0 and LightcacheSubdivs at offset 108.
        /// </summary>
        public float ColorMappingBrightMult;
        public float ColorMappingDarkMult;
        public float ColorMappingGamma;
        /// <summary>
        /// The integer fields are declared as Int32, so each one stays 4 bytes wide and the offsets
        /// that follow it do not change.
        /// </summary>
        public Int32 ColorMappingType;
        public float DmcEarlyTerminationAmount;
        public Int32 DmcEarlyTerminationMinSamples;
        public float DmcEarlyTerminationThreshold;
        public float DmcSubdivsMult;
        /// <summary>
        /// Kept as a 4-byte Int32 like the other switches, not as a Byte flag like
        /// CppCameraInfo.Stereo360, so the block stays a run of 4-byte fields.
        /// </summary>
        public Int32 DmcTimeDependent;
        public Int32 FilterKernel;
        public Int32 FilterOn;
        public float FilterParamA;
        public float FilterParamB;
        public float FilterParamC;
        public float FilterSize;
        public float GiAoAmount;
        public Int32 GiAoOn;
        public float GiAoRadius;
        public Int32 GiAoSubdivs;
        public Int32 GiIrradmapInterpSamples;
        public Int32 GiIrradmapMaxRate;
        public Int32 GiIrradmapMinRate;
        public Int32 GiIrradmapPreset;
        public Int32 GiIrradmapSubdivs;
        public Int32 ImageSamplerShadingRate;
        public Int32 ImageSamplerType;
        public float LightcacheSampleSize;
        public Int32 LightcacheSubdivs;

        /// <summary>
        /// Each setter writes its field on the instance it is called on. Set every value before
        /// passing the struct on, because the receiver stores its own copy.
        /// </summary>
        public void SetColorMappingBrightMult(float fValue)
        {
            ColorMappingBrightMult = fValue;
        }

        public void SetColorMappingDarkMult(float fValue)
        {
            ColorMappingDarkMult = fValue;
        }

        public void SetColorMappingGamma(float fValue)
        {
            ColorMappingGamma = fValue;
        }

        public void SetColorMappingType(int nValue)
        {
            ColorMappingType = nValue;
        }

        public void SetDmcEarlyTerminationAmount(float fValue)
        {
            DmcEarlyTerminationAmount = fValue;
        }

        public void SetDmcEarlyTerminationMinSamples(int nValue)
        {
            DmcEarlyTerminationMinSamples = nValue;
        }

        public void SetDmcEarlyTerminationThreshold(float fValue)
        {
            DmcEarlyTerminationThreshold = fValue;
        }

        public void SetDmcSubdivsMult(float fValue)
        {
            DmcSubdivsMult = fValue;
        }

        public void SetDmcTimeDependent(int nValue)
        {
            DmcTimeDependent = nValue;
        }

        public void SetFilterKernel(int nValue)
        {
            FilterKernel = nValue;
        }

        public void SetFilterOn(int nValue)
        {
            FilterOn = nValue;
        }

        public void SetFilterParamA(float fValue)
        {
            FilterParamA = fValue;
        }

        public void SetFilterParamB(float fValue)
        {
            FilterParamB = fValue;
        }

        public void SetFilterParamC(float fValue)
        {
            FilterParamC = fValue;
        }

        public void SetFilterSize(float fValue)
        {
            FilterSize = fValue;
        }

        public void SetGiAoAmount(float fValue)
        {
            GiAoAmount = fValue;
        }

        public void SetGiAoOn(int nValue)
        {
            GiAoOn = nValue;
        }

        public void SetGiAoRadius(float fValue)
        {
            GiAoRadius = fValue;
        }

        public void SetGiAoSubdivs(int nValue)
        {
            GiAoSubdivs = nValue;
        }

        public void SetGiIrradmapInterpSamples(int nValue)
        {
            GiIrradmapInterpSamples = nValue;
        }

        public void SetGiIrradmapMaxRate(int nValue)
        {
            GiIrradmapMaxRate = nValue;
        }

        public void SetGiIrradmapMinRate(int nValue)
        {
            GiIrradmapMinRate = nValue;
        }

        public void SetGiIrradmapPreset(int nValue)
        {
            GiIrradmapPreset = nValue;
        }

        public void SetGiIrradmapSubdivs(int nValue)
        {
            GiIrradmapSubdivs = nValue;
        }

        public void SetImageSamplerShadingRate(int nValue)
        {
            ImageSamplerShadingRate = nValue;
        }

        public void SetImageSamplerType(int nValue)
        {
            ImageSamplerType = nValue;
        }

        public void SetLightcacheSampleSize(float fValue)
        {
            LightcacheSampleSize = fValue;
        }

        /// <summary>
        /// The last field of the layout. A new field added after it would start at offset 112 and
        /// change the block's size.
        /// </summary>
        public void SetLightcacheSubdivs(int nValue)
        {
            LightcacheSubdivs = nValue;
        }
    }
}
