using System.IO;

namespace MinoLix.Tests
{
    /// <summary>
    /// Paths of the checkout that the tests run against.
    /// </summary>
    internal static class ProjectLayout
    {
        /// <summary>The checkout's root: the first parent folder holding MinoLix.sln.</summary>
        public static readonly string Root = FindRoot();

        /// <summary>The shipped data folder (Application.dataPath).</summary>
        public static string DataPath { get { return Path.Combine(Root, "001_MinoLix", "Assets"); } }

        /// <summary>
        /// Drops the program's Sington&lt;T&gt; instance, so the next Instance() starts afresh: the
        /// tests share one process, where the program has one run.
        /// </summary>
        public static void ResetSington<T>() where T : class
        {
            typeof(Sington<T>).GetField("s_Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "MinoLix.sln")))
            {
                dir = dir.Parent;
            }
            return dir == null ? "." : dir.FullName;
        }
    }
}
