/*
 * Holds a triangle-strip set: a strip count and its vertex lists.
 */
using UnityEngine;
using PritaDex.Exporter;

namespace PritaDex.OM.GPCWrapper
{
    public class Tristrip
    {
        public int NofStrips;
        public VertexList[] Strip;

        public Tristrip()
        {
        }
    }
}
