using System;
using System.Diagnostics;
using System.IO;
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
            string strOutput = RunPlayer("frames 30", "dump UIRoot/LoginCanvas",
                "type UIRoot/LoginCanvas/NameFed demo", "type UIRoot/LoginCanvas/PwdFed demo123",
                "click UIRoot/LoginCanvas/LoginBtn", "frames 60", "dump UIRoot");

            int nLogin = strOutput.IndexOf("> click UIRoot/LoginCanvas/LoginBtn", StringComparison.Ordinal);
            Assert.Contains("NameFed  [InputField \"\"]", strOutput.Substring(0, nLogin));
            string strDesktop = strOutput.Substring(strOutput.IndexOf("> dump UIRoot\n", StringComparison.Ordinal));
            Assert.Contains("m_NickName  [Text \"Demo", strDesktop);
            Assert.DoesNotContain("\n  LoginCanvas", strDesktop);
            Assert.Contains("DesignNavWebCanvas", strDesktop);
            // The page the backend's page list names for the desktop's navigation view.
            Assert.Contains("load http://127.0.0.1:" + m_Fixture.Server.Port + "/files/webpage.html?page=design_nav_url", strOutput);
        }

        /// <summary>
        /// Runs UnityPlayer.exe (SystemManager) on a copy of the shipped data whose URLConfig points
        /// at the fixture's server, feeds it the lines and returns what it printed.
        /// </summary>
        private string RunPlayer(params string[] lines)
        {
            string strRoot = Path.Combine(Path.GetTempPath(), "minolix-start-" + Guid.NewGuid().ToString("N"));
            string strData = Path.Combine(strRoot, "data");
            foreach (string strFile in Directory.GetFiles(ProjectLayout.DataPath, "*", SearchOption.AllDirectories))
            {
                string strTo = Path.Combine(strData, strFile.Substring(ProjectLayout.DataPath.Length).TrimStart('/', '\\'));
                Directory.CreateDirectory(Path.GetDirectoryName(strTo));
                File.Copy(strFile, strTo);
            }
            string strUrls = Path.Combine(strData, "StreamingAssets", "Config", "URLConfig.ini");
            File.WriteAllText(strUrls, File.ReadAllText(strUrls).Replace("127.0.0.1:18480", "127.0.0.1:" + m_Fixture.Server.Port));
            var info = new ProcessStartInfo("mono")
            {
                Arguments = string.Format("UnityPlayer.exe --data \"{0}\" --persistent \"{1}\"", strData, Path.Combine(strRoot, "persistent")),
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            try
            {
                using (Process player = Process.Start(info))
                {
                    var stderr = player.StandardError.ReadToEndAsync();
                    foreach (string strLine in lines)
                    {
                        player.StandardInput.WriteLine(strLine);
                    }
                    player.StandardInput.Close();
                    string strOutput = player.StandardOutput.ReadToEnd();
                    Assert.True(player.WaitForExit(60000), "the player did not end");
                    return strOutput + stderr.Result;
                }
            }
            finally
            {
                Directory.Delete(strRoot, true);
            }
        }
    }
}
