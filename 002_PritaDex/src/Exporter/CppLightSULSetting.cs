using System;
using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// Lighting settings of a scene render: iteration counts, the 360 cube flag (1 for a cube
    /// shot, which then uses Cube360MaxIteration), sky light boost, HDR output flag and indirect
    /// bounces.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CppLightSULSetting
    {
        public Int32 MaxIterationCount;
        public Int32 Cube360MaxIteration;
        public Int32 NumIndirectLightingBounces;
        public float SkyLightBoost;
        public Byte IsCube360;
        public Byte UseHDR;

        public void SetMaxIterationCount(int nCount) { MaxIterationCount = nCount; }

        public void SetIsCube360(byte nIsCube360) { IsCube360 = nIsCube360; }

        public byte GetIsCube360() { return IsCube360; }

        public void SetSkyLightBoost(float fBoost) { SkyLightBoost = fBoost; }

        public void SetCube360MaxIteration(int nCount) { Cube360MaxIteration = nCount; }

        public void SetUseHDR(byte nUseHDR) { UseHDR = nUseHDR; }

        public void SetNumIndirectLightingBounces(int nBounces) { NumIndirectLightingBounces = nBounces; }
    }
}
