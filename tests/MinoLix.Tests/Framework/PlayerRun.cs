using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using Xunit;

namespace MinoLix.Tests.Framework
{
    /// <summary>
    /// Starts the program as a user does (UnityPlayer.exe, SystemManager) on a copy of the shipped
    /// data whose URLConfig points at the test server, with one persistent folder kept across the
    /// runs of a test, and types lines into it.
    /// </summary>
    internal sealed class PlayerRun : IDisposable
    {
        /// <summary>The typed lines that sign in and reach the desktop.</summary>
        public static readonly string[] Login = { "type UIRoot/LoginCanvas/NameFed demo",
            "type UIRoot/LoginCanvas/PwdFed demo123", "click UIRoot/LoginCanvas/LoginBtn", "frames 60" };

        private readonly string m_strRoot = Path.Combine(Path.GetTempPath(), "minolix-run-" + Guid.NewGuid().ToString("N"));

        public string DataPath { get { return Path.Combine(m_strRoot, "data"); } }

        public string PersistentPath { get { return Path.Combine(m_strRoot, "persistent"); } }

        /// <summary>The system locale the player runs under (LANG and LC_ALL); null keeps the test's own.</summary>
        public string Locale { get; set; }

        public PlayerRun(int nServerPort)
        {
            foreach (string strFile in Directory.GetFiles(ProjectLayout.DataPath, "*", SearchOption.AllDirectories))
            {
                string strTo = Path.Combine(DataPath, strFile.Substring(ProjectLayout.DataPath.Length).TrimStart('/', '\\'));
                Directory.CreateDirectory(Path.GetDirectoryName(strTo));
                File.Copy(strFile, strTo);
            }
            string strUrls = Path.Combine(DataPath, "StreamingAssets", "Config", "URLConfig.ini");
            File.WriteAllText(strUrls, File.ReadAllText(strUrls).Replace("127.0.0.1:18480", "127.0.0.1:" + nServerPort));
        }

        /// <summary>
        /// Runs the player on the lines and returns what it printed. With bKill the process is
        /// killed once it has carried out the lines, as a crash would end it; else the end of
        /// input closes it as its window would. strOpenFile answers the file dialogs (null: none).
        /// </summary>
        public string Run(bool bKill, string strOpenFile, params string[] lines)
        {
            var info = new ProcessStartInfo("mono")
            {
                Arguments = string.Format("UnityPlayer.exe --data \"{0}\" --persistent \"{1}\"", DataPath, PersistentPath),
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (null != strOpenFile)
            {
                info.EnvironmentVariables["MINOLIX_OPEN_FILE"] = strOpenFile;
            }
            if (null != Locale)
            {
                info.EnvironmentVariables["LANG"] = Locale;
                info.EnvironmentVariables["LC_ALL"] = Locale;
            }
            StringBuilder output = new StringBuilder();
            ManualResetEvent done = new ManualResetEvent(false);
            using (Process player = new Process { StartInfo = info })
            {
                player.OutputDataReceived += (s, e) =>
                {
                    lock (output)
                    {
                        if (null != e.Data) output.AppendLine(e.Data);
                        if (null == e.Data || e.Data == "> # end") done.Set();
                    }
                };
                player.ErrorDataReceived += (s, e) => { lock (output) { if (null != e.Data) output.AppendLine(e.Data); } };
                player.Start();
                player.BeginOutputReadLine();
                player.BeginErrorReadLine();
                foreach (string strLine in lines)
                {
                    player.StandardInput.WriteLine(strLine);
                }
                // A comment line: echoed once every line before it has been carried out.
                player.StandardInput.WriteLine("# end");
                player.StandardInput.WriteLine("frames 5");
                if (bKill)
                {
                    Assert.True(done.WaitOne(60000), "the player did not reach the end of its lines");
                    player.Kill();
                }
                else
                {
                    player.StandardInput.Close();
                }
                Assert.True(player.WaitForExit(60000), "the player did not end");
                player.WaitForExit();
            }
            lock (output)
            {
                return output.ToString();
            }
        }

        /// <summary>The house the program last saved (its cache pack, unzipped), as text.</summary>
        public string SavedHouse()
        {
            using (GZipStream zip = new GZipStream(File.OpenRead(Path.Combine(PersistentPath, "Cache", "cache.hpack")), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(zip))
            {
                return reader.ReadToEnd();
            }
        }

        public void Dispose()
        {
            Directory.Delete(m_strRoot, true);
        }
    }
}
