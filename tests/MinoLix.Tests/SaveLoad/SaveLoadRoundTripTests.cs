using System.Collections;
using System.IO;
using MinoLix.Edit3D;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.HUD;
using MinoLix.Impl;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.SaveLoad
{
    /// <summary>
    /// The house, the tile data and the HUD are the program's singletons, shared with the other
    /// tests that save a house: this one runs alone.
    /// </summary>
    [CollectionDefinition("SaveLoadRoundTrip", DisableParallelization = true)]
    public class SaveLoadRoundTripCollection
    {
    }

    /// <summary>
    /// A house made in code, saved to a house file and loaded back (GameClient.SaveGamePure and
    /// LoadGame, as SaveState and LoadHpackState run them).
    /// </summary>
    [Collection("SaveLoadRoundTrip")]
    public class SaveLoadRoundTripTests
    {
        public SaveLoadRoundTripTests()
        {
            // The shipped data, as the player gives it: the program reads its defaults from there once.
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, System.IO.Path.GetTempPath());
        }

        private static void Run(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (routine.Current is IEnumerator)
                {
                    Run((IEnumerator)routine.Current);
                }
            }
        }

        [Fact]
        public void SavedHouseLoadsBack()
        {
            // The saves and loads report on the HUD, as in the program.
            if (null == Sington<UIController>.Instance().GetModel<HUDView>())
            {
                Sington<UIController>.Instance().Bind<HUDView>("HUDCanvas", new HUDModel(), false);
            }
            House house = Sington<House>.Instance();
            house.ForceCreateNew();
            HouseInfo info = house.GetHouseInfoCopy();
            info.m_strName = "三室两厅";
            info.m_eHouseType = HouseType.e_3DType;
            house.SetHouseInfo(info, false);

            string strPack = Path.Combine(Path.GetTempPath(), "MinoLixRoundTrip_" + System.Guid.NewGuid().ToString("N") + ".hpack");
            bool bSaved = false, bLoaded = false;
            Run(Sington<GameClient>.Instance().SaveGamePure(strPack, "", null, new CommonListener((data, ok) => bSaved = ok, null)));
            Assert.True(bSaved);

            house.ForceCreateNew();
            Run(Sington<GameClient>.Instance().LoadGame(strPack, HpackOperation.None, null, new CommonListener((data, ok) => bLoaded = ok, null)));
            File.Delete(strPack);

            Assert.True(bLoaded);
            Assert.Equal("三室两厅", house.GetHouseInfoCopy().m_strName);
            Assert.Equal(HouseType.e_3DType, house.GetHouseInfoCopy().m_eHouseType);
            Assert.Single(house.GetFloors());
        }

        [Fact]
        public void FailedScreenshotPopsTheSavesWaitOnly()
        {
            if (null == Sington<UIController>.Instance().GetModel<HUDView>())
            {
                Sington<UIController>.Instance().Bind<HUDView>("HUDCanvas", new HUDModel(), false);
            }
            if (null == Sington<UIController>.Instance().GetModel<Edit3DView>())
            {
                Sington<UIController>.Instance().Bind<Edit3DView>("Edit3DCanvas", new Edit3DModel(), false);
            }
            Sington<House>.Instance().ForceCreateNew();
            // A folder where the screenshot file goes: the shot can't be written.
            string strShot = GameClient.GetScreenshotName();
            Directory.CreateDirectory(strShot);
            // Another job's wait is under way while the save runs (as Edit3DView.ClickShowOrder saves).
            WaitingViewMgr.Instance().PushWaitingStack();
            int nCount = WaitingViewMgr.Instance().Count, nAfter;
            SavingOptions options = new SavingOptions(typeof(OverlookState), HouseType.e_3DType);
            try
            {
                Run(SaveState.DoSaveState(options));
                nAfter = WaitingViewMgr.Instance().Count;
            }
            finally
            {
                Directory.Delete(strShot);
                WaitingViewMgr.Instance().PopWaitingStack();
            }

            Assert.Equal("", options.strScreenShot);
            Assert.Equal(nCount, nAfter);
        }
    }
}
