using System.IO;
using System.Xml;
using MinoLix.Game.HouseManager;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Plan2D
{
    /// <summary>
    /// The floor follows its drawn plan: walls on the layer's segments, a room on each closed
    /// ring with the area inside its walls (0.24 thick), and a floor read back from what it wrote has the same plan.
    /// </summary>
    [Collection("House")]
    public class FloorTests
    {
        [Fact]
        public void FloorBuildsWallsAndRoomsFromItsPlanAndReadsThemBack()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            Sington<House>.Instance().ForceCreateNew();
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 0), new Vector2(5, 4));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);
            Assert.Equal(4, floor.GetWalls().Count);
            Assert.Equal(1, floor.GetRoomsCount());
            Assert.Equal(4.76f * 3.76f, floor.GetAcreage(true), 3);

            floor.OpLayer.AddLine(new Vector2(2, 0), new Vector2(2, 4));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);
            Assert.Equal(7, floor.GetWalls().Count);
            Assert.Equal(2, floor.GetRoomsCount());
            Assert.Equal((1.76f + 2.76f) * 3.76f, floor.GetAcreage(true), 3);

            XmlDocument doc = new XmlDocument();
            XmlNode node = doc.AppendChild(doc.CreateElement("Floor"));
            floor.SerializeOut(doc, node);
            Sington<House>.Instance().ForceCreateNew();
            Floor copy = Sington<House>.Instance().GetCurrentFloor();
            System.Collections.IEnumerator reading = copy.SerializeInCoroutine(doc, node);
            while (reading.MoveNext())
            {
            }
            Assert.Equal(7, copy.GetWalls().Count);
            Assert.Equal(2, copy.GetRoomsCount());
            Assert.Equal((1.76f + 2.76f) * 3.76f, copy.GetAcreage(true), 3);
        }
    }
}
