/*
 * Builds OperationLayer plans by hand and checks the closed rings the layer finds, how it splits
 * segments, its XML round trip and its vertex lookup. Each test makes its edits and calls
 * PostChanged with no callback before reading rings or counts. Areas turns the rings into sorted
 * polygon areas, so the order the rings come back in does not matter.
 */
using System.Collections.Generic;
using System.Xml;
using MinoLix.OM;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Plan2D
{
    /// <summary>
    /// The plan's wall graph: walls drawn one by one close into a room's ring with the room's
    /// area, a wall drawn across splits it, and the layer reads back what it wrote.
    /// </summary>
    public class PlanLayerTests
    {
        private static List<float> Areas(OperationLayer layer)
        {
            List<float> areas = layer.GetLayerClosedRingList().ConvertAll(ring => CGMath.PolyArea(ring.GetPolyon(false)));
            areas.Sort();
            return areas;
        }

        [Fact]
        public void FourWallsMakeARoomAndAWallAcrossSplitsIt()
        {
            OperationLayer layer = new OperationLayer();
            layer.AddLine(new Vector2(0, 0), new Vector2(5, 0));
            layer.AddLine(new Vector2(5, 0), new Vector2(5, 4));
            layer.AddLine(new Vector2(5, 4), new Vector2(0, 4));
            // The three walls form an open chain, so no ring closes yet.
            layer.PostChanged(null);
            Assert.Empty(layer.GetLayerClosedRingList());

            layer.AddLine(new Vector2(0, 4), new Vector2(0, 0));
            layer.PostChanged(null);
            Assert.Equal(new List<float> { 20f }, Areas(layer));

            // The line at x=2 cuts the bottom and top walls, so the 4 walls become 6, plus the new
            // one makes 7. The ring of area 20 splits into 2×4=8 and 3×4=12.
            layer.AddLine(new Vector2(2, 0), new Vector2(2, 4));
            layer.PostChanged(null);
            Assert.Equal(7, layer.GetLayerSegmentList().Count);
            Assert.Equal(new List<float> { 8f, 12f }, Areas(layer));
        }

        [Fact]
        public void LayerReadsBackWhatItWrote()
        {
            OperationLayer layer = new OperationLayer();
            layer.AddPolygon(new Vector2(0, 0), new Vector2(4, 3));
            layer.AddLine(new Vector2(2, 0), new Vector2(2, 3));
            layer.PostChanged(null);
            XmlDocument doc = new XmlDocument();
            XmlNode root = doc.AppendChild(doc.CreateElement("Operation"));
            layer.SerializeOut(doc, root);

            OperationLayer copy = new OperationLayer();
            Assert.True(copy.SerializeIn(doc, root));
            copy.PostChanged(null);
            Assert.Equal(layer.GetLayerVertexList().Count, copy.GetLayerVertexList().Count);
            Assert.Equal(layer.GetLayerSegmentList().Count, copy.GetLayerSegmentList().Count);
            // The 4×3 rectangle split at x=2 gives two 2×3 rings of area 6 each.
            Assert.Equal(new List<float> { 6f, 6f }, Areas(copy));
        }

        [Fact]
        public void VertexLookupKeepsToTheToleranceAsked()
        {
            OperationLayer layer = new OperationLayer();
            layer.AddPolygon(new Vector2(0, 0), new Vector2(4, 3));
            layer.PostChanged(null);

            Assert.True(layer.GetVertexIndex(new Vector2(4, 3), 0.001f) >= 0);
            // The point (4.05, 3) is 0.05 from the corner, well outside the 0.001 tolerance, so no
            // vertex is found.
            Assert.Equal(-1, layer.GetVertexIndex(new Vector2(4.05f, 3), 0.001f));
        }
    }
}
