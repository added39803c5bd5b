// Part of the stand-in for the CSG library's missing part (see CSGModelBase.cs).
using UnityEngine;

namespace Sellelia.SabreCSG
{
    /// <summary>
    /// One corner of a polygon: position, texture coordinate and normal.
    /// </summary>
    public class Vertex : IDeepCopyable<Vertex>
    {
        public Vector3 Position;
        public Vector2 UV;
        public Vector3 Normal;

        public Vertex(Vector3 position, Vector3 normal, Vector2 uv)
        {
            Position = position;
            Normal = normal;
            UV = uv;
        }

        public Vertex DeepCopy()
        {
            return new Vertex(Position, Normal, UV);
        }
    }
}
