// Part of the stand-in for the CSG library's missing part (see CSGModelBase.cs).
using System.Collections.Generic;
using UnityEngine;

namespace Sellelia.SabreCSG
{
    public static class BrushFactory
    {
        /// <summary>
        /// Makes the polygons of a slab: the outline as one face, the outline moved by thickness as
        /// the other, and a side per outline edge, all facing out of the slab (the outline should
        /// be convex). The slab grows along normal when it is given, else along minus the outline's
        /// own normal (cross(p1 - p0, p2 - p0)), turned upwards for a level outline: a negative
        /// thickness grows a level slab downwards, and a wall hole (wound up, then along the wall,
        /// on the wall's normal side) through its wall.
        /// Texture coordinates: with useUV, the two faces are measured from uvBase along vDir (V)
        /// and normal × vDir (U); without, they are projected on the outline's plane. With
        /// setSideUV the sides run U along the outline (from uvBaseDistance[i] where given) and V
        /// across the thickness. Coordinates are divided by uvScale. uvRotation is not used: the
        /// callers turn vDir themselves. Returns no polygons for fewer than three points, a flat
        /// outline or a thickness of zero.
        /// </summary>
        public static List<Polygon> GenerateThickSurface(List<Vector3> facePoints, float fThickness, Vector3 uvBase, Vector3 vDir, bool useUV, bool setSideUV, Quaternion uvRotation, Vector2 uvScale, Vector3 normal, List<float> uvBaseDistance)
        {
            List<Polygon> polygons = new List<Polygon>();
            if (facePoints == null || facePoints.Count < 3 || Mathf.Abs(fThickness) < 1e-6f)
            {
                return polygons;
            }
            Vector3 faceNormal = -NewellNormal(facePoints);
            if (faceNormal == Vector3.zero)
            {
                return polygons;
            }
            if (Mathf.Abs(faceNormal.y) >= 0.5f && faceNormal.y < 0f)
            {
                faceNormal = -faceNormal;
            }
            Vector3 offset = (normal.sqrMagnitude > 1e-12f ? normal.normalized : faceNormal) * fThickness;
            Vector2 scale = new Vector2(Mathf.Approximately(uvScale.x, 0f) ? 1f : uvScale.x, Mathf.Approximately(uvScale.y, 0f) ? 1f : uvScale.y);

            int nCount = facePoints.Count;
            List<Vector3> backPoints = new List<Vector3>();
            Vector3 centre = Vector3.zero;
            foreach (Vector3 point in facePoints)
            {
                backPoints.Add(point + offset);
                centre += point + offset * 0.5f;
            }
            centre /= nCount;

            Vector3 v = Vector3.ProjectOnPlane(vDir, faceNormal).normalized;
            Vector3 u = Vector3.Cross(faceNormal, v);
            polygons.Add(MakePolygon(facePoints, FaceUVs(facePoints, faceNormal, useUV, uvBase, u, v, scale), -offset));
            polygons.Add(MakePolygon(backPoints, FaceUVs(backPoints, faceNormal, useUV, uvBase, u, v, scale), offset));

            float fRun = 0f;
            for (int i = 0; i < nCount; i++)
            {
                int j = (i + 1) % nCount;
                if (uvBaseDistance != null && i < uvBaseDistance.Count)
                {
                    fRun = uvBaseDistance[i];
                }
                float fLength = Vector3.Distance(facePoints[i], facePoints[j]);
                List<Vector3> quad = new List<Vector3> { facePoints[i], facePoints[j], backPoints[j], backPoints[i] };
                Vector3 outward = (facePoints[i] + facePoints[j] + backPoints[j] + backPoints[i]) * 0.25f - centre;
                List<Vector2> uvs;
                if (setSideUV)
                {
                    float fHeight = offset.magnitude;
                    uvs = new List<Vector2>
                    {
                        new Vector2(fRun / scale.x, 0f),
                        new Vector2((fRun + fLength) / scale.x, 0f),
                        new Vector2((fRun + fLength) / scale.x, fHeight / scale.y),
                        new Vector2(fRun / scale.x, fHeight / scale.y),
                    };
                }
                else
                {
                    uvs = FaceUVs(quad, NewellNormal(quad), false, uvBase, u, v, scale);
                }
                polygons.Add(MakePolygon(quad, uvs, outward));
                fRun += fLength;
            }
            return polygons;
        }

        /// <summary>The polygon's normal by Newell's method (cross(p1 - p0, p2 - p0) direction); zero when flat.</summary>
        private static Vector3 NewellNormal(List<Vector3> points)
        {
            Vector3 normal = Vector3.zero;
            for (int i = 0; i < points.Count; i++)
            {
                Vector3 current = points[i];
                Vector3 next = points[(i + 1) % points.Count];
                normal.x += (current.z + next.z) * (current.y - next.y);
                normal.y += (current.x + next.x) * (current.z - next.z);
                normal.z += (current.y + next.y) * (current.x - next.x);
            }
            return normal.sqrMagnitude < 1e-12f ? Vector3.zero : normal.normalized;
        }

        private static List<Vector2> FaceUVs(List<Vector3> points, Vector3 faceNormal, bool useUV, Vector3 uvBase, Vector3 u, Vector3 v, Vector2 scale)
        {
            if (!useUV || v == Vector3.zero)
            {
                // Projected on the plane of the two axes the face leans least away from.
                Vector3 axisV = Mathf.Abs(faceNormal.y) >= 0.5f ? Vector3.forward : Vector3.up;
                v = Vector3.ProjectOnPlane(axisV, faceNormal).normalized;
                u = Vector3.Cross(faceNormal, v);
                uvBase = Vector3.zero;
            }
            List<Vector2> uvs = new List<Vector2>();
            foreach (Vector3 point in points)
            {
                Vector3 local = point - uvBase;
                uvs.Add(new Vector2(Vector3.Dot(local, u) / scale.x, Vector3.Dot(local, v) / scale.y));
            }
            return uvs;
        }

        /// <summary>A polygon of the points, wound to face along outward.</summary>
        private static Polygon MakePolygon(List<Vector3> points, List<Vector2> uvs, Vector3 outward)
        {
            Vector3 normal = NewellNormal(points);
            bool bReverse = Vector3.Dot(normal, outward) < 0f;
            if (bReverse)
            {
                normal = -normal;
            }
            Vertex[] vertices = new Vertex[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                int k = bReverse ? points.Count - 1 - i : i;
                vertices[i] = new Vertex(points[k], normal, uvs[k]);
            }
            return new Polygon(vertices, null, false, false);
        }
    }
}
