using System.Collections.Generic;
using MinoLix.Game;
using MinoLix.StatMgr;
using Xunit;

namespace MinoLix.Tests.Framework
{
    /// <summary>
    /// StateMgr switching: Exit, the loop's DuringStateChanging, then Enter with the state left;
    /// GotoStateAsync waits for the next Tick.
    /// </summary>
    public class StateMgrTests
    {
        private static readonly List<string> s_Log = new List<string>();

        private static string Name(BaseState state)
        {
            return null == state ? "null" : state.GetType().Name;
        }

        private class RecordingState : BaseState
        {
            public override void Enter(BaseState PreState, object UserData)
            {
                base.Enter(PreState, UserData);
                s_Log.Add(Name(this) + ".Enter(" + Name(PreState) + "," + UserData + "," + IsFirstIn() + ")");
            }

            public override void Exit(BaseState NextState)
            {
                s_Log.Add(Name(this) + ".Exit(" + Name(NextState) + ")");
            }
        }

        private class StateA : RecordingState { }
        private class StateB : RecordingState { }

        private class RecordingLoop : BaseGameLoop
        {
            public override void DuringStateChanging(BaseState oldState, BaseState newState)
            {
                s_Log.Add("Changing(" + Name(oldState) + "," + Name(newState) + ")");
            }
        }

        [Fact]
        public void SwitchesInOrderAndAsyncWaitsForTick()
        {
            s_Log.Clear();
            StateMgr mgr = new StateMgr();
            mgr.Init(new RecordingLoop());

            mgr.GotoState(typeof(StateA), "first");
            mgr.GotoState(typeof(StateB));
            mgr.GotoStateAsync(typeof(StateA), "back");

            Assert.IsType<StateB>(mgr.GetCurState());
            Assert.IsType<StateA>(mgr.GetPreState());

            mgr.Tick(0.02f);

            Assert.IsType<StateA>(mgr.GetCurState());
            Assert.Equal(new[]
            {
                "Changing(null,StateA)", "StateA.Enter(null,first,True)",
                "StateA.Exit(StateB)", "Changing(StateA,StateB)", "StateB.Enter(StateA,,True)",
                "StateB.Exit(StateA)", "Changing(StateB,StateA)", "StateA.Enter(StateB,back,False)",
            }, s_Log);
        }
    }
}
