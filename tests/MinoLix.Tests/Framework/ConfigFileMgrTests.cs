using System;
using System.IO;
using MinoLix.Manager.ConfigMgr;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Framework
{
    /// <summary>
    /// ConfigFileMgr on the shipped config files: the values DefaultProperty, URLconfig and the
    /// tips read, and UpdateValue writing a setting back for the next start.
    /// </summary>
    public class ConfigFileMgrTests
    {
        [Fact]
        public void ReadsTheShippedFiles()
        {
            // This sets the paths even though they are usually already the shipped ones, because
            // the other test changes them and the tests may run in either order.
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            ConfigFileMgr config = new ConfigFileMgr();

            float fPixels;
            Vector3 vDoor;
            // The arguments are file, section and key. The call returns whether the key was found
            // and passes the value out.
            Assert.True(config.GetFloatValue("DefaultProperty", "DefaultProperty", "PIXEL_PER_METER", out fPixels));
            Assert.Equal(100f, fPixels);
            Assert.True(config.GetVector3("DefaultProperty", "DefaultProperty", "SINGLE_DOOR_SIZE", out vDoor));
            Assert.Equal(new Vector3(0.9f, 2.1f, 0.24f), vDoor);
            // Only the start of the URL is checked, since the value goes on past the host. This is
            // the shipped file, not one of the copies that PlayerRun rewrites with the server's
            // port.
            Assert.StartsWith("http://127.0.0.1:18480/", config.GetValue("URLConfig", "Login", "LoginUrl"));
            Assert.NotEmpty(config.GetValues("TipsConfig", "Tips"));
            // A key that is missing gives an empty string, not null and not an exception.
            Assert.Equal("", config.GetValue("DefaultProperty", "DefaultProperty", "NO_SUCH_KEY"));
        }

        [Fact]
        public void UpdatedValueIsReadAfterRestart()
        {
            // A new folder name for each run, so the write never touches the shipped file or
            // another run's copy.
            string strData = Path.Combine(Path.GetTempPath(), "minolix-config-" + Guid.NewGuid().ToString("N"));
            string strConfig = Path.Combine(strData, "StreamingAssets", "Config");
            Directory.CreateDirectory(strConfig);
            // Only DefaultProperty.ini is copied, because it is the only file this test reads or
            // writes.
            File.Copy(Path.Combine(ProjectLayout.DataPath, "StreamingAssets", "Config", "DefaultProperty.ini"), Path.Combine(strConfig, "DefaultProperty.ini"));
            try
            {
                UnityEngine.StandIn.Player.SetPaths(strData, Path.GetTempPath());
                // A throwaway instance does the write and a separate new instance does the read.
                // The value therefore has to come back from the file, not from the writer's
                // memory.
                new ConfigFileMgr().UpdateValue("DefaultProperty", "AppInit", "State", "7");

                int nState;
                ConfigFileMgr restarted = new ConfigFileMgr();
                Assert.True(restarted.GetIntValue("DefaultProperty", "AppInit", "State", out nState));
                Assert.Equal(7, nState);
                // A key that UpdateValue did not touch keeps its value after the file is
                // rewritten.
                Assert.Equal("mm", restarted.GetValue("DefaultProperty", "DefaultProperty", "UNIT"));
            }
            finally
            {
                // Restores the shipped paths before deleting the temporary tree, so later tests in
                // the same process read the real files.
                UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
                Directory.Delete(strData, true);
            }
        }
    }
}
