using System;
using System.IO;

namespace MinoLix.Tests.Framework
{
    /// <summary>
    /// Collects what Debug.Log writes (the engine stand-in logs to stdout) while it is alive.
    /// </summary>
    internal sealed class LogCapture : IDisposable
    {
        private static readonly object s_lock = new object();
        private readonly TextWriter m_Old;
        private readonly StringWriter m_Writer = new StringWriter();

        public LogCapture()
        {
            System.Threading.Monitor.Enter(s_lock);
            m_Old = Console.Out;
            Console.SetOut(m_Writer);
        }

        public string Text { get { return m_Writer.ToString(); } }

        public void Dispose()
        {
            Console.SetOut(m_Old);
            System.Threading.Monitor.Exit(s_lock);
        }
    }
}
