/*
 * Writes a message to the Unity console followed by the call stack that led to the LogInfo call.
 * Init currently has no effect.
 */
using UnityEngine;

namespace MinoLix
{
    public static class StaticLogger
    {
        public static void Init()
        {
        }

        public static void LogInfo(string info)
        {
            string tmpStr = "";
            var stFrame = new System.Diagnostics.StackTrace().GetFrames();
            var stFrameCount = stFrame.Length;
            // Starting at index 1 skips the frame of LogInfo itself, so the listing begins with
            // the caller and goes outward.
            for (int i = 1; i < stFrameCount; i++)
            {
                tmpStr += "\r\n FileName=" + stFrame[i].GetFileName() + " fullname=" + stFrame[i].GetMethod().DeclaringType.FullName + " function=" + stFrame[i].GetMethod().Name + " FileLineNumber=" + stFrame[i].GetFileLineNumber();
            }
            Debug.Log(info + "\n" + tmpStr);
        }
    }
}
