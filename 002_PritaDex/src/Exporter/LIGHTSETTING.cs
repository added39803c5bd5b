using System;
using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// The light settings block of a material (MATINFO.LightSetting), packed to one byte. No
    /// caller sets any of its values, so it holds none.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LIGHTSETTING
    {
    }
}
