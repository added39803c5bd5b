using MinoLix.StatMgr;
using MinoLix.UIMgr;

namespace MinoLix.Game
{
    /// <summary>
    /// The frame loop SystemManager drives: Init on Awake, PostInit on Start, Tick every frame and
    /// OnExit when the application quits. The base hands the frame's input to the views and the
    /// current state, then ticks the views and the states. Subclasses add the program's own work
    /// and call the base.
    /// </summary>
    public class BaseGameLoop
    {
        /// <summary>
        /// Makes this loop the one StateMgr reports state switches to.
        /// </summary>
        public virtual void Init()
        {
            Sington<StateMgr>.Instance().Init(this);
        }

        public virtual void PostInit()
        {
        }

        /// <summary>
        /// Input first, so views and states see this frame's events before they tick; a state
        /// switch asked for by GotoStateAsync is made in the StateMgr tick.
        /// </summary>
        public virtual void Tick(float deltaTime)
        {
            Sington<InputController>.Instance().Tick();
            Sington<UIController>.Instance().Tick(deltaTime);
            Sington<StateMgr>.Instance().Tick(deltaTime);
        }

        /// <summary>
        /// Called by StateMgr between the old state's Exit and the new state's Enter; oldState is
        /// null for the first state.
        /// </summary>
        public virtual void DuringStateChanging(BaseState oldState, BaseState newState)
        {
        }

        public virtual void OnExit()
        {
        }
    }
}
