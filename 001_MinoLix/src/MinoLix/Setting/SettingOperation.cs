using MinoLix.AutoSaveMgr;
using MinoLix.DescribeMgr;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.StatMgr;
using MinoLix.Tool;
using UnityEngine;

namespace MinoLix.Setting
{
    /// <summary>
    /// Applies the settings while the program runs: tells the unit fields and the wall labels when
    /// the length unit changed, gives the cameras the default field of view, and saves the plan automatically
    /// every DefaultProperty.AUTOSAVEINTERVAL minutes while auto-save is on and a plan is open in
    /// the 2D or 3D editor (the plan goes to the cache file, which is then copied into this
    /// session's auto-save folder). Saving by hand restarts the interval (ResetAutoSaveTime).
    /// </summary>
    public class SettingOperation : Sington<SettingOperation>
    {
        /// <summary>
        /// Raised after the length unit changed.
        /// </summary>
        public event DelUpdateUnit UpdateUnitEvent;

        private float m_fLastSaveTime = 0f;

        public void UpdateUnit()
        {
            if (null != UpdateUnitEvent)
            {
                UpdateUnitEvent();
            }
            Sington<DescribeManager>.Instance().OnRefreshSegDesUnit();
        }

        /// <summary>
        /// Every perspective camera gets DefaultProperty.DEFAULT_FOV.
        /// </summary>
        public void UpdateCameraFov()
        {
            foreach (Camera camera in Object.FindObjectsOfType<Camera>())
            {
                if (!camera.orthographic)
                {
                    camera.fieldOfView = DefaultProperty.DEFAULT_FOV;
                }
            }
        }

        public void ResetAutoSaveTime()
        {
            m_fLastSaveTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Called every frame by the game loop; saves when the interval has passed.
        /// </summary>
        public void AutoSaveTick()
        {
            if (!DefaultProperty.ISOPENAUTOSAVE || Time.realtimeSinceStartup - m_fLastSaveTime < DefaultProperty.AUTOSAVEINTERVAL * 60f)
            {
                return;
            }
            BaseState curState = Sington<StateMgr>.Instance().GetCurState();
            HouseType eType = curState is Draw2DState ? HouseType.e_2DType : (curState is ThreeDState ? HouseType.e_3DType : HouseType.e_None);
            if (HouseType.e_None == eType)
            {
                return;
            }
            ResetAutoSaveTime();
            string strPath = Sington<UserHelper>.Instance().GenerateCacheFilePath();
            SavingOptions options = new SavingOptions(curState.GetType(), eType, strPath, false, delegate ()
            {
                Sington<AutoSaveManager>.Instance().FileCopyToAutoSave(strPath);
            });
            // SaveState.AutoSave pops the waiting view when the save ends.
            WaitingViewMgr.Instance().PushWaitingStack();
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(SaveState.AutoSave(options));
        }
    }
}
