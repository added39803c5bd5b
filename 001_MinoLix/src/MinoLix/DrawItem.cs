/*
 * Describes primitives drawn through Unity's immediate GL API: each subclass stores its points and
 * color when built and, in Draw, emits color, texture coordinate and vertex calls in stored order.
 * GL.Vertex only takes effect between GL.Begin and GL.End, which Draw never calls. Draw3DItems
 * sorts items into line, triangle and quad lists by the type tag each constructor sets, so each
 * list holds one primitive kind.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix
{
    public abstract class DrawItem
    {
        public enum DrawType
        {
            DT_INVALID = 0,
            DT_LINE,
            DT_TRIANGLE,
            DT_QUAD,
            DT_TRIANGLE_STRIP,
            DT_TEXTURE,
            DT_MATERIALTEXTURE,
        }

        protected Vector3[] m_arrPoints;
        public Color m_cColor;
        /// <summary>
        /// Type tag read by GetDrawType; every constructor overwrites the DT_INVALID default, and
        /// Draw3DItems.Add uses it to pick a list.
        /// </summary>
        protected DrawType m_eType = DrawType.DT_INVALID;

        public abstract void Draw();

        public virtual DrawType GetDrawType()
        {
            return m_eType;
        }
    }

    public class DrawLine : DrawItem
    {
        public DrawLine( Vector3 v1, Vector3 v2, Color color )
        {
            m_arrPoints = new Vector3[2];
            m_arrPoints[0] = v1;
            m_arrPoints[1] = v2;
            m_cColor = color;
            m_eType = DrawType.DT_LINE;
        }

        public override void Draw()
        {
            UnityEngine.GL.Color( m_cColor );
            UnityEngine.GL.Vertex( m_arrPoints[0] );
            UnityEngine.GL.Vertex( m_arrPoints[1] );

        }
    }

    public class DrawTriangle : DrawItem
    {
        public DrawTriangle( Vector3 v1, Vector3 v2, Vector3 v3, Color color )
        {
            m_arrPoints = new Vector3[3];
            m_arrPoints[0] = v1;
            m_arrPoints[1] = v2;
            m_arrPoints[2] = v3;
            m_cColor = color;
            m_eType = DrawType.DT_TRIANGLE;
        }

        public override void Draw()
        {
            UnityEngine.GL.Color( m_cColor );
            UnityEngine.GL.Vertex( m_arrPoints[0] );
            UnityEngine.GL.Vertex( m_arrPoints[1] );
            UnityEngine.GL.Vertex( m_arrPoints[2] );
        }
    }

    public class DrawQuad : DrawItem
    {

        public DrawQuad( Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, Color color )
        {
            m_arrPoints = new Vector3[4];
            m_arrPoints[0] = v1;
            m_arrPoints[1] = v2;
            m_arrPoints[2] = v3;
            m_arrPoints[3] = v4;
            m_cColor = color;
            m_eType = DrawType.DT_QUAD;
        }

        public override void Draw()
        {
            UnityEngine.GL.Color( m_cColor );
            UnityEngine.GL.Vertex( m_arrPoints[0] );
            UnityEngine.GL.Vertex( m_arrPoints[1] );
            UnityEngine.GL.Vertex( m_arrPoints[2] );
            UnityEngine.GL.Vertex( m_arrPoints[3] );
        }
    }

    public class DrawTriStrip : DrawItem
    {
        public DrawTriStrip( Vector3[] arrPoints, Color color )
        {
            // Keeps the caller's array reference, so later changes to that array show in the next
            // Draw.
            m_arrPoints = arrPoints;
            m_cColor = color;
            m_eType = DrawType.DT_TRIANGLE_STRIP;
        }

        public override void Draw()
        {
            UnityEngine.GL.Color( m_cColor );
            for ( int i = 0 ; i < m_arrPoints.Length ; i++ ) {
                UnityEngine.GL.Vertex( m_arrPoints[i] );
            }
        }
    }

    public class DrawTexture : DrawTriangle
    {
        public Texture2D m_texure = null;
        public Material m_mat = null;
        /// <summary>
        /// Atlas-space UVs for the three vertices, filled in by the constructor.
        /// </summary>
        protected Vector2[] m_arrUVs = new Vector2[3];

        public DrawTexture( Vector3 v1, Vector3 v2, Vector3 v3, Vector2 uv1, Vector2 uv2, Vector2 uv3, Texture2D texture, Material mat = null ) : base( v1, v2, v3, Color.white )
        {
            Rect rect;
            // With no entry for the texture, the constructor stops here: m_texure and m_mat stay
            // null, the UVs stay zero and the type stays DT_TRIANGLE from the base constructor, so
            // Draw3DItems.Add files it as a plain triangle.
            if ( !GLDraw.UIUVs.TryGetValue( texture, out rect ) ) {
                return;
            }
            m_texure = texture;
            m_mat = mat;
            // Maps each 0..1 UV into the rect, e.g. min (0.5,0) and max (1,0.5) give size
            // (0.5,0.5), so uv (1,1) becomes (0.5,0)+(0.5,0.5) = (1,0.5).
            Vector2 size = rect.max - rect.min;
            m_arrUVs[0] = rect.min + Vector2.Scale( uv1, size );
            m_arrUVs[1] = rect.min + Vector2.Scale( uv2, size );
            m_arrUVs[2] = rect.min + Vector2.Scale( uv3, size );
            m_eType = DrawType.DT_TEXTURE;
        }

        /// <summary>
        /// Sets no color, so the white given to the base constructor is never emitted; each texture
        /// coordinate is set before its vertex because GL attaches the current coordinate to the
        /// next vertex.
        /// </summary>
        public override void Draw()
        {
            UnityEngine.GL.TexCoord2( m_arrUVs[0].x, m_arrUVs[0].y );
            UnityEngine.GL.Vertex( m_arrPoints[0] );
            UnityEngine.GL.TexCoord2( m_arrUVs[1].x, m_arrUVs[1].y );
            UnityEngine.GL.Vertex( m_arrPoints[1] );
            UnityEngine.GL.TexCoord2( m_arrUVs[2].x, m_arrUVs[2].y );
            UnityEngine.GL.Vertex( m_arrPoints[2] );
        }
    }

    public class DrawMaterialTexture : DrawItem
    {
        public Material m_mat;
        protected Vector2[] m_arrUVs = new Vector2[3];
        public int m_Pass = 0;

        /// <summary>
        /// Both arrays are kept by reference; points must be at least as long as uvs, since Draw
        /// walks the length of uvs and indexes points with the same i.
        /// </summary>
        public DrawMaterialTexture( Vector3[] points, Vector2[] uvs, Material mat, int pass )
        {
            m_mat = mat;
            m_arrPoints = points;
            m_arrUVs = uvs;
            m_eType = DrawType.DT_MATERIALTEXTURE;
            m_Pass = pass;
        }
        public override void Draw()
        {
            UnityEngine.GL.Color( Color.white );
            for ( int i = 0 ; i < m_arrUVs.Length ; i++ ) {
                // Texture unit 0 gets each UV with z set to 0, just before its vertex.
                UnityEngine.GL.MultiTexCoord( 0, new Vector3( m_arrUVs[i].x, m_arrUVs[i].y, 0 ) );
                UnityEngine.GL.Vertex( m_arrPoints[i] );
            }
        }
    }

    public class Draw3DItems
    {
        public List<DrawItem> m_DrawLines = new List<DrawItem>();
        public List<DrawItem> m_DrawTriangles = new List<DrawItem>();
        public List<DrawItem> m_DrawQuad = new List<DrawItem>();

        /// <summary>
        /// Null items and every type but line, triangle and quad, including strip, texture and
        /// material items, are ignored.
        /// </summary>
        public void Add( DrawItem item )
        {
            if ( item == null )
                return;
            switch ( item.GetDrawType() ) {
                case DrawItem.DrawType.DT_LINE: {
                        m_DrawLines.Add( item );
                    }
                    break;
                case DrawItem.DrawType.DT_TRIANGLE: {
                        m_DrawTriangles.Add( item );
                    }
                    break;
                case DrawItem.DrawType.DT_QUAD: {
                        m_DrawQuad.Add( item );
                    }
                    break;
                default:
                    break;
            }
        }

        public void Clear()
        {
            m_DrawLines.Clear();
            m_DrawTriangles.Clear();
            m_DrawQuad.Clear();
        }
    }


}
