/*
 * Runs the player from its SplashLoad start on a data folder and checks what the splash image
 * shows after 30 frames. RunPlayer gives each run a fresh persistent folder, feeds the typed
 * lines, waits for the player to end and returns standard output followed by standard error.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MinoLix.Tests.Player
{
    /// <summary>
    /// The program's start: the player stand-in started on SplashLoad, driven by typed input lines.
    /// </summary>
    public class SplashStartTests
    {
        [Fact]
        public void SplashImageGetsTheShippedPicture()
        {
            string strOutput = RunPlayer(ProjectLayout.DataPath, "frames 30", "dump SplashLoad");

            // The sprite's name may be anything, but the image must be 16x16.
            Assert.Matches(@"m_Splash  \[Image sprite=""[^""]*"" 16x16\]", strOutput);
        }

        [Fact]
        public void MissingPictureFallsBackToTheDefaultSprite()
        {
            // A fresh folder per run, holding only an empty StreamingAssets, so no picture can be
            // found.
            string strData = Path.Combine(Path.GetTempPath(), "minolix-nosplash-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(strData, "StreamingAssets"));
            try
            {
                string strOutput = RunPlayer(strData, "frames 30", "dump SplashLoad");

                Assert.Contains("图片加载ERROR! 所以加载了默认图", strOutput);
                Assert.Contains("m_Splash  [Image sprite=none]", strOutput);
            }
            finally
            {
                Directory.Delete(strData, true);
            }
        }

        /// <summary>Runs UnityPlayer.exe under Mono on the given input lines and returns what it printed.</summary>
        private static string RunPlayer(string strData, params string[] lines)
        {
            string strPersistent = Path.Combine(Path.GetTempPath(), "minolix-persistent-" + Guid.NewGuid().ToString("N"));
            var info = new ProcessStartInfo("mono")
            {
                Arguments = string.Format("UnityPlayer.exe --start SplashLoad --data \"{0}\" --persistent \"{1}\"", strData, strPersistent),
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process player = Process.Start(info))
            {
                // Standard error is read in the background before any input is written, so a full
                // error pipe cannot stall the player while standard output is read.
                var stderr = player.StandardError.ReadToEndAsync();
                foreach (string strLine in lines)
                {
                    player.StandardInput.WriteLine(strLine);
                }
                // Closing input tells the player no more lines come, so it can end and ReadToEnd
                // can return.
                player.StandardInput.Close();
                string strOutput = player.StandardOutput.ReadToEnd();
                Assert.True(player.WaitForExit(60000), "the player did not end");
                if (Directory.Exists(strPersistent))
                {
                    Directory.Delete(strPersistent, true);
                }
                // Standard error follows standard output, so a message on either stream can be
                // matched.
                return strOutput + stderr.Result;
            }
        }
    }
}
