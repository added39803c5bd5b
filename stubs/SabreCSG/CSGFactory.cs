// Part of the stand-in for the CSG library's missing part (see CSGModelBase.cs).
using UnityEngine;

namespace Sellelia.SabreCSG
{
    public static class CSGFactory
    {
        /// <summary>
        /// Makes the object that draws one built mesh with one material, under the given parent
        /// at its origin.
        /// </summary>
        public static GameObject CreateMaterialMesh(Transform parent, Material material, Mesh mesh)
        {
            GameObject gameObject = new GameObject("MaterialMesh");
            gameObject.transform.SetParent(parent, false);
            gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
            return gameObject;
        }
    }
}
