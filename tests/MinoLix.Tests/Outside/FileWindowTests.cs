using System;
using System.Reflection;
using Xunit;

namespace MinoLix.Tests.Outside
{
    /// <summary>
    /// The project's file dialogs (MinoLix.FileMgr.FileWindow, internal) through the Comdlg32 and
    /// user32 stand-ins: the dialog answers the path configured in the environment.
    /// </summary>
    public class FileWindowTests
    {
        private static string OpenFilePath(string strFilter)
        {
            Type type = Type.GetType("MinoLix.FileMgr.FileWindow, Assembly-CSharp", true);
            MethodInfo method = type.GetMethod("GetOpenFilePath", BindingFlags.Public | BindingFlags.Static);
            return (string)method.Invoke(null, new object[] { ProjectLayout.DataPath, "hpack", strFilter });
        }

        [Fact]
        public void OpenDialogAnswersTheConfiguredPathOrCancels()
        {
            string strFilter = "hpack\0*.hpack\0\0";
            string strPath = System.IO.Path.Combine(ProjectLayout.Root, "户型", "house.hpack");
            try
            {
                Environment.SetEnvironmentVariable("MINOLIX_OPEN_FILE", strPath);
                Assert.Equal(strPath, OpenFilePath(strFilter));

                Environment.SetEnvironmentVariable("MINOLIX_OPEN_FILE", null);
                Assert.Equal("", OpenFilePath(strFilter));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MINOLIX_OPEN_FILE", null);
            }
        }
    }
}
