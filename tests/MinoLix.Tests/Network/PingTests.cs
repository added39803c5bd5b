using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>The console's ping command tells the user, in a message box, that the host answered.</summary>
    [Collection("Network")]
    public class PingTests
    {
        [DllImport("libc")]
        private static extern int dup(int fd);

        [DllImport("libc")]
        private static extern int dup2(int fd, int fd2);

        [Fact]
        public void PingShowsTheHostsReply()
        {
            MinoLix.Game.Console console = Sington<MinoLix.Game.Console>.Instance();
            console.Init();
            // The message box (the native stand-in) prints to the process's standard output.
            string strFile = Path.GetTempFileName();
            int nStdout = dup(1);
            using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Write))
            {
                dup2((int)fs.SafeFileHandle.DangerousGetHandle(), 1);
                try
                {
                    console.ExecuteCommand(new[] { "ping" });
                }
                finally
                {
                    dup2(nStdout, 1);
                }
            }
            Assert.Contains("[MessageBox] Ping: Reply from rc.remotehost.example (127.0.0.1): HTTP 200", File.ReadAllText(strFile));
        }
    }
}
