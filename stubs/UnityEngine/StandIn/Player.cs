// Stand-in for the Unity engine: the host API the player stand-in (stubs/UnityPlayer) drives.
namespace UnityEngine.StandIn
{
    /// <summary>What the Unity player does to the engine: paths, the scene's objects, input, frames.</summary>
    public static class Player
    {
        /// <summary>Sets Application.dataPath, persistentDataPath and streamingAssetsPath (dataPath + "/StreamingAssets").</summary>
        public static void SetPaths(string dataPath, string persistentDataPath)
        {
            Application.s_strDataPath = dataPath.Replace('\\', '/');
            Application.s_strStreamingAssetsPath = Application.s_strDataPath + "/StreamingAssets";
            Application.s_strPersistentDataPath = persistentDataPath.Replace('\\', '/');
        }

        /// <summary>A scene root that stands for the unwritten scene data (a placeholder).</summary>
        public static GameObject CreateSceneObject(string name)
        {
            return new GameObject(name, true, true);
        }

        /// <summary>Runs one frame; on the frame Application.Quit was called, scripts get OnApplicationQuit.</summary>
        public static void RunFrame()
        {
            Engine.RunFrame();
            if (Application.s_bQuitRequested && !s_bQuitSent)
            {
                s_bQuitSent = true;
                Engine.SendApplicationQuit();
            }
        }

        private static bool s_bQuitSent;

        /// <summary>True once Application.Quit was called.</summary>
        public static bool QuitRequested { get { return Application.s_bQuitRequested; } }

        public static void SetMousePosition(Vector3 p) { Input.SetMousePosition(p); }

        /// <summary>Presses (down) or releases a mouse button; GetMouseButtonDown/Up see it during the next frame.</summary>
        public static void SetMouseButton(int button, bool down) { Input.SetMouseButton(button, down); }

        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }

        /// <summary>Turns the mouse wheel: Input.GetAxis("Mouse ScrollWheel") reads delta during the next frame.</summary>
        public static void SetMouseScroll(float delta) { Input.SetMouseScroll(delta); }

        /// <summary>The UI object the pointer is over (null: the scene); EventSystem.IsPointerOverGameObject answers from it.</summary>
        public static void SetPointerOver(GameObject go)
        {
            if (EventSystems.EventSystem.current != null)
            {
                EventSystems.EventSystem.current.SetPointerEnter(go);
            }
        }

        public static void SetScreenSize(int w, int h)
        {
            Screen.s_nWidth = w;
            Screen.s_nHeight = h;
        }
    }
}
