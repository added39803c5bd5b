using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The program's log file: Logs/MinoLix.log under Application.persistentDataPath, appended to,
/// opened on the first message. Every line is also logged through Debug. Safe to call from any
/// thread; Close ends the file at exit (a later message opens it again).
/// </summary>
public static class Logger
{
    private static readonly object s_objLock = new object();
    private static StreamWriter s_Writer = null;

    public static void Info(string strMessage)
    {
        Debug.Log(strMessage);
        Write("INFO", strMessage, false);
    }

    /// <summary>
    /// With bFlush the line reaches the disk at once (for errors that may end the program).
    /// </summary>
    public static void Error(string strMessage, bool bFlush = false)
    {
        Debug.LogError(strMessage);
        Write("ERROR", strMessage, bFlush);
    }

    public static void Close()
    {
        lock (s_objLock)
        {
            if (null != s_Writer)
            {
                s_Writer.Dispose();
                s_Writer = null;
            }
        }
    }

    private static void Write(string strLevel, string strMessage, bool bFlush)
    {
        lock (s_objLock)
        {
            try
            {
                if (null == s_Writer)
                {
                    string strDir = Path.Combine(Application.persistentDataPath, "Logs");
                    Directory.CreateDirectory(strDir);
                    s_Writer = new StreamWriter(Path.Combine(strDir, "MinoLix.log"), true);
                }
                s_Writer.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, strLevel, strMessage));
                if (bFlush)
                {
                    s_Writer.Flush();
                }
            }
            catch (IOException)
            {
                // The log file is a convenience: a full or locked disk must not stop the program.
            }
        }
    }
}
