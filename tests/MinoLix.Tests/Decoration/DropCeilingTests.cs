using System.Collections.Generic;
using System.IO;
using MinoLix.DropCeilings;
using MinoLix.Game.HouseManager;
using MinoLix.OM;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Decoration
{
    /// <summary>
    /// A rectangle drawn on a room's drop-ceiling layer makes a drop ceiling over exactly that
    /// rectangle, whose brushes build into meshes over the next frames.
    /// </summary>
    [Collection("Decoration")]
    public class DropCeilingTests
    {
        [Fact]
        public void RectangleOnTheCeilingLayerMakesADropCeiling()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            Sington<House>.Instance().ForceCreateNew();
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 0), new Vector2(5, 4));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);
            Room room = floor.GetRooms()[0];

            OperationLayer layer = room.GetDropCeilsLayer();
            layer.AddPolygon(new Vector2(1, 1), new Vector2(3, 3));
            layer.PostChanged(null);
            List<Ring> rings = layer.GetLayerClosedRingList();
            Assert.Single(rings);

            DropCeiling ceil = new DropCeiling(room);
            ceil.Init(rings[0]);
            Assert.True(ceil.IsRingValid());
            Assert.True(ceil.IsPointInDropCeil(new Vector2(2, 2)));
            Assert.False(ceil.IsPointInDropCeil(new Vector2(4, 3.5f)));

            ceil.UpdateBrush();
            for (int i = 0; i < 30 && ceil.GetBrushManager().GetBrushMeshes().Count == 0; i++)
            {
                UnityEngine.StandIn.Player.RunFrame();
            }
            Assert.NotEmpty(ceil.GetBrushManager().GetBrushMeshes());
        }
    }
}
