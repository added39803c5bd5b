using System;

namespace MinoLix
{
    /// <summary>
    /// path 工具类， 主要通过path 来管理path
    /// </summary>
    internal class UPath
    {
        /// <summary>
        /// Returns the path of the current system directory
        /// </summary>
        public static string GetCurrentDirectory()
        {
            // Separators are normalized to '/' so paths compare and combine the same on every
            // platform.
            return Environment.CurrentDirectory.Replace('\\', '/');
        }

        /// <summary>
        /// combine two path
        /// </summary>
        public static string Combine(string path1, string path2)
        {
            return System.IO.Path.Combine(path1, path2).Replace('\\', '/');
        }

    }
}
