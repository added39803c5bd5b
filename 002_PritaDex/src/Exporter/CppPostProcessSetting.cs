using System;
using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// Post-processing settings of a scene render. Callers set none of them, so the renderer's
    /// defaults apply and the struct holds no values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CppPostProcessSetting
    {
    }
}
