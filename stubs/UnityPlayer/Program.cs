// Stand-in for the Unity player: the program's start. It does the host's part and no more: points
// the data paths at the shipped data and a writable folder, puts the start component and an
// EventSystem in the scene, runs frames, and reads typed input lines on stdin that stand in for
// the mouse, the keyboard and the screen (see Usage).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using ZenFulcrum.EmbeddedBrowser;

namespace UnityPlayer
{
    internal static class Program
    {
        private const string Usage =
            "usage: UnityPlayer.exe [--data DIR] [--persistent DIR] [--start TYPE] [--frames N]\n" +
            "  --data DIR        shipped data folder (Application.dataPath); default: 001_MinoLix/Assets found upward\n" +
            "  --persistent DIR  writable folder (Application.persistentDataPath); default: run/persistent in the checkout\n" +
            "  --start TYPE      start component's type in Assembly-CSharp; default SystemManager, else SplashLoad\n" +
            "  --frames N        frames run at start and after each input line; default 5\n" +
            "input lines: click PATH | mouse X Y | scroll D (the wheel's turn for one frame) | down B | up B (B: mouse button number or key name) | key K | type PATH TEXT | frames N | dump [PATH] |\n" +
            "  js PATH NAME [JSON-ARRAY] (the page in the browser under PATH calls NAME) | quit\n" +
            "  (a PATH ending in NAME#N: the N-th active child named NAME)";

        /// <summary>Milliseconds each frame lasts at least, so that timed waits and loads move on.</summary>
        private const int FrameMilliseconds = 16;

        private static int s_nFramesPerLine = 5;

