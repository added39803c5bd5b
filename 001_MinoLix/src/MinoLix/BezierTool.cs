/*
 * Samples a Bezier curve from a list of control points and returns the sampled positions together
 * with the unit tangents at the same parameter values. GetBezierCurves steps the parameter t from
 * 0 by a fixed step and calls BezierInterpolation for each position. It calls GetBezierTangent for
 * each direction, so both outputs always have the same length. The position uses all count control
 * points, but the tangent uses only the first four, as a cubic curve. Callers therefore need at
 * least four points.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MinoLix
{
    internal class BezierTool
    {
        /// <summary>
        /// Example: step 0.25 samples t = 0, 0.25, 0.5, 0.75 and 1, giving five positions and five
        /// tangents; count is the number of control points read from points.
        /// </summary>
        public static Vector2[] GetBezierCurves(Vector2[] points, int count, float step, out List<Vector2> lstTangent)
        {
            lstTangent = new List<Vector2>();
            var listLocs = new List<Vector2>();
            float t = 0; //B(t)
            // A do-while runs the body at least once, so t = 0 is always sampled even when count
            // is 1 or less.
            do
            {
                var loc = BezierInterpolation(t, points, count);
                lstTangent.Add(GetBezierTangent(t, points[0], points[1], points[2], points[3]));

                t += step;
                listLocs.Add(loc);
            }
            while (t <= 1 && count > 1);//离散点的个数必须大于1，否则不执行
            return listLocs.ToArray();
        }

        /// <summary>
        /// 贝塞尔插值计算公式，核心代码
        /// </summary>
        private static Vector2 BezierInterpolation(float t, Vector2[] points, int count)
        {
            // Only an empty array is rejected here; count larger than points.Length fails later on
            // an index read.
            if (points.Length < 1) 
                throw new System.ArgumentOutOfRangeException();

            // Repeated linear interpolation between neighbouring points, reduced in place in this
            // buffer; pass i leaves count - i points.
            var pointTemps = new Vector2[count];
            for (int i = 1; i < count; i++) //绘图过程
            {
                // Updating in place works because index j + 1 is read before it is rewritten in
                // the same pass, as j rises.
                for (int j = 0; j < count - i; j++)//每次i循环后都会点的个数都会就会减1
                {
                    // The first pass reads the caller's points so that the input array is never
                    // modified.
                    if (i == 1)//初始化控制点数组pointTemps
                    {
                        pointTemps[j].x = (float)(points[j].x * (1f - t) + points[j + 1].x * t);
                        pointTemps[j].y = (float)(points[j].y * (1f - t) + points[j + 1].y * t);
                        continue;
                    }
                    //反复使用y=y1*(1-t)+t*y2这个公式，length-1-i次找到最终的那个点
                    pointTemps[j].x = (float)(pointTemps[j].x * (1f - t) + pointTemps[j + 1].x * t);
                    pointTemps[j].y = (float)(pointTemps[j].y * (1f - t) + pointTemps[j + 1].y * t);
                }
            }

            // Example: points (0,0), (1,2), (2,0) with t = 0.5; pass 1 gives (0.5,1) and (1.5,1),
            // pass 2 gives (1,1), which is returned.
            return pointTemps[0];
        }
        // 计算贝塞尔曲线上t时的切向量
        public static Vector3 GetBezierTangent(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
        {
            float t2 = 1.0f - t;
            float t3 = t2 * t2;
            float t4 = t * t2;
            float t5 = t * t;

            Vector2 e1 = p0 * (3 * t3) * (-1);
            e1 += p1 * 3 * (t3 - 2 * t4);
            e1 += p2 * 3 * (2 * t4 - t5);
            e1 += p3 * 3 * t5;

            // Only the direction is kept; the result has z = 0, and its length is lost through
            // normalisation.
            var result = (Vector3)e1.normalized;
            return result;
        }
    }
}
