using System;
using MinoLix.Game.Event;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Net;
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
            // This is the current time in Unix seconds, and the server's time must lie within a
            // minute of it.
            long lNow = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            Assert.InRange(long.Parse(time.GetTime()), lNow - 60, lNow + 60);
        }

        /// <summary>The version check's request whose finish handler throws: the handler is not called again with an error.</summary>
        [Fact]
        public void AFinishHandlerThatThrowsIsCalledOnce()
        {
            int nCalls = 0;
            HttpWrapper http = new HttpWrapper(Sington<URLconfig>.Instance().CheckVersionUrl, true);
            Assert.True(http.Connect());
            http.ApplyDefaultHeaders();
            http.PostAsync(null, null, state =>
            {
                // The count is raised atomically because the handler runs while the test thread
                // polls.
                System.Threading.Interlocked.Increment(ref nCalls);
                throw new InvalidOperationException("handler failed");
            }, Guid.NewGuid().ToString());
            DateTime end = DateTime.Now.AddSeconds(20);
            while (0 == nCalls && DateTime.Now < end)
            {
                System.Threading.Thread.Sleep(10);
            }
            // Waiting half a second more lets a second call, if there is one, arrive before the
            // count is checked.
            System.Threading.Thread.Sleep(500);

            Assert.Equal(1, nCalls);
        }
    }
}
