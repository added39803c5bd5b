using System;
using MinoLix.Game.Event;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tool;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>Version check and server time against the server stand-in.</summary>
    [Collection("Network")]
    public class VersionCheckTests
    {
        [Fact]
        public void OlderVersionIsToldToUpdateAndServerTimeIsRead()
        {
            CheckVersionEvent evt = new CheckVersionEvent();
            NetworkFixture.Wait(ThreadHelper.CreateUploader<CheckVersion>(Sington<URLconfig>.Instance().CheckVersionUrl, "MinoLix", "0.9.0.0", evt));

            Assert.True(evt.IsCheckSuccess);
            Assert.True(evt.IsDownload);
            Assert.Equal(1, evt.VersionState);
            Assert.EndsWith("/files/MinoLixSetup.exe", evt.DownloadUrl);

            ServerTimeGetter time = NetworkFixture.Wait(ServerTimeGetter.CreateAsync());
            // Seconds since 1970 in UTC; the server time must be within a minute either way.
            long lNow = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            Assert.InRange(long.Parse(time.GetTime()), lNow - 60, lNow + 60);
        }
    }
}
