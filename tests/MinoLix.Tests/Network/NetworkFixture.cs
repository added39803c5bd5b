using System;
using System.IO;
using System.Threading;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Net;
using Xunit;

namespace MinoLix.Tests.Network
{
    [CollectionDefinition("Network")]
    public class NetworkCollection : ICollectionFixture<NetworkFixture>
    {
    }

    /// <summary>
    /// One server stand-in for the network tests, a data folder whose URLConfig.ini points at its
    /// port, a fresh persistent folder, and the network layer started as MainGameLoop.Init does.
    /// </summary>
    public sealed class NetworkFixture : IDisposable
    {
        public ServerStandIn Server { get; private set; }

        public string PersistentPath { get; private set; }

        public NetworkFixture()
        {
            Server = new ServerStandIn();
            try
            {
                string strRoot = Path.Combine(Path.GetTempPath(), "minolix-net-" + Guid.NewGuid().ToString("N"));
                string strConfig = Path.Combine(strRoot, "data", "StreamingAssets", "Config");
                Directory.CreateDirectory(strConfig);
                string strShipped = Path.Combine(ProjectLayout.DataPath, "StreamingAssets");
                // Every shipped config file, so the tests that run after these read the same values.
                CopyFolder(Path.Combine(strShipped, "Config"), strConfig);
                File.WriteAllText(Path.Combine(strConfig, "URLConfig.ini"),
                    File.ReadAllText(Path.Combine(strShipped, "Config", "URLConfig.ini")).Replace("127.0.0.1:18480", "127.0.0.1:" + Server.Port));
                CopyFolder(Path.Combine(strShipped, "Database"), Path.Combine(strRoot, "data", "StreamingAssets", "Database"));
                // The temp folder, as the other tests that set paths use, so a test running beside
                // these cannot move the user file away between two requests.
                PersistentPath = Path.GetTempPath();
                UnityEngine.StandIn.Player.SetPaths(Path.Combine(strRoot, "data"), PersistentPath);
                Environment.SetEnvironmentVariable("MINOLIX_CONNECT_TO", "rc.remotehost.example:80:127.0.0.1:" + Server.Port);

                ProjectLayout.ResetSington<MinoLix.Manager.ConfigMgr.ConfigFileMgr>();
                Sington<URLconfig>.Instance().InitInfo();
                Assert.Contains(":" + Server.Port + "/", Sington<URLconfig>.Instance().LoginUrl);
                EmWebRequest.InitWebRequest();
                MinoLix.Tool.ThreadHelper.Init();
            }
            catch
            {
                // xunit does not dispose a fixture whose constructor failed.
                Server.Dispose();
                throw;
            }
        }

        private static void CopyFolder(string strFrom, string strTo)
        {
            Directory.CreateDirectory(strTo);
            foreach (string strFile in Directory.GetFiles(strFrom))
            {
                File.Copy(strFile, Path.Combine(strTo, Path.GetFileName(strFile)), true);
            }
        }

        /// <summary>Waits (up to 20 s) until the network job has finished and returns it.</summary>
        public static T Wait<T>(T operation) where T : NetOperationBase
        {
            Assert.NotNull(operation);
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!operation.IsFinished() && DateTime.Now < end)
            {
                Thread.Sleep(10);
            }
            Assert.True(operation.IsFinished(), operation.GetName() + " did not finish");
            return operation;
        }

        public void Dispose()
        {
            Server.Dispose();
            // The tests that run after these read the shipped data again.
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, PersistentPath);
            ProjectLayout.ResetSington<MinoLix.Manager.ConfigMgr.ConfigFileMgr>();
        }
    }
}
