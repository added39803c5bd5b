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
        /// Input first, so views and states see this frame's events before they tick; then the
        /// StateMgr tick, which makes a switch asked for by GotoStateAsync before the views tick,
        /// so no view ticks on in a state that is being left.
        /// </summary>
        public virtual void Tick(float deltaTime)
        {
            Sington<InputController>.Instance().Tick();
            Sington<StateMgr>.Instance().Tick(deltaTime);
            Sington<UIController>.Instance().Tick(deltaTime);
        }

        /// <summary>
        /// Called by StateMgr between the old state's Exit and the new state's Enter; oldState is
        /// null for the first state.
        /// </summary>
        public virtual void DuringStateChanging(BaseState oldState, BaseState newState)
        {
        }

        /// <summary>
        /// A clean exit: the crash logs of this session's autosave folders go, so they are not
        /// offered for recovery at the next start.
        /// </summary>
        public virtual void OnExit()
        {
            Sington<MinoLix.Tool.UserHelper>.Instance().RemoveCrashLogs();
        }
    }
}
