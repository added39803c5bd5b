/*
 * Builds a four-corner quad from a center and four offset vectors, keeps vertices and UVs in
 * matching order, and hands out copies of both for rendering, optionally passing each vertex
 * through a caller's transform.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix
{
    public class Quad2D
    {
        public Vector2[] m_Vertices = new Vector2[4];
        public Vector2[] m_UVs = new Vector2[4];

        public Quad2D( Vector2 vPos, Vector2 vUp, Vector2 vDown, Vector2 vLeft, Vector2 vRight )
        {
            // Corner i pairs with UV i: (0,0),(0,1),(1,1),(1,0); e.g. pos (0,0), up (0,1), down
            // (0,-1), left (-1,0), right (1,0) give corners (-1,-1),(-1,1),(1,1),(1,-1).
            m_Vertices[0] = vPos + vDown + vLeft;
            m_Vertices[1] = vPos + vUp + vLeft;
            m_Vertices[2] = vPos + vUp + vRight;
            m_Vertices[3] = vPos + vDown + vRight;

            m_UVs[0] = Vector2.zero;
            m_UVs[1] = Vector2.up;
            m_UVs[2] = Vector2.one;
            m_UVs[3] = Vector2.right;
        }

        /// <summary>
        /// Yields the same corners and UVs as the five-argument constructor.
        /// </summary>
        public Quad2D( Vector2 vPos, Vector2 vUp, Vector2 vDown, Vector2 vLeft, Vector2 vRight, float angle )
        {
            List<Vector2> lstVert = new List<Vector2>();

            lstVert.Add( vDown + vLeft );
            lstVert.Add( vUp + vLeft );
            lstVert.Add( vUp + vRight );
            lstVert.Add( vDown + vRight );

            m_Vertices[0] = vPos + lstVert[0];
            m_Vertices[1] = vPos + lstVert[1];
            m_Vertices[2] = vPos + lstVert[2];
            m_Vertices[3] = vPos + lstVert[3];

            m_UVs[0] = Vector2.zero;
            m_UVs[1] = Vector2.up;
            m_UVs[2] = Vector2.one;
            m_UVs[3] = Vector2.right;
        }

        /// <summary>
        /// Moves the corners with the same formula and order as the constructors while keeping the
        /// UVs.
        /// </summary>
        public void UpdateVertices( Vector2 vPos, Vector2 vUp, Vector2 vDown, Vector2 vLeft, Vector2 vRight )
        {
            m_Vertices[0] = vPos + vDown + vLeft;
            m_Vertices[1] = vPos + vUp + vLeft;
            m_Vertices[2] = vPos + vUp + vRight;
            m_Vertices[3] = vPos + vDown + vRight;
        }

        /// <summary>
        /// Copies the first four entries, so the list needs at least four.
        /// </summary>
        public void SetVertices( List<Vector2> Vertices )
        {
            m_Vertices[0] = Vertices[0];
            m_Vertices[1] = Vertices[1];
            m_Vertices[2] = Vertices[2];
            m_Vertices[3] = Vertices[3];
        }

        public void SetUVs( List<Vector2> UVs )
        {
            m_UVs[0] = UVs[0];
            m_UVs[1] = UVs[1];
            m_UVs[2] = UVs[2];
            m_UVs[3] = UVs[3];
        }

        public List<Vector2> GetVertices()
        {
            return m_Vertices.ToList();
        }

        /// <summary>
        /// Returns fresh lists, so the transform and any edits by the caller leave m_Vertices
        /// untouched; a given callback replaces each vertex, while UVs are never transformed.
        /// </summary>
        public void GetRenderData( out List<Vector2> arrVertex, out List<Vector2> arrUV, DelTransform cbTransform )
        {
            arrVertex = m_Vertices.ToList();
            arrUV = m_UVs.ToList();

            if ( cbTransform != null ) {
                for ( int i = 0 ; i < arrVertex.Count ; i++ ) {
                    arrVertex[i] = cbTransform( arrVertex[i] );
                }
            }
        }

        public void GetRenderData( out List<Vector2> arrVertex, out List<Vector2> arrUV )
        {
            arrVertex = m_Vertices.ToList();
            arrUV = m_UVs.ToList();
        }

        public delegate Vector2 DelTransform( Vector2 vPos );

    }
}
