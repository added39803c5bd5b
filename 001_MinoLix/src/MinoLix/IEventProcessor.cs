/*
 * Enums give the key states and mouse buttons, and an interface sets out what an input handler
 * must implement: mouse, scroll and key callbacks, plus a render call and a tick with the elapsed
 * time.
 */
using UnityEngine;

namespace MinoLix
{
    public enum KeyState
    {
        Pressed,
        Repeated,
        Released
    }

    /// <summary>
    /// 鼠标按键
    /// </summary>
    public enum MouseButton
    {
        /// <summary>
        /// Left is 0, Right 1 and Middle 2, the same numbering Unity's Input.GetMouseButton uses.
        /// </summary>
        Left = 0,
        Right,
        Middle,
    }

    public interface IEventProcessor
    {
        bool OnLButtonDown(Vector3 pos);
        bool OnLButtonUp(Vector3 pos);

        bool OnRButtonDown(Vector3 pos);
        bool OnRButtonUp(Vector3 pos);

        /// <summary>
        /// ePressedKey carries the held modifier keys and mouse buttons as combined PressedKey
        /// bits.
        /// </summary>
        bool OnMouseMove(Vector3 pos, PressedKey ePressedKey);

        bool OnMButtonDown(Vector3 pos);
        bool OnMButtonUp(Vector3 pos);
        bool OnMouseScroll(float delta);
        /// <summary>
        /// The key callbacks pass the Unity key code and the modifier state together.
        /// </summary>
        bool OnKeyDown(KeyCode key, PressedKey eKeyStat);
        bool OnKeyUp(KeyCode key, PressedKey eKeyStat);
        bool OnKeyHold(KeyCode key, PressedKey eKeyStat);

        void OnRender();
        void Tick(float deltaTime);
    }
}
