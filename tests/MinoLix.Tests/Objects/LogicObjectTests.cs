using System.Collections.Generic;
using Xunit;

namespace MinoLix.Tests.Objects
{
    /// <summary>
    /// The house model's base object: names unique per type that continue after a loaded house,
    /// owners found up the chain, and observers told of delete and recover.
    /// </summary>
    public class LogicObjectTests
    {
        public LogicObjectTests()
        {
            // The shipped data, as the player gives it: the program reads its defaults from there once.
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, System.IO.Path.GetTempPath());
        }

        private class Floorish : LogicObject { }
        private class Roomish : LogicObject { }
        private class Thing : LogicObject { }

        private class Recorder : IObserver
        {
            public readonly List<string> Events = new List<string>();

            public void OnNotify(object sender, ObservedEvent e)
            {
                Events.Add(e.GetType().Name);
            }
        }

        [Fact]
        public void NamesCountPerTypeAndContinueAfterTheHighestLoadedName()
        {
            LogicObject.ClearInstanceCount();
            Assert.Equal("Thing_0", new Thing().GetName());
            Assert.Equal("Thing_1", new Thing().GetName());
            Assert.Equal("Roomish_0", new Roomish().GetName());

            // A loaded house holds Thing_7: the house pushes the highest count, new names go on.
            Thing loaded = new Thing();
            loaded.SetName("Thing_7");
            LogicObject.UpdateInstanceCount(typeof(Thing), loaded.GetCurrentNameCount());
            Assert.Equal("Thing_8", new Thing().GetName());

            loaded.SetName("NoNumber");
            Assert.Equal(-1, loaded.GetCurrentNameCount());
        }

        [Fact]
        public void OwnerIsFoundUpTheChainAndDeleteRecoverReachObservers()
        {
            Floorish floor = new Floorish();
            Roomish room = new Roomish();
            Thing thing = new Thing();
            room.SetOwner(floor);
            thing.SetOwner(room);
            Assert.Same(room, thing.GetOwner<Roomish>());
            Assert.Same(floor, thing.GetOwner<Floorish>());
            Assert.Null(room.GetOwner<Thing>());

            Recorder recorder = new Recorder();
            thing.AddObserver(recorder);
            thing.AddObserver(recorder);
            thing.DeleteMe();
            Assert.True(thing.IsDeleted());
            thing.Recover();
            Assert.False(thing.IsDeleted());
            Assert.Equal(new[] { "ObjDeleteEvent", "ObjRecoverEvent" }, recorder.Events);
        }
    }
}
