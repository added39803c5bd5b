// Stand-in for the runtime mesh boolean plug-in (namespace BooleanRT). Like the CSG stand-in it
// makes no boolean cut: the result is the first object's mesh and materials, placed on this
// object, which is what the project's callers read back (MeshFilter.sharedMesh, materials).
using UnityEngine;

namespace BooleanRT
{
    public enum BooleanType
    {
        Union,
        Intersection,
        Difference,
    }

    public class BooleanRT : MonoBehaviour
    {
        /// <summary>The operation asked for; the stand-in makes no cut for any of them.</summary>
        public BooleanType type = BooleanType.Difference;

        /// <summary>The object cut from (its MeshFilter gives the mesh).</summary>
        public Transform obj1;

        /// <summary>The object cut with.</summary>
        public Transform obj2;

        /// <summary>When set, the result goes into this object's own MeshFilter.</summary>
        public bool overwrite;

        /// <summary>
        /// Puts a copy of obj1's mesh, moved from obj1's space into this object's space, into this
        /// object's MeshFilter, and obj1's materials into its MeshRenderer. Does nothing without
        /// overwrite or without a mesh on obj1.
        /// </summary>
        public void ExecuteOnClick()
        {
            MeshFilter source = obj1 != null ? obj1.GetComponent<MeshFilter>() : null;
            if (!overwrite || source == null || source.sharedMesh == null)
            {
                return;
            }
            Mesh mesh = Object.Instantiate(source.sharedMesh);
            Matrix4x4 toHere = transform.worldToLocalMatrix * obj1.localToWorldMatrix;
            Vector3[] vertices = mesh.vertices;
            Vector3[] normals = mesh.normals;
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = toHere.MultiplyPoint3x4(vertices[i]);
            }
            for (int i = 0; i < normals.Length; i++)
            {
                normals[i] = toHere.MultiplyVector(normals[i]).normalized;
            }
            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.RecalculateBounds();

            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null)
            {
                filter = gameObject.AddComponent<MeshFilter>();
            }
            filter.sharedMesh = mesh;
            MeshRenderer sourceRenderer = obj1.GetComponent<MeshRenderer>();
            MeshRenderer renderer = GetComponent<MeshRenderer>();
            if (sourceRenderer != null && renderer != null)
            {
                renderer.sharedMaterials = sourceRenderer.sharedMaterials;
            }
        }
    }
}
