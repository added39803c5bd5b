// Stand-in for the Unity engine: UnityEngine.SystemInfo (this machine's facts; no GPU).
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static int processorCount { get { return Environment.ProcessorCount; } }
        /// <summary>MHz; not known here, 0.</summary>
        public static int processorFrequency { get { return 0; } }
        /// <summary>MB of physical memory, read from /proc/meminfo (0 when unreadable).</summary>
        public static int systemMemorySize
        {
            get
            {
                try
                {
                    foreach (string line in System.IO.File.ReadAllLines("/proc/meminfo"))
                    {
                        if (line.StartsWith("MemTotal:"))
                        {
                            string kb = line.Substring(9).Trim().Split(' ')[0];
                            return (int)(long.Parse(kb) / 1024);
                        }
                    }
                }
                catch (Exception)
                {
                }
                return 0;
            }
        }
        public static int graphicsMemorySize { get { return 0; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
    }
}
