// Stand-in for the Unity engine: UnityEngine.Input, fed by the player (UnityEngine.StandIn.Player).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Mouse and keyboard state of the current frame.</summary>
    public static class Input
    {
        private static Vector3 s_vMouse;
        private static Vector3 s_vMouseLastFrame;
        private static Vector3 s_vMouseDelta;
        private static float s_fScroll;
        private static readonly bool[] s_abHeld = new bool[3];
        private static readonly bool[] s_abDown = new bool[3];
        private static readonly bool[] s_abUp = new bool[3];
        private static readonly HashSet<KeyCode> s_setHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_setDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_setUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return s_vMouse; } }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && s_abHeld[button]; }
        /// <summary>True during the frame after the button went down.</summary>
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && s_abDown[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && s_abUp[button]; }
        public static bool GetKey(KeyCode key) { return s_setHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_setDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_setUp.Contains(key); }

        /// <summary>
        /// "Mouse X"/"Mouse Y": the mouse movement of this frame (pixels / 10); "Mouse ScrollWheel":
        /// the wheel's turn this frame (positive forward); other axes 0.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return s_vMouseDelta.x * 0.1f;
                case "Mouse Y": return s_vMouseDelta.y * 0.1f;
                case "Mouse ScrollWheel": return s_fScroll;
                // Any other axis name gives 0 here. Unity throws an ArgumentException for an axis
                // that is not set up, and by default it drives "Horizontal" and "Vertical" from
                // the arrow and WASD keys, while in this stub they stay 0.
                default: return 0f;
            }
        }

        internal static void SetMousePosition(Vector3 p) { s_vMouse = p; }

        internal static void SetMouseScroll(float delta) { s_fScroll = delta; }

        internal static void SetMouseButton(int button, bool down)
        {
            if (button < 0 || button >= 3 || s_abHeld[button] == down) return;
            s_abHeld[button] = down;
            if (down) s_abDown[button] = true;
            else s_abUp[button] = true;
        }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                if (s_setHeld.Add(key)) s_setDown.Add(key);
            }
            else if (s_setHeld.Remove(key))
            {
                s_setUp.Add(key);
            }
        }

        internal static void BeginFrame()
        {
            s_vMouseDelta = s_vMouse - s_vMouseLastFrame;
            s_vMouseLastFrame = s_vMouse;
        }

        /// <summary>Down/up flags and the wheel's turn live for one frame.</summary>
        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                s_abDown[i] = false;
                s_abUp[i] = false;
            }
            s_setDown.Clear();
            s_setUp.Clear();
            s_fScroll = 0f;
        }
    }
}
