using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>
    /// The program's start from the player stand-in: version check, login typed on the login
    /// screen, desktop.
    /// </summary>
    [Collection("Network")]
    public class StartTests
    {
        private readonly NetworkFixture m_Fixture;

        public StartTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void VersionCheckThenTypedLoginReachesTheDesktop()
        {
            string strOutput = RunPlayer("frames 30", "dump UIRoot",
                "type UIRoot/LoginCanvas/NameFed demo", "type UIRoot/LoginCanvas/PwdFed demo123",
                "click UIRoot/LoginCanvas/LoginBtn", "frames 60", "dump UIRoot").Replace("\r", "");

            int nLogin = strOutput.IndexOf("> click UIRoot/LoginCanvas/LoginBtn", StringComparison.Ordinal);
            string strLoginScreen = strOutput.Substring(0, nLogin);
            Assert.Contains("NameFed  [InputField \"\"]", strLoginScreen);
            // No dialog is on screen before the code shows it: the login and the HUD only.
            Assert.Equal(new[] { "LoginCanvas", "HUDCanvas" }, Regex.Matches(strLoginScreen, "\n  (\\S+)").Cast<Match>().Select(m => m.Groups[1].Value));
            string strDesktop = strOutput.Substring(strOutput.LastIndexOf("> dump UIRoot\n", StringComparison.Ordinal));
            Assert.Contains("m_NickName  [Text \"Demo", strDesktop);
            Assert.DoesNotContain("\n  LoginCanvas", strDesktop);
            Assert.Contains("DesignNavWebCanvas", strDesktop);
            // The page the backend's page list names for the desktop's navigation view.
            Assert.Contains("load http://127.0.0.1:" + m_Fixture.Server.Port + "/files/webpage.html?page=design_nav_url", strOutput);
        }

        private string RunPlayer(params string[] lines)
        {
            return MinoLix.Tests.Player.PlanDrawingTests.RunPlayer(m_Fixture, lines);
        }
    }
}
