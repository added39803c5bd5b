/*
 * Collects immediate-mode GL primitives during a frame and draws them later in batches. Each
 * public Draw* call creates a DrawItem and queues it. 3D items go to one of two Draw3DItems
 * buckets, chosen by the EnableZTest flag at the time of the call. 2D items go to the screen list
 * or the UI list, chosen by the EnableUI flag. A caller starts with PreGLDraw, which pushes the GL
 * matrix, and ends with PostGLDraw or PostGLUIDraw, which draw the queued items and pop that
 * matrix in a finally block. After a 2D list or a 3D bucket has been drawn, it is cleared, so
 * items must be queued again every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix
{
    public static class GLDraw
    {
        /// <summary>
        /// Created on first use by GetLineMaterial and shared by every batch except the
        /// DT_MATERIALTEXTURE groups, which use the material carried by each item.
        /// </summary>
        private static Material s_LineMaterial = null;

        //当前绘制的图元
        //注意当前索引是动态变化的，相同类型的可以同屏绘制，key不同类型的可渲染顺序的改变而修改
        private static List<List<DrawItem>> s_Draw2DItems = new List<List<DrawItem>>();

        /// <summary>
        /// Same group structure as the screen list. It is filled while EnableUI(true) is in effect
        /// and is drawn only by PostGLUIDraw.
        /// </summary>
        private static List<List<DrawItem>> s_DrawUIItems = new List<List<DrawItem>>();

        /// <summary>
        /// Drawn second by Draw3D, with the depth test set to LessEqual. Items land here while
        /// EnableZTest(true) is in effect.
        /// </summary>
        private static Draw3DItems s_Draw3DItemsWithZTest = new Draw3DItems();
        /// <summary>
        /// Drawn first by Draw3D, with the material's depth test disabled but depth writes on.
        /// </summary>
        private static Draw3DItems s_Draw3DItemsNoZTest = new Draw3DItems();

        /// <summary>
        /// The two flags stay as set until changed. The setters return the old value, so a caller
        /// can do `bool old = EnableZTest(true); ...; EnableZTest(old);`.
        /// </summary>
        private static bool s_bEnableZTest = false;
        private static bool s_bEnableUI = false;
        //Ui图集
        public static Texture2D UITextures = null;
        /// <summary>
        /// Keyed by texture reference. Each value is the rect PackTextures returned for that
        /// texture inside the atlas. If the same texture appears twice in the input, the later
        /// index overwrites the earlier entry.
        /// </summary>
        public static Dictionary<Texture2D, Rect> UIUVs = new Dictionary<Texture2D, Rect>();

        public static void InitUITextures(Texture2D[] textures)
        {
            try
            {
                // The atlas is packed with 2 pixels of padding and an 8192 maximum size. The final
                // true makes the atlas no longer readable from script. PackTextures returns rects
                // in input order, so rcs[i] belongs to textures[i].
                UITextures = new Texture2D(8192, 8192, TextureFormat.DXT5, false);
                Rect[] rcs = UITextures.PackTextures(textures, 2, 8 * 1024, true);
                for (int i = 0; i < rcs.Length; i++)
                {
                    UIUVs[textures[i]] = rcs[i];
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                // The exception is logged and then rethrown, so the caller still sees the failure.
                throw e;
            }
        }

        /// <summary>
        /// Each call must be balanced by exactly one PostGLDraw or PostGLUIDraw, since those
        /// perform the matching GL.PopMatrix.
        /// </summary>
        public static void PreGLDraw()
        {
            GL.PushMatrix();
        }

        public static bool EnableUI(bool bEnableUI)
        {
            bool bRet = s_bEnableUI;
            s_bEnableUI = bEnableUI;
            return bRet;
        }

        public static bool EnableZTest(bool bEnableZTest)
        {
            bool bRet = s_bEnableZTest;
            s_bEnableZTest = bEnableZTest;
            return bRet;
        }

        /// <summary>
        /// 3D items are issued before the pixel-space 2D overlay. With b3D false, the 3D buckets
        /// are neither drawn nor cleared and keep accumulating. Exceptions are logged instead of
        /// propagated, and the finally block keeps the matrix stack balanced with PreGLDraw.
        /// </summary>
        public static void PostGLDraw(bool b3D = true)
        {
            try
            {
                if (b3D)
                    Draw3D();

                Draw2D();
            }

            catch (Exception e)
            {
                Debug.LogError(e.Message + " : " + e.StackTrace);
            }
            finally
            {
                GL.PopMatrix();
            }
        }

        /// <summary>
        /// Draws only the UI list. Like PostGLDraw, it pops a matrix, so it needs its own preceding
        /// PreGLDraw.
        /// </summary>
        public static void PostGLUIDraw()
        {
            try
            {
                DrawUI();
            }

            catch (Exception e)
            {
                Debug.LogError(e.Message + " : " + e.StackTrace);
            }
            finally
            {
                GL.PopMatrix();
            }
        }

        /// <summary>
        /// Blend, cull and ZTest are reset to the same values on every call. As a result, a ZTest
        /// change made earlier (as in Draw3D) is undone by the next call. _ZWrite is not reset
        /// here, so each caller sets it before SetPass.
        /// </summary>
        private static Material GetLineMaterial()
        {
            if (null == s_LineMaterial)
            {
                s_LineMaterial = new Material(Shader.Find("Custom/UIAlphaShader"));
                s_LineMaterial.hideFlags = HideFlags.HideAndDontSave;
            }

            s_LineMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            s_LineMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            s_LineMaterial.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
            s_LineMaterial.SetInt("_ZTest", (int)UnityEngine.Rendering.CompareFunction.Disabled);

            return s_LineMaterial;
        }

        /// <summary>
        /// SetPass applies the material's current properties to the GL calls that follow it.
        /// Changing a property afterwards has no effect until SetPass is called again, which is why
        /// pass 0 is set a second time after switching ZTest to LessEqual.
        /// </summary>
        private static void Draw3D()
        {
            Material mat = GetLineMaterial();

            mat.SetInt("_ZWrite", 1);
            mat.SetPass(0);//切换渲染状态
            Draw3DPure(ref s_Draw3DItemsNoZTest);

            // Calling GetLineMaterial here first resets ZTest to Disabled, and the SetInt then
            // overrides it to LessEqual. The _ZWrite value of 1 set above is untouched and carries
            // over.
            GetLineMaterial().SetInt("_ZTest", (int)UnityEngine.Rendering.CompareFunction.LessEqual);
            mat.SetPass(0);
            Draw3DPure(ref s_Draw3DItemsWithZTest);
        }

        /// <summary>
        /// Uses one Begin/End block per primitive kind. All lines are drawn, then all triangles,
        /// then all quads, whatever order they were queued in. The bucket is emptied at the end.
        /// </summary>
        private static void Draw3DPure(ref Draw3DItems items)
        {
            GL.Begin(GL.LINES);
            for (int i = 0; i < items.m_DrawLines.Count; i++)
            {
                items.m_DrawLines[i].Draw();
            }
            GL.End();

            GL.Begin(GL.TRIANGLES);
            for (int i = 0; i < items.m_DrawTriangles.Count; i++)
            {
                items.m_DrawTriangles[i].Draw();
            }
            GL.End();

            GL.Begin(GL.QUADS);
            for (int i = 0; i < items.m_DrawQuad.Count; i++)
            {
                items.m_DrawQuad[i].Draw();
            }
            GL.End();

            items.Clear();
        }

        private static void Draw2D()
        {
            Draw2DPure(ref s_Draw2DItems);
        }

        private static void DrawUI()
        {
            Draw2DPure(ref s_DrawUIItems);
        }

        /// <summary>
        /// LoadPixelMatrix makes the vertex coordinates screen pixels, with the origin at the
        /// bottom left. Each group holds items of one type, because Add2DItem never creates an
        /// empty group, so item[0] decides how the whole group is drawn.
        /// </summary>
        private static void Draw2DPure(ref List<List<DrawItem>>drawItems)
        {
            GL.PushMatrix();
            GL.LoadPixelMatrix();

            for (int i_item = 0; i_item < drawItems.Count; i_item ++)
            {
                List<DrawItem> item = drawItems[i_item];

                // Each strip gets its own Begin/End. Putting several strips in one TRIANGLE_STRIP
                // block would join them with extra triangles.
                if (item[0].GetDrawType() == DrawItem.DrawType.DT_TRIANGLE_STRIP)
                {
                    GetLineMaterial().SetInt("_ZWrite", 0);
                    GetLineMaterial().SetPass(0);
                    for (int i = 0; i < item.Count; i++)
                    {
                        GL.Begin(GL.TRIANGLE_STRIP);
                        item[i].Draw();
                        GL.End();
                    }
                }
                else if (item[0].GetDrawType() == DrawItem.DrawType.DT_TEXTURE && null != UITextures)
                {
                    GetLineMaterial().SetInt("_ZWrite", 0);
                    GetLineMaterial().SetTexture("_MainTex", UITextures);
                    GetLineMaterial().SetPass(1);
                    for (int i = 0; i < item.Count; i++)
                    {
                        GL.Begin(GL.TRIANGLES);
                        item[i].Draw();
                        GL.End();
                    }
                }
                else if (item[0].GetDrawType() == DrawItem.DrawType.DT_MATERIALTEXTURE)
                {
                    for (int i = 0; i < item.Count; i++)
                    {
                        DrawMaterialTexture drawTexture = item[i] as DrawMaterialTexture;
                        drawTexture.m_mat.SetPass(drawTexture.m_Pass);
                        GL.Begin(GL.TRIANGLE_STRIP);
                        item[i].Draw();
                        GL.End();
                    }
                }
                else {
                    GetLineMaterial().SetInt("_ZWrite", 0);
                    GetLineMaterial().SetPass(0);

                    // A single Begin/End covers the whole group, because these primitive modes can
                    // be concatenated.
                    DrawItem.DrawType drawType = item[0].GetDrawType();

                    switch ((DrawItem.DrawType)drawType)
                    {
                        case DrawItem.DrawType.DT_LINE:
                            GL.Begin(GL.LINES);
                            break;
                        case DrawItem.DrawType.DT_QUAD:
                            GL.Begin(GL.QUADS);
                            break;
                        case DrawItem.DrawType.DT_TRIANGLE:
                            GL.Begin(GL.TRIANGLES);
                            break;

                        default:
                            GL.Begin(GL.QUADS);
                            break;
                    }

                    for (int i = 0; i < item.Count; i++)
                    {
                        item[i].Draw();
                    }

                    GL.End();
                }

            }

            GL.PopMatrix();

            // Cleared only after a successful pass, so the next frame starts empty.
            drawItems.Clear();
        }

        /// <summary>
        /// Adds to the last group when the type matches, and otherwise starts a new group. For
        /// example, queuing line, line, triangle, line gives three groups [line, line], [triangle],
        /// [line]. This keeps the submission order while merging runs of the same type.
        /// </summary>
        private static void Add2DItem(DrawItem item)
        {
            List<List<DrawItem>> drawItems = s_Draw2DItems;
            if (s_bEnableUI)
            {
                drawItems = s_DrawUIItems;
            }

            if (drawItems.Count > 0)
            {
                List<DrawItem> itemsLast = drawItems[drawItems.Count - 1];

                if (itemsLast[0].GetDrawType() == item.GetDrawType())
                {
                    itemsLast.Add(item);
                    return;
                }
            }

            List<DrawItem> items = new List<DrawItem>();
            items.Add(item);
            drawItems.Add(items);
        }

        /// <summary>
        /// The bucket is chosen by the flag at the moment of queuing, not at draw time.
        /// </summary>
        private static void Add3DItem(DrawItem item)
        {
            if (s_bEnableZTest)
            {
                s_Draw3DItemsWithZTest.Add(item);
            }
            else
                s_Draw3DItemsNoZTest.Add(item);
        }

        //3D下的
        public static void DrawLine3D(Vector3 vStart, Vector3 vEnd, Color color)
        {
            Add3DItem(new DrawLine(vStart, vEnd, color));
        }

        public static void DrawLine2D(Vector2 vStart, Vector2 vEnd, Color color)
        {
            Add2DItem(new DrawLine(vStart, vEnd, color));
        }

        public static void DrawTriangle3D(Vector3 v1, Vector3 v2, Vector3 v3, Color color)
        {
            Add3DItem(new DrawTriangle(v1, v2, v3, color));
        }

        public static void DrawTriangle2D(Vector2 v1, Vector2 v2, Vector2 v3, Color color)
        {
            Add2DItem(new DrawTriangle(v1, v2, v3, color));
        }

        /// <summary>
        /// Builds a closed tube from triangles. Halfs is the ring CGMath.CirclePoints returns
        /// around vStart with radius fThick/2 for direction v1. OtherHalfs is the same ring shifted
        /// by v1, so it sits around vEnd.
        /// </summary>
        public static void DrawThickLine3D(Vector3 vStart, Vector3 vEnd, Color color, uint nNumSides, float fThick)
        {
            Vector3 v1 = vEnd - vStart;

            Vector3[] Halfs = CGMath.CirclePoints(vStart, v1, fThick * 0.5f, nNumSides);
            // With no ring points, nothing is drawn. With a single point, size below becomes 0 and
            // the loop does not run.
            if (Halfs.Length < 1)
                return;

            Vector3[] OtherHalfs = new Vector3[Halfs.Length];
            for (int i = 0; i < Halfs.Length; i ++)
            {
                OtherHalfs[i] = Halfs[i] + v1;
            }

            // Pairs consecutive ring points (i, i+1). Each pair adds one cap triangle at each end
            // and two side triangles, which is four DrawTriangle3D calls per pair. The last point
            // is not paired back to the first here.
            int size = Halfs.Length - 1;
            for (int i = 0; i < size; i ++)
            {
                DrawTriangle3D(Halfs[i], Halfs[i + 1], vStart, color);
                DrawTriangle3D(OtherHalfs[i], OtherHalfs[i + 1], vEnd, color);

                DrawTriangle3D(Halfs[i], Halfs[i + 1], OtherHalfs[i], color);
                DrawTriangle3D(Halfs[i + 1], OtherHalfs[i + 1], OtherHalfs[i], color);
            }
        }

        public static void DrawQuad3D(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, Color color)
        {
            Add3DItem(new DrawQuad(v1, v2, v3, v4, color));
        }

        public static void DrawQuad2D(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, Color color)
        {
            Add2DItem(new DrawQuad(v1, v2, v3, v4, color));
        }

        /// <summary>
        /// At least 3 points are needed to form a strip. The copy widens each Vector2 into a
        /// Vector3 with z = 0.
        /// </summary>
        public static void DrawTritrip2D(Vector2[] arrPoints, Color color)
        {
            if (arrPoints.Length < 3)
                return;

            Vector3[] arrPoints3 = new Vector3[arrPoints.Length];
            for (int i = 0; i < arrPoints3.Length; i ++)
            {
                arrPoints3[i] = arrPoints[i];
            }

            Add2DItem(new DrawTriStrip(arrPoints3, color));
        }

        /// <summary>
        /// Radii below 0.001 draw nothing. The circle is drawn as an outline through DrawLine3Ds,
        /// from the points CGMath returns.
        /// </summary>
        public static void DrawCircle3D(Vector3 vCenter, Vector3 vNormal, float fRadius, uint nNumSides, Color color)
        {
            if (fRadius < 0.001f)
                return;

            Vector3[] arrVertex = CGMath.CirclePoints(vCenter, vNormal, fRadius, nNumSides);

            GLDraw.DrawLine3Ds(arrVertex, color);
        }

        public static void DrawCircle3D(Vector3 vCenter, Vector3 vX, Vector3 vY, float fRadius, uint nNumSides, Color color)
        {
            if (fRadius < 0.001f)
                return;

            Vector3[] arrVertex = CGMath.CirclePoints(vCenter, vX, vY, fRadius, nNumSides);

            GLDraw.DrawLine3Ds(arrVertex, color);
        }

        /// <summary>
        /// Sweeps a 32-point cross-section ring along each edge of the circle. The ring is built
        /// around the first vertex, facing the first edge. For each edge it is translated by the
        /// edge vector, and the translated ring becomes arrPrevious for the next edge. The
        /// cross-section therefore keeps the first edge's orientation all the way round. This needs
        /// at least two circle points, because arrVertex[1] is read. It queues
        /// (arrVertex.Length-1)×(arrPrevious.Length-1)×4 triangles.
        /// </summary>
        public static void DrawThickCircle3D(Vector3 vCenter, Vector3 vX, Vector3 vY, float fRadius, uint nNumSides, Color color, float fThick = 0.01f)
        {
            if (fRadius < 0.001f)
                return;

            Vector3[] arrVertex = CGMath.CirclePoints(vCenter, vX, vY, fRadius, nNumSides);

            Vector3[] arrPrevious = CGMath.CirclePoints(arrVertex[0], arrVertex[1] - arrVertex[0], fThick * 0.5f, 32);
            int size = arrVertex.Length - 1;
            int shapeLine = arrPrevious.Length - 1;
            for (int i = 0; i < size; i++)
            {
                Vector3[] arrPresent = new Vector3[arrPrevious.Length];
                for (int j = 0; j < arrPresent.Length; j ++)
                {
                    arrPresent[j] = arrPrevious[j] + (arrVertex[i + 1] - arrVertex[i]);
                }

                for (int j = 0; j < shapeLine; j ++)
                {
                    DrawTriangle3D(arrPrevious[j], arrPrevious[j + 1], arrVertex[i], color);

                    DrawTriangle3D(arrPresent[j], arrPresent[j + 1], arrVertex[i + 1], color);

                    DrawTriangle3D(arrPrevious[j], arrPrevious[j + 1], arrPresent[j], color);
                    DrawTriangle3D(arrPrevious[j + 1], arrPresent[j + 1], arrPresent[j], color);
                }

                arrPrevious = arrPresent;
            }
        }

        public static void DrawCircleWithDarkSide(Vector3 vCenter, Vector3 vX, Vector3 vY, float fRadius, uint nNumSides, Color color, Vector3 vDarkDir, float fDark)
        {
            if (fRadius < 0.001f)
                return;

            Vector3[] arrVertex = CGMath.CirclePoints(vCenter, vX, vY, fRadius, nNumSides);
            // If vDarkDir is within 0.01 of perpendicular to both axes (by dot product), no edge
            // can be shaded, so a plain outline is drawn instead.
            if (CGMath.IsZeroFloat(Vector3.Dot(vX, vDarkDir), 0.01f) 
                && CGMath.IsZeroFloat(Vector3.Dot(vY, vDarkDir), 0.01f))
            {
                GLDraw.DrawLine3Ds(arrVertex, color);
                return;
            }

            Vector3 vDir;
            int size = arrVertex.Length - 1;
            for (int i = 0; i < size; i ++)
            {
                vDir = arrVertex[i] - vCenter;
                Vector3 vDir2 = arrVertex[i+1] - vCenter;

                float fDot = Vector3.Dot(vDir, vDarkDir);
                float fDot2 = Vector3.Dot(vDir2, vDarkDir);
                // An edge is darkened only when both endpoints lie strictly on the vDarkDir side
                // of the center. Color multiplication scales all four channels, alpha included;
                // for example, white with fDark 0.5 becomes (0.5, 0.5, 0.5, 0.5). Edges that
                // straddle the boundary keep the full color.
                if (fDot > 0 && fDot2 > 0)
                {
                    DrawLine3D(arrVertex[i], arrVertex[i + 1], color * fDark);
                }
                else
                {
                    DrawLine3D(arrVertex[i], arrVertex[i + 1], color);
                }
            }
        }

        public static void DrawHalfCircle3D(Vector3 vCenter, Vector3 vX, Vector3 vY, float fRadius, uint nNumSides, Color color, bool bIncDaimeter = true)
        {
            if (fRadius < 0.001f)
                return;

            Vector3[] arrVertex = CGMath.HalfCirclePoints(vCenter, vX, vY, fRadius, nNumSides, bIncDaimeter);

            GLDraw.DrawLine3Ds(arrVertex, color);
        }

        /// <summary>
        /// Each edge becomes its own 32-sided tube through DrawThickLine3D, so the tubes overlap at
        /// the joints.
        /// </summary>
        public static void DrawThickHalfCircle3D(Vector3 vCenter, Vector3 vX, Vector3 vY, float fRadius, uint nNumSides, Color color, bool bIncDaimeter = true, float fThick = 0.01f)
        {
            if (fRadius < 0.001f)
                return;

            Vector3[] arrVertex = CGMath.HalfCirclePoints(vCenter, vX, vY, fRadius, nNumSides, bIncDaimeter);
            int size = arrVertex.Length - 1;
            for (int i = 0; i < size; i++)
            {
                DrawThickLine3D(arrVertex[i], arrVertex[i + 1], color, 32, fThick);
            }
        }

        /// <summary>
        /// A null array or fewer than 2 points draws nothing. n points give n-1 segments, and no
        /// closing segment is added.
        /// </summary>
        public static void DrawLine3Ds(Vector3[] Vertices, Color color)
        {
            int size = Vertices != null ? Vertices.Length : 0;
            if (size < 2)
                return;

            size = size - 1;
            for (int i = 0; i < size; i ++)
            {
                DrawLine3D(Vertices[i], Vertices[i + 1], color);
            }
        }

        public static void DrawThickLine3Ds(Vector3[] Vertices, Color color, uint nSideNums, float fThick)
        {
            int size = Vertices != null ? Vertices.Length : 0;
            if (size < 2)
                return;

            size = size - 1;
            for (int i = 0; i < size; i++)
            {
                DrawThickLine3D(Vertices[i], Vertices[i + 1], color, nSideNums, fThick);
            }
        }

        public static void DrawLine2Ds(ColorSegment2D[] arrSegment)
        {
            if (null == arrSegment || arrSegment.Length == 0)
                return;

            for (int i = 0; i < arrSegment.Length; i ++)
            {
                DrawLine2D(arrSegment[i].m_vStart, arrSegment[i].m_vEnd, arrSegment[i].m_Color);
            }
        }

        /// <summary>
        /// The loop stops before the last two segments; for example, with 5 segments, indices 0 to
        /// 2 are drawn. Segments at indices 0, 3, 6 and so on also get a gray triangle at each end.
        /// Each triangle has its apex at the endpoint and its base 5 units along the segment, with
        /// a half-width of 5 along the CGMath.VectorNormal direction. A zero-length segment
        /// normalizes to zero and gives degenerate triangles.
        /// </summary>
        public static void DrawLine2DsWithTriangle(ColorSegment2D[] arrSegment)
        {
            if (null == arrSegment || arrSegment.Length == 0)
                return;

            for (int i = 0; i < arrSegment.Length - 2; i ++)
            {
                ColorSegment2D seg = arrSegment[i];
                DrawLine2D(seg.m_vStart, seg.m_vEnd, seg.m_Color);
                if (i % 3 == 0)
                {
                    Vector2 vLine = seg.m_vEnd - seg.m_vStart;
                    Vector2 vNomralLine = vLine.normalized;
                    Vector2 vNormalLineNormal = CGMath.VectorNormal(vLine).normalized;

                    DrawTriangle2D(seg.m_vStart, seg.m_vStart + vNomralLine * 5 + vNormalLineNormal * 5, seg.m_vStart + vNomralLine * 5 - vNormalLineNormal * 5, Color.gray);
                    DrawTriangle2D(seg.m_vEnd, seg.m_vEnd - vNomralLine * 5 + vNormalLineNormal * 5, seg.m_vEnd - vNomralLine * 5 - vNormalLineNormal * 5, Color.gray);
                }
            }
        }

        /// <summary>
        /// Each pair of base points queues two triangles: one to vTop for the side and one to
        /// vCenter for the base disc.
        /// </summary>
        public static void DrawCircleCone(Vector3 vCenter, Vector3 vTop, float fRadius, Color color, uint nNumSides = 100)
        {
            Vector3[] arrVertex = CGMath.CirclePoints(vCenter, vTop - vCenter, fRadius, nNumSides);

            if (arrVertex.Length < 1)
                return;

            int size = arrVertex.Length - 1;
            for (int i = 0; i < size; i ++)
            {
                DrawTriangle3D(arrVertex[i], arrVertex[i + 1], vTop, color);
                DrawTriangle3D(arrVertex[i], arrVertex[i + 1], vCenter, color);
            }
        }

        /// <summary>
        /// Reads the CubePoints result in groups of four, one quad per face. The array length must
        /// be a multiple of 4.
        /// </summary>
        public static void DrawCube(Vector3 vCenter, Vector3 vUp, Vector3 vForward, float fRadius, Color color)
        {
            Vector3[] arrVertex = CGMath.CubePoints(vCenter, vUp, vForward, fRadius);

            for (int i = 0; i < arrVertex.Length; i += 4)
            {
                GLDraw.DrawQuad3D(arrVertex[i], arrVertex[i + 1], arrVertex[i + 2], arrVertex[i + 3], color);
            }
        }

        /// <summary>
        /// This is a thick line whose diameter is twice the radius, using nNumSides ring points.
        /// </summary>
        public static void DrawCylinder(Vector3 vStart, Vector3 vEnd, float fRadius, Color color, uint nNumSides = 100)
        {
            GLDraw.DrawThickLine3D(vStart, vEnd, color, nNumSides, fRadius * 2);
        }

        /// <summary>
        /// The Vector2 arguments widen to Vector3 for CGMath. The points then narrow back to
        /// Vector2, dropping z, when passed to DrawLine2D.
        /// </summary>
        public static void DrawCircle2D(Vector2 vCenter, float fRadius, Color color, uint nNumSides = 64)
        {
            Vector3[] arrVertex = CGMath.CirclePoints(vCenter, Vector2.right, Vector2.up, fRadius, nNumSides);

            if (arrVertex.Length < 1)
                return;

            int size = arrVertex.Length - 1;
            for (int i = 0; i < size; i++)
            {
                DrawLine2D(arrVertex[i], arrVertex[i + 1], color);

            }
        }

        /// <summary>
        /// Fills the disc as a triangle fan from consecutive edge points to the center.
        /// </summary>
        public static void DrawRoundFace2D(Vector2 vCenter, float fRadius, Color color, uint nNumSides = 64)
        {
            Vector3[] arrVertex = CGMath.CirclePoints(vCenter, Vector2.right, Vector2.up, fRadius, nNumSides);

            if (arrVertex.Length < 1)
                return;

            int size = arrVertex.Length - 1;
            for (int i = 0; i < size; i++)
            {
                DrawTriangle2D(arrVertex[i], arrVertex[i + 1], vCenter, color);
            }
        }

        /// <summary>
        /// sectorVertex is assigned by CGMath.SectorPoints before any early return.
        /// </summary>
        public static void DrawSectorFace2D(Vector2 vCenter, Vector2 axilsX, Vector2 axilsY, float angle, float fRadius, Color color, out Vector3 sectorVertex, uint nNumSides = 64)
        {
            Vector3[] arrVertex = CGMath.SectorPoints(vCenter, axilsX, axilsY, angle, fRadius, out sectorVertex, nNumSides);

            if (arrVertex.Length < 1)
                return;

            int size = arrVertex.Length - 1;
            for (int i = 0; i < size; i++)
            {
                DrawTriangle2D(arrVertex[i], arrVertex[i + 1], vCenter, color);
            }
        }

        public static void DrawDashLine2D(Vector2 vStart, Vector2 vEnd, Color color, float fDashLineLength)
        {
            //注意虚线长度必然给定义最小值
            if (fDashLineLength < 2)
                fDashLineLength = 2;

            Vector2 vNormal = (vEnd - vStart).normalized;
            float fSegLength = CGMath.VectorSize(vEnd - vStart);

            // Dashes are clamped to at least 2. If one dash would be 30% or more of the segment, a
            // solid line is drawn instead.
            if (fSegLength * 0.3f <= fDashLineLength)
            {
                DrawLine2D(vStart, vEnd, color);
                return;
            }

            Vector2 vLast = Vector2.zero;
            Vector2 a = vNormal * fDashLineLength;

            //去除一位
            int nTime = (int)(fSegLength / (fDashLineLength * 2));
            for (uint i = 0; i < nTime; i++)
            {
                vLast = vStart + a;
                DrawLine2D(vStart, vLast, color);

                vStart = vLast + a;
            }
            // Any leftover beyond 0.01 is drawn as a final short dash; in the example above, that
            // is 100–105. When the length is an exact multiple, such as 100, nothing extra is
            // drawn.
            if (false == CGMath.IsZeroVector2(vStart - vEnd, 0.01f))
            {
                DrawLine2D(vStart, vEnd, color);
            }
        }

        /// <summary>
        /// This is queued as a 2D or UI item. How it is drawn depends on the DrawItem type reported
        /// by DrawTexture.
        /// </summary>
        public static void DrawTriangle2D(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 uv1, Vector2 uv2, Vector2 uv3,
                                                Texture2D texture, Material mat)
        {
            Add2DItem(new DrawTexture(v1, v2, v3, uv1, uv2, uv3, texture, mat));
        }

        public static void DrawTexture2D(Vector3[] points, Vector2[] uvs,
                                                Material mat, int nPass = 3)
        {
            Add2DItem(new DrawMaterialTexture(points, uvs, mat, nPass));
        }

        /// <summary>
        /// Splits the quad into triangles (0, 1, 2) and (0, 2, 3), so it needs at least 4 vertices
        /// and 4 UVs. No material is passed.
        /// </summary>
        public static void DrawQuad2D(List<Vector2> arrVertex, List<Vector2> arrUV,
                                        Texture2D texture)
        {
            Add2DItem(new DrawTexture(arrVertex[0], arrVertex[1], arrVertex[2],
                arrUV[0], arrUV[1], arrUV[2], texture, null));
            Add2DItem(new DrawTexture(arrVertex[0], arrVertex[2], arrVertex[3],
                arrUV[0], arrUV[2], arrUV[3], texture, null));
        }

        /// <summary>
        /// Uses the same (0, 1, 2) and (0, 2, 3) split. Each half becomes a DrawMaterialTexture
        /// that carries mat and pass.
        /// </summary>
        public static void DrawQuad2D(List<Vector2> arrVertex, List<Vector2> arrUV,
                                        Material mat, int pass = 3)
        {
            Add2DItem(new DrawMaterialTexture(
            new Vector3[]
            {
                arrVertex[0],
                arrVertex[1],
                arrVertex[2],
            },
            new Vector2[]{
                arrUV[0],
                arrUV[1],
                arrUV[2],
            }, mat, pass));
            Add2DItem(new DrawMaterialTexture(
            new Vector3[]
            {
                arrVertex[0],
                arrVertex[2],
                arrVertex[3],
            },
            new Vector2[]{
                arrUV[0],
                arrUV[2],
                arrUV[3],
            }, mat, pass));
        }
    }
}
