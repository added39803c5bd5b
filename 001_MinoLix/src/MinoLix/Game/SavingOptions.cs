using System;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.Tool;

namespace MinoLix.Game
{
    /// <summary>
    /// What a save is asked to do, handed to SaveState (as its user data) and to the save
    /// listeners of GameClient: where the plan goes, as which house type, the state to go to
    /// after a successful save and back to after a failed one, and the callback handed to that
    /// next state.
    /// </summary>
    public class SavingOptions
    {
        /// <summary>
        /// State entered when the save succeeded.
        /// </summary>
        public Type gotoStateType;

        /// <summary>
        /// State returned to when the save failed; SaveState.Enter sets it to the state it was
        /// entered from.
        /// </summary>
        public Type preStateType;

        /// <summary>
        /// House type written into the saved plan.
        /// </summary>
        public HouseType eHouseType;

        /// <summary>
        /// The hpack file the plan is packed into.
        /// </summary>
        public string strSavePath;

        /// <summary>
        /// The screenshot taken for the save; empty when it could not be taken.
        /// </summary>
        public string strScreenShot = "";

        /// <summary>
        /// True saves the file only; false also uploads it to the server.
        /// </summary>
        public bool bSaveAs;

        /// <summary>
        /// Handed to the next state as its user data (SaveState), or run after a successful save
        /// made outside the state machine.
        /// </summary>
        public StateCallBackFunc m_callBackFunc;

        /// <summary>
        /// An empty strSavePath saves to the editor's cache file (UserHelper.GenerateCacheFilePath).
        /// </summary>
        public SavingOptions(Type gotoStateType, HouseType eHouseType, string strSavePath = "", bool bSaveAs = false, StateCallBackFunc callBackFunc = null)
        {
            this.gotoStateType = gotoStateType;
            this.eHouseType = eHouseType;
            this.strSavePath = string.IsNullOrEmpty(strSavePath) ? Sington<UserHelper>.Instance().GenerateCacheFilePath() : strSavePath;
            this.bSaveAs = bSaveAs;
            m_callBackFunc = callBackFunc;
        }
    }
}
