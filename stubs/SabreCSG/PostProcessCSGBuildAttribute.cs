// Part of the stand-in for the CSG library's missing part (see CSGModelBase.cs).
using System;

namespace Sellelia.SabreCSG
{
    /// <summary>
    /// Marks a static method (CSGModelBase model, Transform meshGroup) that every model calls
    /// once a build has completed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class PostProcessCSGBuildAttribute : Attribute
    {
    }
}
