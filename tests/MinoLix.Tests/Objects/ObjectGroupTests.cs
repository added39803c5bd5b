using System.Collections.Generic;
using System.Xml;
using MinoLix.Actions;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Objects
{
    /// <summary>
    /// The object tests use the house singleton, so they run apart from the parallel tests.
    /// </summary>
    [CollectionDefinition("Objects", DisableParallelization = true)]
    public class ObjectsCollection
    {
    }

    /// <summary>
    /// Placed goods join the floor once their model is in, and delete/undo take them off and
    /// back. Packing placed goods into a group: the multi-selection template hands its members to a
    /// new group that moves them, unpacking frees them where they are, and a saved group loads
    /// back with its members in place.
    /// </summary>
    [Collection("Objects")]
    public class ObjectGroupTests
    {
        public ObjectGroupTests()
        {
            // The shipped data, as the player gives it: the program reads its defaults from there once.
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, System.IO.Path.GetTempPath());
        }

        private static Furniture Goods(float x)
        {
            return Object3D.Spawn<Furniture>(null, "", Vector3.one, new Vector3(x, 0, 0), Quaternion.identity, Vector3.one, null, PlaceType.Floor);
        }

        [Fact]
        public void LoadedGoodsJoinTheFloorAndDeleteUndoTakeThemOffAndBack()
        {
            House.Instance().CreateFloor();
            Furniture fur = Goods(7);
            Assert.DoesNotContain(fur, House.Instance().GetAllFurnitures(true));
            fur.OnMeshInited(new GameObject("chair"));
            Assert.Contains(fur, House.Instance().GetAllFurnitures(true));
            Assert.Same(fur.GetRoot().transform, fur.GetMeshObject().transform.parent);

            fur.DeleteMe();
            Assert.DoesNotContain(fur, House.Instance().GetAllFurnitures(true));
            Assert.False(fur.GetRoot().activeSelf);
            fur.Recover();
            Assert.Contains(fur, House.Instance().GetAllFurnitures(true));
            Assert.True(fur.GetRoot().activeSelf);
        }

        [Fact]
        public void MaterialResetUndoRunsOverPartsWithoutAMaterial()
        {
            House.Instance().CreateFloor();
            Furniture fur = Goods(4);
            fur.SetDictChangeMaterialInfos(new Dictionary<int, Object3DMaterialInfo>
            {
                { 0, new Object3DMaterialInfo(null, null, "seat", 0, fur) },
                { 1, new Object3DMaterialInfo(null, new EmMaterial("mat0001", "oak", ""), "leg", 0, fur) },
            });
            Obj3DMatResetAction reset = new Obj3DMatResetAction();
            reset.OnInstantiate(fur);
            Assert.True(reset.Execute());
            Assert.Null(Record.Exception(() => reset.Undo()));
        }

        [Fact]
        public void PackedGoodsMoveWithTheGroupUnpackAndLoadBack()
        {
            House.Instance().CreateFloor();
            Furniture a = Goods(0);
            Furniture b = Goods(2);
            ObjectGroupTemplate.QuickInstance(new List<Object3D> { a, b });
            Assert.False(ObjectGroupTemplate.IsObjectGroupItem(a));
            ObjectGroup group = ObjectGroupTemplate.Instantiate();
            Assert.Equal(2, group.ChildrenCount);
            Assert.Equal(0, ObjectGroupTemplate.Instance.ChildrenCount);
            Assert.True(ObjectGroupTemplate.IsObjectGroupItem(b));
            // The group's pivot is the bottom centre of its members' box.
            Assert.Equal(new Vector3(1, 0, 0), group.GetPosition());
            Assert.False(group.TryAttach(a));

            group.SetPosition(group.GetPosition() + new Vector3(0, 0, 5));
            Assert.Equal(new Vector3(2, 0, 5), b.GetPosition());

            XmlDocument doc = new XmlDocument();
            XmlNode node = doc.AppendChild(doc.CreateElement("ObjGroup"));
            group.SerializeOut(doc, node);

            group.Unpack();
            Assert.Null(a.GetAttached());
            Assert.Equal(new Vector3(0, 0, 5), a.GetPosition());

            Assert.True(ObjectGroupTemplate.Instance.SerializeIn(doc, node));
            ObjectGroup loaded = ObjectGroupTemplate.Instantiate();
            Assert.Equal(2, loaded.ChildrenCount);
            Assert.Equal(new Vector3(2, 0, 5), loaded.Children[1].GetPosition());
        }
    }
}
