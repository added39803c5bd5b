using System.Collections.Generic;
using System.IO;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.wgBSP;
using UnityEngine;
using wgModule.wgBSP;
using Xunit;

namespace MinoLix.Tests.Edit3D
{
    /// <summary>
    /// The 3D build of a drawn plan (House.Create, as ThreeDState.Enter runs it after Finish):
    /// every room gets its floor and ceiling, and the walls' room sides can be picked as walls.
    /// </summary>
    [Collection("House")]
    public class HouseBuildTests
    {
        [Fact]
        public void TwoRoomsGetFloorsCeilingsAndPickableWalls()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            House house = Sington<House>.Instance();
            house.ForceCreateNew();
            Floor floor = house.GetCurrentFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 0), new Vector2(5, 4));
            floor.OpLayer.AddLine(new Vector2(2, 0), new Vector2(2, 4));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);
            Assert.Equal(2, floor.GetRoomsCount());

            house.MarkRecreate();
            house.Create();

            BrushManager rooms = CsgModelFactory.Get("HouseBsp");
            foreach (Room room in floor.GetRooms())
            {
                Assert.Contains(rooms.GetPolygons(room), p => p.PolyFlag == PolygonFlag.Floor);
                Assert.Contains(rooms.GetPolygons(room), p => p.PolyFlag == PolygonFlag.Ceiling);
            }
            // Four sides in each room, the middle wall counted once for each room it bounds.
            List<FlagPolygon> walls = CsgModelFactory.Get("HouseBspToWall").GetPolygons(PolygonFlag.Wall);
            Assert.Equal(8, walls.Count);
            Assert.All(walls, p => Assert.NotNull(Assert.IsType<Wall>(p.ObjRelated).GetFaceOwner(p.GetNormal())));
        }

        /// <summary>A room volume of the native BSP builder whose builder the test can edit.</summary>
        public class EditableRoomBrush : HouseBrush<PFRoomSetter>
        {
            public PolygonalVolumeBuilder Volume { get { return GetBuilder<PolygonalVolumeBuilder>(); } }
        }

        /// <summary>A 5 x 4 m room volume 2.8 m high, built into its model's mesh.</summary>
        private static EditableRoomBrush BuildRoomVolume(out wgModule.wgBSP.Model model)
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            model = new GameObject("wgHouse", typeof(wgModule.wgBSP.Model)).GetComponent<wgModule.wgBSP.Model>();
            model.isAutoBuild = true;
            EditableRoomBrush brush = (EditableRoomBrush)model.AddBrush<EditableRoomBrush>(BrushType.Add);
            brush.Vertices = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(500, 0, 0), new Vector3(500, 400, 0), new Vector3(0, 400, 0) };
            brush.Thickness = 280;
            UnityEngine.StandIn.Player.RunFrame();
            UnityEngine.StandIn.Player.RunFrame();
            return brush;
        }

        private static Bounds VolumeBounds(wgModule.wgBSP.Model model)
        {
            return model.transform.Find("SurfFlagsMesh").GetComponent<MeshFilter>().sharedMesh.bounds;
        }

        /// <summary>
        /// A height edited on the volume's builder after the build reaches the engine: the mesh
        /// is built again at the new height.
        /// </summary>
        [Fact]
        public void EditedBuilderHeightRebuildsTheVolume()
        {
            wgModule.wgBSP.Model model;
            EditableRoomBrush brush = BuildRoomVolume(out model);
            try
            {
                Assert.Equal(2.8f, VolumeBounds(model).size.y, 3);
                brush.Volume.Height = 300;
                UnityEngine.StandIn.Player.RunFrame();
                UnityEngine.StandIn.Player.RunFrame();
                Assert.Equal(3f, VolumeBounds(model).size.y, 3);
            }
            finally
            {
                Object.DestroyImmediate(model.gameObject);
            }
        }
    }
}
