// Part of the stand-in for the CSG library's missing part (see CSGModelBase.cs).
namespace Sellelia.SabreCSG
{
    /// <summary>
    /// A model's build options.
    /// </summary>
    public class CSGBuildSettings
    {
        /// <summary>Also give each built mesh a MeshCollider.</summary>
        public bool GenerateCollisionMeshes = true;

        /// <summary>The library merges faces here; the stand-in builds each face as it is either way.</summary>
        public bool OptimizeGeometry = true;
    }
}
