/*
 * Parses key=value arguments from the process command line into a dictionary and answers lookups
 * by key. Init must run before GetValue or GetIntValue, which otherwise find nothing. Missing keys
 * and unparsable numbers produce defaults, not exceptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix
{
    public class CommandLineHelper : Sington<CommandLineHelper>
    {
        /// <summary>
        /// Returns "" for any key not stored, because the dictionary lookup throws and the catch
        /// swallows it.
        /// </summary>
        public string GetValue(string key)
        {
            try
            {
                return m_Commands[key];
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns 0 when the key is missing (int.Parse of "") or the value is not an integer.
        /// </summary>
        public int GetIntValue(string key)
        {
            try
            {
                return int.Parse(GetValue(key));
            }
            catch
            {
                return 0;
            }
        }

        public void Init()
        {
            try
            {
                // Splitting on single spaces means a quoted argument that contains spaces is
                // broken into several tokens.
                string[] cmds = Environment.CommandLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < cmds.Length; i++)
                {
                    cmds[i] = cmds[i].Trim();
                    // All leading dashes are removed, so "-w=800" and "--w=800" both store key
                    // "w".
                    while (cmds[i].StartsWith("-"))
                    {
                        cmds[i] = cmds[i].Substring(1);
                    }
                    string[] start = cmds[i].Split('=');
                    // Only tokens with exactly one '=' and text on both sides are kept; "a=b=c",
                    // "a=" and bare flags are ignored. A repeated key keeps its last value.
                    if (start.Length == 2 && start[0].Length > 0 && start[1].Length > 0)
                    {
                        m_Commands[start[0]] = start[1];
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception, pairs parsed so far remain stored.
                Debug.LogError("[CommandLineHelper.Init] exception: " + ex.Message + "\ncallback:\n" + ex.StackTrace);
            }

        }

        private Dictionary<string, string> m_Commands = new Dictionary<string, string>();
    }
}
