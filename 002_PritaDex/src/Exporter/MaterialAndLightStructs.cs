/*
 * Declares packed material and light records and a numbering of texture kinds. Every struct uses
 * sequential layout with 1-byte packing, so its bytes follow field order with no padding between
 * fields. Material records nest FILEINFO and MATINFO by value. VRAYPOINTLIGHT and VRAYSPOTLIGHT
 * begin with exactly the fields of POINTLIGHT and SPOTLIGHT and append their extra settings after
 * them.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.InteropServices;

using UnityEngine;
using System.Xml.Schema;

namespace PritaDex.Exporter
{    
    /// <summary>
    /// With Pack = 1, reordering, adding or removing a field shifts every later byte, so the
    /// declared field order is the binary layout itself.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MODELMATINFO
    {
        public FILEINFO MatFile;
        public Int32 FirstIndex;
        public Int32 NumTriangles;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SCENEMATINFO
    {
        public FILEINFO MatFile;
        public Int32 ElementIndex;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MATFILE
    {
        /// <summary>
        /// MATINFO is nested by value, so the whole material record sits inline right after its
        /// FILEINFO rather than being referenced.
        /// </summary>
        public FILEINFO file;
        public MATINFO material;
    }
    
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MATINFO
    {
        /// <summary>
        /// The seven texture slots run in the same order as TextureType values 0 to 6, so
        /// ETT_Diffuse (1) corresponds to the second slot, DiffuseTexture.
        /// </summary>
        public FILEINFO EmissiveTexture;
        public FILEINFO DiffuseTexture;
        public FILEINFO SpecularTexture;
        public FILEINFO MaskTexture;
        public FILEINFO NormalTexture;
        public FILEINFO GlossTexture;
        public FILEINFO RefractGlossTexture;
        public LIGHTSETTING LightSetting;
        public FVector DiffuseColor;
        public FVector EmissiveColor;
        public FVector4 ReflectColor;
        public FVector4 TransmissionColor;
        /// <summary>
        /// The size group puts TransmissionSize where the texture slots have the mask, and the UV
        /// scale and offset groups start with Diffuse then Emissive, so these groups do not line up
        /// with TextureType numbering.
        /// </summary>
        public FVector2D EmissiveSize;
        public FVector2D DiffuseSize;
        public FVector2D SpecularSize;
        public FVector2D TransmissionSize;
        public FVector2D NormalSize;
        public FVector2D GlossSize;
        public FVector2D RefractGlossSize;
        public FVector2D DiffuseTextureUVScale;
        public FVector2D EmissiveTextureUVScale;
        public FVector2D MaskTextureUVScale;
        public FVector2D NormalTextureUVScale;
        public FVector2D SpecularTextureUVScale;
        public FVector2D GlossTextureUVScale;
        public FVector2D RefractGlossTextureUVScale;
        public FVector2D DiffuseTextureUVOffset;
        public FVector2D EmissiveTextureUVOffset;
        public FVector2D MaskTextureUVOffset;
        public FVector2D NormalTextureUVOffset;
        public FVector2D SpecularTextureUVOffset;
        public FVector2D GlossTextureUVOffset;
        public FVector2D RefractGlossTextureUVOffset;
        public float EmissiveBoost;
        public float DiffuseBoost;
        public float SpecularBoost;
        public float OpacityMaskClipValue;
        /// <summary>
        /// A single byte flag closes the struct, and with 1-byte packing no padding follows it.
        /// </summary>
        public byte TwoSided;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VRAYDIRECTIONLIHGT
    {
        public FVector Color;

        public FVector Direction;

        public FVector Position;

        public float Brightness;

        public float SoftShadowAngel;

        public float Hotspot;

        public float FallOff;

        public Int32 ShadowGenerator;

        public Int32 ConeShape;

        public Int32 ExcludeNum;

        /// <summary>
        /// IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, so this struct's size
        /// depends on the process; the field holds only an address, not the list itself.
        /// </summary>
        public IntPtr ExcludeList;

        public Byte IsCastShadows;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct POINTLIGHT
    {
        public FVector Color;
        public FVector Position;
        public float SphereSize;
        public float LightBound;
        public float Brightness;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VRAYPOINTLIGHT
    {
        /// <summary>
        /// These first five fields repeat POINTLIGHT in the same order, with the extra settings
        /// appended after Brightness.
        /// </summary>
        public FVector Color;
        public FVector Position;
        public float SphereSize;
        public float LightBound;
        public float Brightness;
        public float Temperature;
        public float ShadowBias;
        public float Cutoff;
        
        public Int32 Subdivs;
        public Int32 Units;
        public Int32 ColorMode;
        public Int32 ExcludeNum;
        public IntPtr ExcludeList;
        /// <summary>
        /// The nine trailing flags take one byte each, 9 bytes in total with nothing between them.
        /// </summary>
        public Byte IsCastShadows;
        public Byte IsDoubleSided;
        public Byte IsInvisible;
        public Byte IsNoDecay;
        public Byte IsSkylightPortal;
        public Byte IsStoreWithIrradianceMap;
        public Byte IsAffectDiffuse;
        public Byte IsAffectSpecular;
        public Byte IsAffectReflections;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SPOTLIGHT
    {
        public FILEINFO IESFile;
        public FVector Color;
        public FVector Position;
        public FVector Direction;
        public float SphereSize;
        public float LightBound;
        public float Brightness;
        public float InnerConeAngle;
        public float OuterConeAngle;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VRAYSPOTLIGHT
    {
        /// <summary>
        /// The first nine fields match SPOTLIGHT field for field; the extra settings follow
        /// OuterConeAngle.
        /// </summary>
        public FILEINFO IESFile;
        public FVector Color;
        public FVector Position;
        public FVector Direction;
        public float SphereSize;
        public float LightBound;
        public float Brightness;
        public float InnerConeAngle;
        public float OuterConeAngle;
        public float IntensityAt;
        public float EmitLength;
        public float EmitWidth;
        public float EmitRadius;
        public float Contrast;
        public float SoftenDiffuseEdge;

        public Int32 Subdivs;
        public Int32 ShadowGenerator;
        public Int32 IntensityType;
        public Int32 EmitLightType;
        public Int32 ExcludeNum;
        public IntPtr ExcludeList;
        public Byte IsAffectDiffuse;
        public Byte IsAffectSpecular;
        public Byte IsAmbientOnly;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VRAYAREALIGHT
    {
        public FVector Color;

        public FVector Position;

        public FVector Dir;

        public FVector UDir;

        public FVector VDir;

        public float Brightness;

        public float UDirLength;

        public float VDirLength;

        public float Temperature;

        public float ShadowBias;

        public float Cutoff;

        public Int32 Subdivs;

        public Int32 Units;

        public Int32 ColorMode;

        public Int32 ExcludeNum;

        public IntPtr ExcludeList;

        public Byte IsCastShadows;

        public Byte IsDoubleSided;

        public Byte IsInvisible;
        
        public Byte IsNoDecay;
        
        public Byte IsSkylightPortal;
        
        public Byte IsStoreWithIrradianceMap;
        
        public Byte IsAffectDiffuse;

        public Byte IsAffectSpecular;

        public Byte IsAffectReflections;
    }

    /// <summary>
    /// Numbers the texture kinds 0 to 6; ETT_Max = 7 is one past the last, equal to the count of
    /// texture slots in MATINFO.
    /// </summary>
    public enum TextureType
    {
        /** Emissive light texture */
        ETT_Emissive = 0,
        /** Diffuse texture */
        ETT_Diffuse = 1,
        /** Specular texture */
        ETT_Specular = 2,
        /** Mask texture */
        ETT_Mask = 3,
        /** Normal texture */
        ETT_Normal = 4,
        /** Gloss texture */
        ETT_Gloss = 5,
        /** Refract Gloss texture */
        ETT_RefractGloss = 6,
        /** Max texture */
        ETT_Max = 7
    }
}
