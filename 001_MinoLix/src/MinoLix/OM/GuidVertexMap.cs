using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.OM
{
    /// <summary>
    /// The vertices of an operation layer, in the order they were added (the order the layer's
    /// XML refers to by index), found by index, by identity or by position.
    /// </summary>
    public class GuidVertexMap
    {
        /// <summary>
        /// Distance within which a position names an existing vertex.
        /// </summary>
        public const float POINT_EQUAL_TOLERANCE = 0.001f;

        private List<OperationVertex> m_arrVertex = new List<OperationVertex>();

        public GuidVertexMap()
        {
        }

        /// <summary>
        /// A new list holding the same vertex objects as map.
        /// </summary>
        public GuidVertexMap(GuidVertexMap map)
        {
            m_arrVertex = new List<OperationVertex>(map.m_arrVertex);
        }

        /// <summary>
        /// New vertices with the same identities and positions as map's, linked to each other as
        /// map's are, so nothing is shared with the source.
        /// </summary>
        public static GuidVertexMap DeepCopy(GuidVertexMap map)
        {
            GuidVertexMap output = new GuidVertexMap();
            Dictionary<OperationVertex, OperationVertex> mapNew = new Dictionary<OperationVertex, OperationVertex>();
            for (int i = 0; i < map.m_arrVertex.Count; i++)
            {
                OperationVertex src = map.m_arrVertex[i];
                OperationVertex dest = new OperationVertex(src.GetVector(), src.GetGuid());
                mapNew[src] = dest;
                output.m_arrVertex.Add(dest);
            }
            for (int i = 0; i < map.m_arrVertex.Count; i++)
            {
                List<OperationVertex> arrLinked = map.m_arrVertex[i].GetLinkedVertices();
                for (int j = 0; j < arrLinked.Count; j++)
                {
                    OperationVertex linked;
                    if (mapNew.TryGetValue(arrLinked[j], out linked))
                    {
                        output.m_arrVertex[i].PushLinked(linked);
                    }
                }
            }
            return output;
        }

        public OperationVertex this[int nIndex]
        {
            get
            {
                return m_arrVertex[nIndex];
            }
        }

        /// <summary>
        /// The vertex within POINT_EQUAL_TOLERANCE of vPos, or null.
        /// </summary>
        public OperationVertex this[Vector2 vPos]
        {
            get
            {
                int nIndex = GetVertexIndex(vPos, POINT_EQUAL_TOLERANCE);
                return nIndex < 0 ? null : m_arrVertex[nIndex];
            }
        }

        /// <summary>
        /// The vertex at vPos (within POINT_EQUAL_TOLERANCE) when there is one, else a new vertex
        /// there, added at the end.
        /// </summary>
        public OperationVertex AddVertex(Vector2 vPos)
        {
            OperationVertex vertex = this[vPos];
            if (vertex == null)
            {
                vertex = PrivateAddVertex(vPos);
            }
            return vertex;
        }

        /// <summary>
        /// Always adds a new vertex at the end, even over an existing one, so the indices of a
        /// layer being read stay those of the file.
        /// </summary>
        public OperationVertex PrivateAddVertex(Vector2 vPos)
        {
            OperationVertex vertex = new OperationVertex(vPos, false);
            m_arrVertex.Add(vertex);
            return vertex;
        }

        public void RemoveVertex(OperationVertex vertex)
        {
            m_arrVertex.Remove(vertex);
        }

        public void Clear()
        {
            m_arrVertex.Clear();
        }

        public OperationVertex GetVertex(Guid guid)
        {
            return m_arrVertex.Find(v => v.GetGuid() == guid);
        }

        /// <summary>
        /// A copy of the vertex list.
        /// </summary>
        public List<OperationVertex> GetVertexList()
        {
            return new List<OperationVertex>(m_arrVertex);
        }

        public List<Vector2> GetVectors()
        {
            return m_arrVertex.ConvertAll(v => v.GetVector());
        }

        /// <summary>
        /// Index of the first vertex within fTolerance of vPos, or -1.
        /// </summary>
        public int GetVertexIndex(Vector2 vPos, float fTolerance = POINT_EQUAL_TOLERANCE)
        {
            return m_arrVertex.FindIndex(v => CGMath.IsSameVector(v.GetVector(), vPos, fTolerance));
        }

        /// <summary>
        /// The shortest chain of links (by length) from vStart to vEnd that does not use a direct
        /// link between the two, both ends included; empty when there is none. With the direct
        /// link of an open segment, it closes the ring that segment would complete.
        /// </summary>
        public List<OperationVertex> GetShortestPath(OperationVertex vStart, OperationVertex vEnd)
        {
            Dictionary<OperationVertex, float> mapDist = new Dictionary<OperationVertex, float>();
            Dictionary<OperationVertex, OperationVertex> mapPrev = new Dictionary<OperationVertex, OperationVertex>();
            List<OperationVertex> arrOpen = new List<OperationVertex>();
            mapDist[vStart] = 0f;
            arrOpen.Add(vStart);
            while (arrOpen.Count > 0)
            {
                OperationVertex cur = arrOpen[0];
                for (int i = 1; i < arrOpen.Count; i++)
                {
                    if (mapDist[arrOpen[i]] < mapDist[cur])
                    {
                        cur = arrOpen[i];
                    }
                }
                arrOpen.Remove(cur);
                if (cur == vEnd)
                {
                    break;
                }
                List<OperationVertex> arrLinked = cur.GetLinkedVertices();
                for (int i = 0; i < arrLinked.Count; i++)
                {
                    OperationVertex next = arrLinked[i];
                    if (cur == vStart && next == vEnd)
                    {
                        continue;
                    }
                    float fDist = mapDist[cur] + Vector2.Distance(cur.GetVector(), next.GetVector());
                    float fOld;
                    if (!mapDist.TryGetValue(next, out fOld) || fDist < fOld)
                    {
                        mapDist[next] = fDist;
                        mapPrev[next] = cur;
                        if (!arrOpen.Contains(next))
                        {
                            arrOpen.Add(next);
                        }
                    }
                }
            }
            List<OperationVertex> arrPath = new List<OperationVertex>();
            if (!mapPrev.ContainsKey(vEnd))
            {
                return arrPath;
            }
            for (OperationVertex v = vEnd; v != vStart; v = mapPrev[v])
            {
                arrPath.Insert(0, v);
            }
            arrPath.Insert(0, vStart);
            return arrPath;
        }
    }
}
