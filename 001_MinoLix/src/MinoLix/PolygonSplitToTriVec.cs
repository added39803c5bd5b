/*
 * Pairs each 2D vertex with its position in the source list, so every entry keeps its original
 * index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix
{
	struct PolygonSplitToTriVec
	{
		public Vector2 Vertex
		{
			get ; set;
		}

		public Int32 Index
		{
			get ; private set;
		}

		public static List<PolygonSplitToTriVec> AddVertices( List<Vector2> lstVec2 )
		{
			// A null list returns null rather than an empty list.
			if ( lstVec2 == null ) {
				return null;
			}
			PolygonSplitToTriVec pVec;
			List<PolygonSplitToTriVec> lstPstt = new List<PolygonSplitToTriVec>();
			for ( var i = 0 ; i < lstVec2.Count ; i++ ) {
				pVec = new PolygonSplitToTriVec() {
					Index = i,
					Vertex = lstVec2[i]
				};
				lstPstt.Add( pVec );
			}
			return lstPstt;
		}
	}
}