        private static int Main(string[] args)
        {
            // Typed lines and logs are UTF-8 whatever the locale, as the project's texts are Chinese.
            Console.InputEncoding = new UTF8Encoding(false);
            Console.OutputEncoding = new UTF8Encoding(false);
            string strData = null;
            string strPersistent = null;
            string strStart = null;
            for (int i = 0; i < args.Length; i++)
            {
                string strValue = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data": strData = strValue; i++; break;
                    case "--persistent": strPersistent = strValue; i++; break;
                    case "--start": strStart = strValue; i++; break;
                    case "--frames": s_nFramesPerLine = int.Parse(strValue); i++; break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }

            strData = Path.GetFullPath(strData ?? FindDataFolder());
            strPersistent = Path.GetFullPath(strPersistent ?? Path.Combine(strData, "..", "..", "run", "persistent"));
            Directory.CreateDirectory(strPersistent);
            Type startType = FindStartType(strStart);
            if (startType == null)
            {
                Console.Error.WriteLine("start component not found: " + (strStart ?? "SystemManager / SplashLoad"));
                return 2;
            }

            Player.SetPaths(strData, strPersistent);
            Player.CreateSceneObject("EventSystem").AddComponent<EventSystem>();
            Player.CreateSceneObject(startType.Name).AddComponent(startType);
            RunFrames(s_nFramesPerLine);

            // Lines are read on their own thread so that frames keep running while none is typed.
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string strLine;
                while ((strLine = Console.In.ReadLine()) != null)
                {
                    lines.Add(strLine);
                }
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            while (!Player.QuitRequested && !lines.IsCompleted)
            {
                string strLine;
                if (!lines.TryTake(out strLine, FrameMilliseconds))
                {
                    RunFrames(1);
                    continue;
                }
                Console.WriteLine("> " + strLine);
                try
                {
                    Execute(strLine.Trim());
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                if (!Player.QuitRequested)
                {
                    RunFrames(s_nFramesPerLine);
                }
            }
            // The end of input closes the player like its window: scripts get OnApplicationQuit.
            if (!Player.QuitRequested)
            {
                Quit();
            }
            Console.Out.Flush();
            return 0;
        }

        /// <summary>Asks the application to quit and runs the frame that tells the scripts.</summary>
        private static void Quit()
        {
            Application.Quit();
            Player.RunFrame();
        }

        /// <summary>Carries out one input line; empty lines and lines starting with '#' do nothing.</summary>
        private static void Execute(string strLine)
        {
            if (strLine.Length == 0 || strLine.StartsWith("#"))
            {
                return;
            }
            string[] parts = strLine.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string strArg = parts.Length > 1 ? strLine.Substring(strLine.IndexOf(' ') + 1).Trim() : string.Empty;
            switch (parts[0])
            {
                case "click":
                    PointerInput.Click(FindObject(strArg));
                    break;
                case "mouse":
                    PointerInput.Move(new Vector3(float.Parse(parts[1]), float.Parse(parts[2]), 0f));
                    break;
                case "scroll":
                    Player.SetMouseScroll(float.Parse(strArg));
                    break;
                case "down":
                case "up":
                    // A number is a mouse button; a key name is a key, held until its `up`.
                    int nButton;
                    if (int.TryParse(strArg, out nButton))
                    {
                        Player.SetMouseButton(nButton, parts[0] == "down");
                    }
                    else
                    {
                        Player.SetKey(ParseKey(strArg), parts[0] == "down");
                    }
                    break;
                case "key":
                    KeyCode key = ParseKey(strArg);
                    Player.SetKey(key, true);
                    RunFrames(1);
                    Player.SetKey(key, false);
                    break;
                case "type":
                    PointerInput.Type(FindObject(parts[1]), parts.Length > 2 ? parts[2] : string.Empty);
                    break;
                case "frames":
                    RunFrames(int.Parse(strArg));
                    break;
                case "js":
                    PageCall(FindObject(parts[1]), parts.Length > 2 ? parts[2] : string.Empty);
                    break;
                case "dump":
                    ScreenDump.Dump(strArg.Length == 0 ? null : FindObject(strArg));
                    break;
                case "quit":
                    Quit();
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }

        /// <summary>
        /// Stands in for a user's click inside an embedded page: the page of the browser on or under
        /// go calls the function named first in strCall, with the JSON array after it (none: []).
        /// </summary>
        private static void PageCall(GameObject go, string strCall)
        {
            string[] parts = strCall.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            Browser browser = go.GetComponentInChildren<Browser>();
            if (browser == null || parts.Length == 0)
            {
                throw new ArgumentException("no browser or no function name: " + strCall);
            }
            JSONNode args = parts.Length > 1 ? JSONNode.Parse(parts[1]) : null;
            if (!browser.FireFunction(parts[0], args))
            {
                Console.WriteLine("the page has no function " + parts[0]);
            }
        }

        /// <summary>Runs frames, each lasting at least FrameMilliseconds; stops early on Application.Quit.</summary>
        internal static void RunFrames(int nCount)
        {
            for (int i = 0; i < nCount && !Player.QuitRequested; i++)
            {
                Player.RunFrame();
                Thread.Sleep(FrameMilliseconds);
            }
        }

        /// <summary>
        /// The active object at the hierarchy path; throws when there is none. A last part NAME#N
        /// (when no object is named so) is the N-th, from 1, of the active children named NAME:
        /// the pointer on one entry of a list whose entries share a name (clones of one prefab).
        /// </summary>
        private static GameObject FindObject(string strPath)
        {
            GameObject go = GameObject.Find(strPath);
            int nSlash = strPath.LastIndexOf('/');
            int nHash = strPath.LastIndexOf('#');
            int nNth;
            if (go == null && nSlash > 0 && nHash > nSlash && int.TryParse(strPath.Substring(nHash + 1), out nNth))
            {
                Transform parent = FindObject(strPath.Substring(0, nSlash)).transform;
                string strName = strPath.Substring(nSlash + 1, nHash - nSlash - 1);
                for (int i = 0; i < parent.childCount && go == null; i++)
                {
                    GameObject child = parent.GetChild(i).gameObject;
                    if (child.activeSelf && child.name == strName && --nNth == 0)
                    {
                        go = child;
                    }
                }
            }
            if (go == null)
            {
                throw new ArgumentException("no active object at " + strPath);
            }
            return go;
        }

        /// <summary>A key by its KeyCode name (any case); a single digit means its Alpha key.</summary>
        private static KeyCode ParseKey(string strKey)
        {
            if (strKey.Length == 1 && char.IsDigit(strKey[0]))
            {
                strKey = "Alpha" + strKey;
            }
            return (KeyCode)Enum.Parse(typeof(KeyCode), strKey, true);
        }

        /// <summary>001_MinoLix/Assets in the exe's folder or the nearest parent holding it.</summary>
        private static string FindDataFolder()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null)
            {
                string strCandidate = Path.Combine(dir.FullName, "001_MinoLix", "Assets");
                if (Directory.Exists(strCandidate))
                {
                    return strCandidate;
                }
                dir = dir.Parent;
            }
            throw new DirectoryNotFoundException("001_MinoLix/Assets not found above " + AppDomain.CurrentDomain.BaseDirectory + "; give --data");
        }

        /// <summary>
        /// The MonoBehaviour type of Assembly-CSharp with the given name (or full name); without a
        /// name, SystemManager, else SplashLoad. Null when none is found.
        /// </summary>
        private static Type FindStartType(string strName)
        {
            Type[] types;
            try
            {
                types = Assembly.Load("Assembly-CSharp").GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types;
            }
            string[] names = strName != null ? new[] { strName } : new[] { "SystemManager", "SplashLoad" };
            foreach (string strCandidate in names)
            {
                foreach (Type type in types)
                {
                    if (type != null && (type.Name == strCandidate || type.FullName == strCandidate)
                        && typeof(MonoBehaviour).IsAssignableFrom(type))
                    {
                        return type;
                    }
                }
            }
            return null;
        }
    }
}
