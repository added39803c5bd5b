using System.Threading;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>The console Ping command through the native HttpWebRequest stand-in.</summary>
    [Collection("Network")]
    public class PingTests
    {
        private readonly NetworkFixture m_Fixture;

        public PingTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void PingOfTheFixedHostReachesTheServerStandIn()
        {
            MinoLix.Game.Console console = Sington<MinoLix.Game.Console>.Instance();
            console.Init();
            console.ExecuteCommand(new[] { "ping" });

            // The server logs each request it gets.
            for (int i = 0; i < 100 && !m_Fixture.Server.Requests.Contains("HEAD /"); i++)
            {
                Thread.Sleep(20);
            }
            Assert.Contains("HEAD /", m_Fixture.Server.Requests);
        }
    }
}
