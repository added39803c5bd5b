using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix
{
    /// <summary>
    /// Plane and space geometry of the editors. The floor plan is the world XZ plane: a plan point
    /// (x, y) is the world point (x, height, y). Polygons are lists of points in order, closed
    /// implicitly (the last point joins the first); with y up, a positive signed area is
    /// counter-clockwise. Every tolerance is an absolute distance (or value) in the caller's units.
    /// </summary>
    public static class CGMath
    {
        /// <summary>
        /// Stands for "no point"; far outside any plan.
        /// </summary>
        public static readonly Vector2 INVALID_VECTOR2 = new Vector2(float.MaxValue, float.MaxValue);

        private const float EPSILON = 1e-5f;

        #region values and vectors
        /// <summary>
        /// True when |f| is at most fTolerance.
        /// </summary>
        public static bool IsZeroFloat(this float f, float fTolerance = EPSILON)
        {
            return Mathf.Abs(f) <= fTolerance;
        }

        /// <summary>
        /// True when the vector's length is at most fTolerance.
        /// </summary>
        public static bool IsZeroVector(Vector3 v, float fTolerance = EPSILON)
        {
            return v.sqrMagnitude <= fTolerance * fTolerance;
        }

        public static bool IsZeroVector2(this Vector2 v, float fTolerance = EPSILON)
        {
            return v.sqrMagnitude <= fTolerance * fTolerance;
        }

        /// <summary>
        /// True when the two points are at most fTolerance apart.
        /// </summary>
        public static bool IsSameVector(Vector2 v1, Vector2 v2, float fTolerance = EPSILON)
        {
            return IsZeroVector2(v1 - v2, fTolerance);
        }

        public static bool IsSameVector(Vector3 v1, Vector3 v2, float fTolerance = EPSILON)
        {
            return IsZeroVector(v1 - v2, fTolerance);
        }

        /// <summary>
        /// Plan point to world point at height y: (x, y) gives (x, y, planY).
        /// </summary>
        public static Vector3 Vector2ToVector3(this Vector2 v, float y = 0f)
        {
            return new Vector3(v.x, y, v.y);
        }

        /// <summary>
        /// World point to plan point: (x, y, z) gives (x, z).
        /// </summary>
        public static Vector2 Vector3ToVector2(Vector3 v)
        {
            return new Vector2(v.x, v.z);
        }

        /// <summary>
        /// Unit normal of a plan direction: the direction turned 90 degrees counter-clockwise
        /// ((x, y) gives (-y, x), normalized); zero for a zero direction.
        /// </summary>
        public static Vector2 VectorNormal(Vector2 vDir)
        {
            return new Vector2(-vDir.y, vDir.x).normalized;
        }

        public static float VectorSize(Vector2 v)
        {
            return v.magnitude;
        }

        public static float VectorSize(Vector3 v)
        {
            return v.magnitude;
        }

        /// <summary>
        /// The z of the 3D cross product: positive when v2 turns counter-clockwise from v1.
        /// </summary>
        public static float VectorCross(Vector2 v1, Vector2 v2)
        {
            return v1.x * v2.y - v1.y * v2.x;
        }

        /// <summary>
        /// True when the two directions are perpendicular (|cos| at most fTolerance); false when
        /// either is zero.
        /// </summary>
        public static bool IsVertical(Vector2 v1, Vector2 v2, float fTolerance = 1e-4f)
        {
            if (IsZeroVector2(v1) || IsZeroVector2(v2))
            {
                return false;
            }
            return Mathf.Abs(Vector2.Dot(v1.normalized, v2.normalized)) <= fTolerance;
        }

        /// <summary>
        /// Clamps an angle in degrees to [fMin, fMax] after wrapping it into [-360, 360].
        /// </summary>
        public static float ClampAngle(float fAngle, float fMin, float fMax)
        {
            if (fAngle < -360f)
            {
                fAngle += 360f;
            }
            if (fAngle > 360f)
            {
                fAngle -= 360f;
            }
            return Mathf.Clamp(fAngle, fMin, fMax);
        }

        /// <summary>
        /// Scales q to unit length; a zero quaternion becomes identity.
        /// </summary>
        public static void NormalizeQuaternion(ref Quaternion q)
        {
            float fLen = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (fLen < EPSILON)
            {
                q = Quaternion.identity;
                return;
            }
            q = new Quaternion(q.x / fLen, q.y / fLen, q.z / fLen, q.w / fLen);
        }

        /// <summary>
        /// Quadrant of vPoint seen from vOrigin (First: x and y not below the origin's, then
        /// counter-clockwise).
        /// </summary>
        public static Quadrant GetPointQuadrantRelativeAnotherPoint(Vector2 vPoint, Vector2 vOrigin)
        {
            Vector2 v = vPoint - vOrigin;
            if (v.x >= 0 && v.y >= 0) return Quadrant.First;
            if (v.x < 0 && v.y >= 0) return Quadrant.Second;
            if (v.x < 0) return Quadrant.Third;
            return Quadrant.Fourth;
        }

        /// <summary>
        /// Rotates each point by fAngle degrees (counter-clockwise) about the origin; a new list.
        /// </summary>
        public static List<Vector2> TransferOfAxis(List<Vector2> points, float fAngle)
        {
            return RotateVectors(points, Vector2.zero, fAngle);
        }

        /// <summary>
        /// Rotates each point by fAngle degrees (counter-clockwise) about vCenter; a new list.
        /// </summary>
        public static List<Vector2> RotateVectors(List<Vector2> points, Vector2 vCenter, float fAngle)
        {
            float fRad = fAngle * Mathf.Deg2Rad;
            float fCos = Mathf.Cos(fRad);
            float fSin = Mathf.Sin(fRad);
            List<Vector2> result = new List<Vector2>(points.Count);
            for (int i = 0; i < points.Count; i++)
            {
                Vector2 v = points[i] - vCenter;
                result.Add(vCenter + new Vector2(v.x * fCos - v.y * fSin, v.x * fSin + v.y * fCos));
            }
            return result;
        }

        /// <summary>
        /// Each point moved by vOffset; a new list.
        /// </summary>
        public static List<Vector2> Vector2Translate(List<Vector2> points, Vector2 vOffset)
        {
            List<Vector2> result = new List<Vector2>(points.Count);
            for (int i = 0; i < points.Count; i++)
            {
                result.Add(points[i] + vOffset);
            }
            return result;
        }
        #endregion

        #region points, lines and segments
        /// <summary>
        /// Foot of the perpendicular from vPoint on the line through vStart along vDir (vDir need
        /// not be unit; a zero vDir gives vStart).
        /// </summary>
        public static Vector2 ProjectPointToLine(Vector2 vStart, Vector2 vDir, Vector2 vPoint)
        {
            float fLen2 = vDir.sqrMagnitude;
            if (fLen2 < EPSILON * EPSILON)
            {
                return vStart;
            }
            return vStart + vDir * (Vector2.Dot(vPoint - vStart, vDir) / fLen2);
        }

        public static Vector3 ProjectPointToLine(Vector3 vStart, Vector3 vDir, Vector3 vPoint)
        {
            float fLen2 = vDir.sqrMagnitude;
            if (fLen2 < EPSILON * EPSILON)
            {
                return vStart;
            }
            return vStart + vDir * (Vector3.Dot(vPoint - vStart, vDir) / fLen2);
        }

        /// <summary>
        /// Distance from vPoint to the line through vStart along vDir.
        /// </summary>
        public static float PointDistToLine(Vector2 vStart, Vector2 vDir, Vector2 vPoint)
        {
            Vector2 vFoot;
            return PointDistToLine(vStart, vDir, vPoint, out vFoot);
        }

        /// <summary>
        /// Distance from vPoint to the line through vStart along vDir; vFoot is the nearest point
        /// of the line.
        /// </summary>
        public static float PointDistToLine(Vector2 vStart, Vector2 vDir, Vector2 vPoint, out Vector2 vFoot)
        {
            vFoot = ProjectPointToLine(vStart, vDir, vPoint);
            return Vector2.Distance(vFoot, vPoint);
        }

        /// <summary>
        /// The same in space (plan points widen to z = 0): distance from vPoint to the line
        /// through vStart along vDir; vFoot is the nearest point of the line.
        /// </summary>
        public static float PointDistToLine(Vector3 vStart, Vector3 vDir, Vector3 vPoint, out Vector3 vFoot)
        {
            vFoot = ProjectPointToLine(vStart, vDir, vPoint);
            return Vector3.Distance(vFoot, vPoint);
        }

        /// <summary>
        /// Where the projection of vPoint on the line vStart-vEnd falls: 1 strictly inside the
        /// segment, 0 on an end, -1 outside it (also for a zero-length segment).
        /// </summary>
        public static int PointSegmentTest(Vector2 vStart, Vector2 vEnd, Vector2 vPoint)
        {
            Vector2 vProject;
            return PointSegmentTest(vStart, vEnd, vPoint, out vProject);
        }

        /// <summary>
        /// PointSegmentTest that also gives the projection of vPoint on the line.
        /// </summary>
        public static int PointSegmentTest(Vector2 vStart, Vector2 vEnd, Vector2 vPoint, out Vector2 vProject)
        {
            Vector2 vDir = vEnd - vStart;
            vProject = ProjectPointToLine(vStart, vDir, vPoint);
            float fLen2 = vDir.sqrMagnitude;
            if (fLen2 < EPSILON * EPSILON)
            {
                return -1;
            }
            float t = Vector2.Dot(vPoint - vStart, vDir) / fLen2;
            float fEps = EPSILON / Mathf.Sqrt(fLen2);
            if (t < -fEps || t > 1f + fEps)
            {
                return -1;
            }
            if (t <= fEps || t >= 1f - fEps)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// True when vPoint lies on the segment, at most fTolerance away from it.
        /// </summary>
        public static bool IsPointOnSegment(Vector2 vStart, Vector2 vEnd, Vector2 vPoint, float fTolerance = EPSILON)
        {
            return DistanceToSegment(vStart, vEnd, vPoint) <= fTolerance;
        }

        public static bool IsPointOnSegment(Vector3 vStart, Vector3 vEnd, Vector3 vPoint, float fTolerance = EPSILON)
        {
            Vector3 vDir = vEnd - vStart;
            float fLen2 = vDir.sqrMagnitude;
            float t = fLen2 < EPSILON * EPSILON ? 0f : Mathf.Clamp01(Vector3.Dot(vPoint - vStart, vDir) / fLen2);
            return Vector3.Distance(vStart + vDir * t, vPoint) <= fTolerance;
        }

        /// <summary>
        /// Same test as IsPointOnSegment: the point's distance to the segment is at most
        /// fDistance.
        /// </summary>
        public static bool IsPointOnSegmentByDistance(Vector2 vStart, Vector2 vEnd, Vector2 vPoint, float fDistance)
        {
            return DistanceToSegment(vStart, vEnd, vPoint) <= fDistance;
        }

        /// <summary>
        /// True when both ends of seg lie on other (at most fDistance away).
        /// </summary>
        public static bool IsSegmentOnSegmentByDistance(Segment2D seg, Segment2D other, float fDistance = 0.01f)
        {
            return IsPointOnSegmentByDistance(other.m_vStart, other.m_vEnd, seg.m_vStart, fDistance)
                && IsPointOnSegmentByDistance(other.m_vStart, other.m_vEnd, seg.m_vEnd, fDistance);
        }

        /// <summary>
        /// Moves vPoint onto the segment shortened by fMargin at both ends when its projection
        /// falls inside that part; true then. False (vPoint unchanged) when the segment is not
        /// longer than twice fMargin or the projection is outside.
        /// </summary>
        public static bool ClampPointOnSegment(Vector2 vStart, Vector2 vEnd, float fMargin, ref Vector2 vPoint)
        {
            Vector2 vDir = vEnd - vStart;
            float fLen = vDir.magnitude;
            if (fLen <= 2f * fMargin)
            {
                return false;
            }
            vDir /= fLen;
            float fDist = Vector2.Dot(vPoint - vStart, vDir);
            if (fDist < fMargin || fDist > fLen - fMargin)
            {
                return false;
            }
            vPoint = vStart + vDir * fDist;
            return true;
        }

        /// <summary>
        /// Intersection of the line p1 + s*d1 with the line p2 + t*d2 (directions need not be
        /// unit). In 3D the lines must pass within fTolerance of each other; the point is the
        /// middle of their closest points. 0 when they meet, -1 for parallel lines or lines that pass
        /// farther apart (as the 2D form).
        /// </summary>
        public static int LineLineIntersection(Vector3 p1, Vector3 d1, Vector3 p2, Vector3 d2, out Vector3 vPoint, float fTolerance = 1e-3f)
        {
            vPoint = Vector3.zero;
            Vector3 w = p1 - p2;
            float a = Vector3.Dot(d1, d1);
            float b = Vector3.Dot(d1, d2);
            float c = Vector3.Dot(d2, d2);
            float d = Vector3.Dot(d1, w);
            float e = Vector3.Dot(d2, w);
            float fDenom = a * c - b * b;
            if (Mathf.Abs(fDenom) < EPSILON * EPSILON)
            {
                return -1;
            }
            float s = (b * e - c * d) / fDenom;
            float t = (a * e - b * d) / fDenom;
            Vector3 q1 = p1 + d1 * s;
            Vector3 q2 = p2 + d2 * t;
            vPoint = (q1 + q2) * 0.5f;
            return Vector3.Distance(q1, q2) <= fTolerance ? 0 : -1;
        }

        /// <summary>
        /// Intersection of two plan lines (point and direction each): 0 with the crossing in
        /// vPoint, -1 when they are parallel (|cross of the unit directions| at most fTolerance).
        /// </summary>
        public static int LineLineIntersection(Vector2 p1, Vector2 d1, Vector2 p2, Vector2 d2, out Vector2 vPoint, float fTolerance = EPSILON)
        {
            vPoint = Vector2.zero;
            if (IsZeroVector2(d1) || IsZeroVector2(d2) || Mathf.Abs(VectorCross(d1.normalized, d2.normalized)) <= fTolerance)
            {
                return -1;
            }
            float s = VectorCross(p2 - p1, d2) / VectorCross(d1, d2);
            vPoint = p1 + d1 * s;
            return 0;
        }

        /// <summary>
        /// Where the line through vOrigin along vDir meets plane: 1 with the point in vPoint; 0 when
        /// the line runs parallel within fTolerance of the plane (it lies in it); -1 when it runs
        /// parallel off the plane.
        /// </summary>
        public static int LinePlaneIntersect(Vector3 vOrigin, Vector3 vDir, Plane plane, out Vector3 vPoint, float fTolerance = EPSILON)
        {
            vPoint = Vector3.zero;
            float fDist = Vector3.Dot(plane.normal, vOrigin) + plane.distance;
            float fDot = Vector3.Dot(plane.normal, vDir.normalized);
            if (Mathf.Abs(fDot) <= EPSILON)
            {
                return Mathf.Abs(fDist) <= fTolerance ? 0 : -1;
            }
            vPoint = vOrigin - vDir.normalized * (fDist / fDot);
            return 1;
        }

        /// <summary>
        /// Intersection of segments s1-e1 and s2-e2, each lengthened by fExtension at both ends (an
        /// end touching the other segment within fTolerance counts): 0 with the crossing in
        /// vPoint; -1 when they are parallel on one line (within fTolerance); 1 otherwise
        /// (parallel apart, or the lines cross outside the segments).
        /// </summary>
        public static int SegmentsIntersection(Vector2 s1, Vector2 e1, Vector2 s2, Vector2 e2, out Vector2 vPoint, float fExtension = 0f, float fTolerance = EPSILON)
        {
            if (0 != LineLineIntersection(s1, e1 - s1, s2, e2 - s2, out vPoint, 1e-6f))
            {
                return PointDistToLine(s1, e1 - s1, s2) <= fTolerance ? -1 : 1;
            }
            if (DistanceToSegment(s1, e1, vPoint) <= fExtension + fTolerance
                && DistanceToSegment(s2, e2, vPoint) <= fExtension + fTolerance)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// For collinear segments that share more than a point: true, with fOffset the distance
        /// between their lines. False when they are not parallel, lie more than 1e-3 apart or
        /// only touch.
        /// </summary>
        public static bool SegmentOverlapTest(Vector2 s1, Vector2 e1, Vector2 s2, Vector2 e2, out float fOffset)
        {
            fOffset = float.MaxValue;
            Vector2 d1 = e1 - s1;
            float fLen = d1.magnitude;
            if (fLen < EPSILON || IsZeroVector2(e2 - s2))
            {
                return false;
            }
            Vector2 vDir = d1 / fLen;
            if (!IsZeroFloat(VectorCross(vDir, (e2 - s2).normalized), 1e-3f))
            {
                return false;
            }
            fOffset = PointDistToLine(s1, vDir, s2);
            if (fOffset > 1e-3f)
            {
                return false;
            }
            float t1 = Vector2.Dot(s2 - s1, vDir);
            float t2 = Vector2.Dot(e2 - s1, vDir);
            float fMin = Mathf.Max(0f, Mathf.Min(t1, t2));
            float fMax = Mathf.Min(fLen, Mathf.Max(t1, t2));
            return fMax - fMin > EPSILON;
        }

        /// <summary>
        /// Lengthens the segment line[0]-line[1] by fExtension at both ends and returns the
        /// quad around it, fWidth wide: four corners in order. A zero-length line gives its point
        /// four times.
        /// </summary>
        public static Vector2[] LineExtension(Vector2[] line, float fExtension, float fWidth)
        {
            Vector2 vDir = (line[1] - line[0]).normalized;
            Vector2 vNormal = VectorNormal(vDir) * (fWidth * 0.5f);
            Vector2 vStart = line[0] - vDir * fExtension;
            Vector2 vEnd = line[1] + vDir * fExtension;
            return new Vector2[] { vStart - vNormal, vStart + vNormal, vEnd + vNormal, vEnd - vNormal };
        }

        /// <summary>
        /// The points where lines through vCorner at the directions of the two arms
        /// (vPrev-vCorner, vNext-vCorner) cross the arms' neighbourhood: the corner itself, and, when
        /// bWithArms is set, the arm ends when their directions differ by more than
        /// fDirTolerance and the arms are longer than fDisTolerance.
        /// </summary>
        public static List<Vector2> NearbyLineIntersection(Vector2 vPrev, Vector2 vCorner, Vector2 vNext, float fDirTolerance, float fDisTolerance, bool bWithArms)
        {
            List<Vector2> result = new List<Vector2>();
            result.Add(vCorner);
            if (!bWithArms)
            {
                return result;
            }
            Vector2 d1 = vPrev - vCorner;
            Vector2 d2 = vNext - vCorner;
            if (d1.magnitude > fDisTolerance && d2.magnitude > fDisTolerance
                && !IsZeroFloat(VectorCross(d1.normalized, d2.normalized), fDirTolerance))
            {
                result.Add(vPrev);
                result.Add(vNext);
            }
            return result;
        }

        /// <summary>
        /// Centre of the circle through three points; INVALID_VECTOR2 when they are collinear.
        /// </summary>
        public static Vector2 CaculateTriangleOutCircleCenter(Vector2 a, Vector2 b, Vector2 c)
        {
            float d = 2f * (a.x * (b.y - c.y) + b.x * (c.y - a.y) + c.x * (a.y - b.y));
            if (Mathf.Abs(d) < EPSILON * EPSILON)
            {
                return INVALID_VECTOR2;
            }
            float a2 = a.sqrMagnitude, b2 = b.sqrMagnitude, c2 = c.sqrMagnitude;
            return new Vector2((a2 * (b.y - c.y) + b2 * (c.y - a.y) + c2 * (a.y - b.y)) / d,
                               (a2 * (c.x - b.x) + b2 * (a.x - c.x) + c2 * (b.x - a.x)) / d);
        }

        /// <summary>
        /// -1 outside the rectangle, 0 on its border, 1 inside.
        /// </summary>
        public static int PointRectTest(Rect rc, Vector2 vPoint)
        {
            if (vPoint.x < rc.xMin - EPSILON || vPoint.x > rc.xMax + EPSILON || vPoint.y < rc.yMin - EPSILON || vPoint.y > rc.yMax + EPSILON)
            {
                return -1;
            }
            if (vPoint.x <= rc.xMin + EPSILON || vPoint.x >= rc.xMax - EPSILON || vPoint.y <= rc.yMin + EPSILON || vPoint.y >= rc.yMax - EPSILON)
            {
                return 0;
            }
            return 1;
        }

        private static float DistanceToSegment(Vector2 vStart, Vector2 vEnd, Vector2 vPoint)
        {
            Vector2 vDir = vEnd - vStart;
            float fLen2 = vDir.sqrMagnitude;
            float t = fLen2 < EPSILON * EPSILON ? 0f : Mathf.Clamp01(Vector2.Dot(vPoint - vStart, vDir) / fLen2);
            return Vector2.Distance(vStart + vDir * t, vPoint);
        }
        #endregion

        #region polygons
        /// <summary>
        /// Signed area: positive for points turning counter-clockwise with y up (the plan's
        /// "clockwise" order, see IsPolygonInClockOrder).
        /// </summary>
        public static float PolyArea(IList<Vector2> points)
        {
            float fArea = 0f;
            for (int i = 0, n = points.Count; i < n; i++)
            {
                fArea += VectorCross(points[i], points[(i + 1) % n]);
            }
            return fArea * 0.5f;
        }

        /// <summary>
        /// True for the order the plan calls clockwise, the order it keeps its outlines in:
        /// clockwise as seen on the plan screen, whose y axis points down, i.e. a positive signed
        /// area. Walls, rooms and areas turn their outlines so and take PolyArea as their area;
        /// the edge normal VectorNormal(p1 - p2) of such an outline points out of it.
        /// </summary>
        public static bool IsPolygonInClockOrder(IList<Vector2> points)
        {
            return PolyArea(points) > 0f;
        }

        /// <summary>
        /// Even-odd test of a horizontal ray from vPoint; a point on the border may fall either
        /// way.
        /// </summary>
        public static bool IsPointInPolygonByScanline(Vector2 vPoint, IList<Vector2> points)
        {
            bool bInside = false;
            for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
            {
                Vector2 a = points[i];
                Vector2 b = points[j];
                if ((a.y > vPoint.y) != (b.y > vPoint.y)
                    && vPoint.x < (b.x - a.x) * (vPoint.y - a.y) / (b.y - a.y) + a.x)
                {
                    bInside = !bInside;
                }
            }
            return bInside;
        }

        /// <summary>
        /// Inside the polygon or on its border (within fTolerance).
        /// </summary>
        public static bool IsPointInPolygon(Vector2 vPoint, IList<Vector2> points, float fTolerance = EPSILON)
        {
            return IsPointOnBorder(vPoint, points, fTolerance) || IsPointInPolygonByScanline(vPoint, points);
        }

        /// <summary>
        /// Strictly inside: false on the border (within fTolerance).
        /// </summary>
        public static bool IsPointInPolygonByScanlineAndCheckSide(Vector2 vPoint, IList<Vector2> points, float fTolerance)
        {
            return !IsPointOnBorder(vPoint, points, fTolerance) && IsPointInPolygonByScanline(vPoint, points);
        }

        /// <summary>
        /// Every point of inner lies in outer or on its border.
        /// </summary>
        public static bool IsPolygonInPolygon(IList<Vector2> inner, IList<Vector2> outer)
        {
            for (int i = 0; i < inner.Count; i++)
            {
                if (!IsPointInPolygon(inner[i], outer, 1e-4f))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Every point of inner lies strictly inside outer (scanline test).
        /// </summary>
        public static bool IsPolygonInPolygonByScanline(this IList<Vector2> inner, IList<Vector2> outer)
        {
            for (int i = 0; i < inner.Count; i++)
            {
                if (!IsPointInPolygonByScanline(inner[i], outer))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Points whose two neighbours lie on one line with them (within fTolerance) are left out;
        /// a new list. Fewer than three points come back as they are.
        /// </summary>
        public static List<Vector2> MergeCollinearPoints(this List<Vector2> points, float fTolerance = 1e-4f)
        {
            List<Vector2> result = new List<Vector2>(points);
            bool bChanged = true;
            while (bChanged && result.Count > 3)
            {
                bChanged = false;
                for (int i = 0; i < result.Count; i++)
                {
                    Vector2 prev = result[(i + result.Count - 1) % result.Count];
                    Vector2 next = result[(i + 1) % result.Count];
                    if (IsPointOnSegment(prev, next, result[i], fTolerance) || IsSameVector(prev, result[i], fTolerance))
                    {
                        result.RemoveAt(i);
                        bChanged = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes each point within fTolerance of the one before it (and a last point equal to
        /// the first).
        /// </summary>
        public static void MergeSamePoints(ref List<Vector2> points, float fTolerance = 1e-4f)
        {
            List<Vector2> result = new List<Vector2>();
            for (int i = 0; i < points.Count; i++)
            {
                if (result.Count == 0 || !IsSameVector(result[result.Count - 1], points[i], fTolerance))
                {
                    result.Add(points[i]);
                }
            }
            if (result.Count > 1 && IsSameVector(result[0], result[result.Count - 1], fTolerance))
            {
                result.RemoveAt(result.Count - 1);
            }
            points = result;
        }

        /// <summary>
        /// True when all points lie on one line (within 1e-4); two or fewer points are collinear.
        /// </summary>
        public static bool IsVerticesCollinear(List<Vector2> points)
        {
            for (int i = 2; i < points.Count; i++)
            {
                if (PointDistToLine(points[0], points[1] - points[0], points[i]) > 1e-4f)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// When a point of points is within fTolerance of vPoint, vPoint snaps to it.
        /// </summary>
        public static void CombinePoint(List<Vector2> points, ref Vector2 vPoint, float fTolerance)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if (IsSameVector(points[i], vPoint, fTolerance))
                {
                    vPoint = points[i];
                    return;
                }
            }
        }

        /// <summary>
        /// Bounding rectangle of the points; an empty rectangle at the origin for no points.
        /// </summary>
        public static Rect GetBoxRect(IList<Vector2> points)
        {
            if (points.Count == 0)
            {
                return new Rect();
            }
            Vector2 vMin = points[0], vMax = points[0];
            for (int i = 1; i < points.Count; i++)
            {
                vMin = new Vector2(Mathf.Min(vMin.x, points[i].x), Mathf.Min(vMin.y, points[i].y));
                vMax = new Vector2(Mathf.Max(vMax.x, points[i].x), Mathf.Max(vMax.y, points[i].y));
            }
            return new Rect(vMin.x, vMin.y, vMax.x - vMin.x, vMax.y - vMin.y);
        }

        /// <summary>
        /// Average of the points; zero for no points.
        /// </summary>
        public static Vector2 GetCenterPoint(IList<Vector2> points)
        {
            Vector2 vSum = Vector2.zero;
            for (int i = 0; i < points.Count; i++)
            {
                vSum += points[i];
            }
            return points.Count == 0 ? Vector2.zero : vSum / points.Count;
        }

        /// <summary>
        /// Centroid of the polygon's area; the average of the points for a degenerate polygon.
        /// </summary>
        public static Vector2 GetCenterOfGravityPoint(IList<Vector2> points)
        {
            float fArea = PolyArea(points);
            if (Mathf.Abs(fArea) < EPSILON)
            {
                return GetCenterPoint(points);
            }
            Vector2 vSum = Vector2.zero;
            for (int i = 0, n = points.Count; i < n; i++)
            {
                float fCross = VectorCross(points[i], points[(i + 1) % n]);
                vSum += (points[i] + points[(i + 1) % n]) * fCross;
            }
            return vSum / (6f * fArea);
        }

        /// <summary>
        /// True when the polygon turns one way only (collinear points allowed); nCornerCount is
        /// its count of real corners.
        /// </summary>
        public static bool IsConvexPoly(IList<Vector2> points, out int nCornerCount)
        {
            nCornerCount = 0;
            int nSign = 0;
            for (int i = 0, n = points.Count; i < n; i++)
            {
                float fCross = VectorCross(points[(i + 1) % n] - points[i], points[(i + 2) % n] - points[(i + 1) % n]);
                if (IsZeroFloat(fCross, 1e-6f))
                {
                    continue;
                }
                nCornerCount++;
                int nThis = fCross > 0 ? 1 : -1;
                if (nSign != 0 && nThis != nSign)
                {
                    return false;
                }
                nSign = nThis;
            }
            return true;
        }

        /// <summary>
        /// Splits a simple polygon into convex parts (ear clipping into triangles, then merging
        /// neighbours while the union stays convex). The parts are added to convexes, in the
        /// plan's clockwise order (positive area).
        /// </summary>
        public static void Polygon2Convex(List<Vector2> polygon, ref List<List<Vector2>> convexes)
        {
            if (null == convexes)
            {
                convexes = new List<List<Vector2>>();
            }
            List<Vector2> poly = MergeCollinearPoints(polygon, EPSILON);
            if (poly.Count < 3)
            {
                return;
            }
            if (PolyArea(poly) < 0f)
            {
                poly.Reverse();
            }
            List<List<Vector2>> parts = Triangulate(poly);
            bool bMerged = true;
            while (bMerged)
            {
                bMerged = false;
                for (int i = 0; i < parts.Count && !bMerged; i++)
                {
                    for (int j = i + 1; j < parts.Count && !bMerged; j++)
                    {
                        List<Vector2> union = MergeAlongEdge(parts[i], parts[j]);
                        int nCorners;
                        if (null != union && IsConvexPoly(union, out nCorners))
                        {
                            parts[i] = union;
                            parts.RemoveAt(j);
                            bMerged = true;
                        }
                    }
                }
            }
            convexes.AddRange(parts);
        }

        /// <summary>
        /// Offsets the polygon's edges by fDistance along their outward normals (negative moves
        /// them inward) and joins neighbouring edges at their new crossings. Parallel neighbours
        /// keep the moved point. fTolerance drops near-duplicate input points first.
        /// </summary>
        public static List<Vector2> PolygonExtension(List<Vector2> polygon, float fDistance, float fTolerance)
        {
            List<Vector2> poly = new List<Vector2>(polygon);
            MergeSamePoints(ref poly, fTolerance);
            int n = poly.Count;
            List<Vector2> result = new List<Vector2>(n);
            if (n < 3)
            {
                return result;
            }
            float fSide = PolyArea(poly) < 0f ? 1f : -1f;
            for (int i = 0; i < n; i++)
            {
                Vector2 prev = poly[(i + n - 1) % n], cur = poly[i], next = poly[(i + 1) % n];
                Vector2 n1 = VectorNormal(cur - prev) * fSide;
                Vector2 n2 = VectorNormal(next - cur) * fSide;
                Vector2 vPoint;
                if (0 != LineLineIntersection(prev + n1 * fDistance, cur - prev, cur + n2 * fDistance, next - cur, out vPoint))
                {
                    vPoint = cur + n2 * fDistance;
                }
                result.Add(vPoint);
            }
            return result;
        }

        /// <summary>
        /// The quadrangles between two polygons with the same number of points (the strip
        /// between a polygon and its offset): one quad per edge, inner edge then outer edge.
        /// Empty when the counts differ.
        /// </summary>
        public static List<List<Vector2>> SplitRingStripToQuadrangle(List<Vector2> inner, List<Vector2> outer)
        {
            List<List<Vector2>> result = new List<List<Vector2>>();
            if (inner.Count != outer.Count)
            {
                return result;
            }
            for (int i = 0, n = inner.Count; i < n; i++)
            {
                int j = (i + 1) % n;
                result.Add(new List<Vector2> { inner[i], inner[j], outer[j], outer[i] });
            }
            return result;
        }

        private static bool IsPointOnBorder(Vector2 vPoint, IList<Vector2> points, float fTolerance)
        {
            for (int i = 0, n = points.Count; i < n; i++)
            {
                if (DistanceToSegment(points[i], points[(i + 1) % n], vPoint) <= fTolerance)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ear clipping of a counter-clockwise simple polygon.
        /// </summary>
        private static List<List<Vector2>> Triangulate(List<Vector2> poly)
        {
            List<List<Vector2>> triangles = new List<List<Vector2>>();
            List<Vector2> rest = new List<Vector2>(poly);
            int nGuard = rest.Count * rest.Count;
            while (rest.Count > 3 && nGuard-- > 0)
            {
                bool bClipped = false;
                for (int i = 0; i < rest.Count; i++)
                {
                    Vector2 a = rest[(i + rest.Count - 1) % rest.Count], b = rest[i], c = rest[(i + 1) % rest.Count];
                    if (VectorCross(b - a, c - b) <= 0f)
                    {
                        continue;
                    }
                    bool bEar = true;
                    for (int k = 0; k < rest.Count && bEar; k++)
                    {
                        Vector2 p = rest[k];
                        if (p == a || p == b || p == c)
                        {
                            continue;
                        }
                        bEar = !IsPointInPolygon(p, new Vector2[] { a, b, c }, 0f);
                    }
                    if (bEar)
                    {
                        triangles.Add(new List<Vector2> { a, b, c });
                        rest.RemoveAt(i);
                        bClipped = true;
                        break;
                    }
                }
                if (!bClipped)
                {
                    break;
                }
            }
            triangles.Add(rest);
            return triangles;
        }

        /// <summary>
        /// Union of two counter-clockwise polygons sharing one edge (in opposite directions); null
        /// when they share none.
        /// </summary>
        private static List<Vector2> MergeAlongEdge(List<Vector2> p, List<Vector2> q)
        {
            for (int i = 0; i < p.Count; i++)
            {
                Vector2 a = p[i], b = p[(i + 1) % p.Count];
                for (int j = 0; j < q.Count; j++)
                {
                    if (q[j] == b && q[(j + 1) % q.Count] == a)
                    {
                        List<Vector2> union = new List<Vector2>();
                        for (int k = 0; k < p.Count; k++)
                        {
                            union.Add(p[(i + 1 + k) % p.Count]);
                        }
                        for (int k = 2; k < q.Count; k++)
                        {
                            union.Add(q[(j + k) % q.Count]);
                        }
                        return union;
                    }
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// fRad wrapped into [0, 2 pi).
        /// </summary>
        private static float WrapAngle(float fRad)
        {
            float f2Pi = 2f * Mathf.PI;
            fRad %= f2Pi;
            return fRad < 0 ? fRad + f2Pi : fRad;
        }

        #region point sets for drawing
        /// <summary>
        /// nNumSides + 1 points of the circle around vCenter with radius fRadius in the plane of
        /// the unit axes vX and vY; the last point repeats the first. Without nNumSides, 64 sides.
        /// </summary>
        public static Vector3[] CirclePoints(Vector3 vCenter, Vector3 vX, Vector3 vY, float fRadius, uint nNumSides = 64)
        {
            Vector3[] points = new Vector3[nNumSides + 1];
            for (int i = 0; i <= nNumSides; i++)
            {
                float fRad = 2f * Mathf.PI * i / nNumSides;
                points[i] = vCenter + (vX * Mathf.Cos(fRad) + vY * Mathf.Sin(fRad)) * fRadius;
            }
            return points;
        }

        /// <summary>
        /// Circle in the plane perpendicular to vNormal (the circle of a round end cap).
        /// </summary>
        public static Vector3[] CirclePoints(Vector3 vCenter, Vector3 vNormal, float fRadius, uint nNumSides)
        {
            Vector3 vX = Vector3.Cross(vNormal, Mathf.Abs(vNormal.normalized.y) < 0.99f ? Vector3.up : Vector3.right).normalized;
            Vector3 vY = Vector3.Cross(vNormal.normalized, vX);
            return CirclePoints(vCenter, vX, vY, fRadius, nNumSides);
        }

        /// <summary>
        /// Half circle from +vX through +vY to -vX (nNumSides + 1 points); with bIncDiameter the
        /// first point is added again at the end, closing it along the diameter.
        /// </summary>
        public static Vector3[] HalfCirclePoints(Vector3 vCenter, Vector3 vX, Vector3 vY, float fRadius, uint nNumSides, bool bIncDiameter)
        {
            List<Vector3> points = new List<Vector3>((int)nNumSides + 2);
            for (int i = 0; i <= nNumSides; i++)
            {
                float fRad = Mathf.PI * i / nNumSides;
                points.Add(vCenter + (vX * Mathf.Cos(fRad) + vY * Mathf.Sin(fRad)) * fRadius);
            }
            if (bIncDiameter)
            {
                points.Add(points[0]);
            }
            return points.ToArray();
        }

        /// <summary>
        /// Sector of fAngle degrees from +vX towards +vY: the arc's nNumSides + 1 points;
        /// sectorVertex is the arc's far end.
        /// </summary>
        public static Vector3[] SectorPoints(Vector3 vCenter, Vector3 vX, Vector3 vY, float fAngle, float fRadius, out Vector3 sectorVertex, uint nNumSides)
        {
            Vector3[] points = new Vector3[nNumSides + 1];
            for (int i = 0; i <= nNumSides; i++)
            {
                float fRad = fAngle * Mathf.Deg2Rad * i / nNumSides;
                points[i] = vCenter + (vX * Mathf.Cos(fRad) + vY * Mathf.Sin(fRad)) * fRadius;
            }
            sectorVertex = points[nNumSides];
            return points;
        }

        /// <summary>
        /// The 8 corners of the cube centred at vCenter with half size fRadius, oriented by vUp and
        /// vForward: bottom face then top face, each counter-clockwise seen from above.
        /// </summary>
        public static Vector3[] CubePoints(Vector3 vCenter, Vector3 vUp, Vector3 vForward, float fRadius)
        {
            Vector3 u = vUp.normalized * fRadius;
            Vector3 f = vForward.normalized * fRadius;
            Vector3 r = Vector3.Cross(vUp.normalized, vForward.normalized) * fRadius;
            return new Vector3[]
            {
                vCenter - u - r - f, vCenter - u + r - f, vCenter - u + r + f, vCenter - u - r + f,
                vCenter + u - r - f, vCenter + u + r - f, vCenter + u + r + f, vCenter + u - r + f,
            };
        }

        /// <summary>
        /// Arc from vStart to vEnd through vMiddle as nCount + 1 plan points; vCenter is its
        /// circle's centre. False (empty points) when the three points are collinear.
        /// </summary>
        public static bool CirclePartPoints(Vector2 vStart, Vector2 vEnd, Vector2 vMiddle, uint nCount, out List<Vector2> points, out Vector2 vCenter)
        {
            points = new List<Vector2>();
            vCenter = CaculateTriangleOutCircleCenter(vStart, vMiddle, vEnd);
            if (vCenter == INVALID_VECTOR2 || nCount == 0)
            {
                return false;
            }
            float fRadius = Vector2.Distance(vCenter, vStart);
            float a0 = Mathf.Atan2(vStart.y - vCenter.y, vStart.x - vCenter.x);
            float a1 = Mathf.Atan2(vEnd.y - vCenter.y, vEnd.x - vCenter.x);
            float am = Mathf.Atan2(vMiddle.y - vCenter.y, vMiddle.x - vCenter.x);
            float fSweep = WrapAngle(a1 - a0);
            if (WrapAngle(am - a0) > fSweep)
            {
                fSweep -= 2f * Mathf.PI;
            }
            for (int i = 0; i <= nCount; i++)
            {
                float a = a0 + fSweep * i / nCount;
                points.Add(vCenter + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * fRadius);
            }
            return true;
        }
        #endregion
    }
}
