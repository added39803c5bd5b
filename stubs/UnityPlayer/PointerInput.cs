// Stand-in for the Unity player's input module: turns the typed `click` and `type` lines into the
// pointer and edit events Unity's StandaloneInputModule would send through the EventSystem.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace UnityPlayer
{
    internal static class PointerInput
    {
        /// <summary>The object the pointer is over since the last click, or null.</summary>
        private static GameObject s_objEntered;

        /// <summary>
        /// A left click made over the object, as a user's pointer makes it: the pointer moves onto
        /// the centre of the object's screen rectangle (an object without one keeps the mouse
        /// position) with exit/enter as it leaves and comes onto objects, a frame passes, then down
        /// (with the mouse button down for one frame), up and click, each sent to the object or the
        /// nearest parent that handles it. The pointer stays over the object, so the event system
        /// reports it over the UI and the scene does not take the press or its release. The click
        /// goes out only when the object that took the press also handles the click. Pressing
        /// clears the selection first (a control selects itself as it takes the press).
        /// </summary>
        public static void Click(GameObject go)
        {
            RectTransform rect = go.transform as RectTransform;
            if (rect != null)
            {
                var corners = new Vector3[4];
                rect.GetWorldCorners(corners);
                Player.SetMousePosition(new Vector3((corners[0].x + corners[2].x) * 0.5f, (corners[0].y + corners[2].y) * 0.5f, 0f));
            }
            EventSystem eventSystem = EventSystem.current;
            var data = new PointerEventData(eventSystem)
            {
                button = PointerEventData.InputButton.Left,
                position = Input.mousePosition,
                pressPosition = Input.mousePosition,
                clickCount = 1
            };
            MoveOnto(go, data);
            Program.RunFrames(1);

            if (eventSystem != null)
            {
                eventSystem.SetSelectedGameObject(null);
            }
            GameObject objPressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            if (objPressed == null)
            {
                objPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            }
            data.pointerPress = objPressed;
            Player.SetMouseButton(0, true);
            Program.RunFrames(1);

            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (data.pointerPress != null && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(go))
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            }
            data.pointerPress = null;
            Player.SetMouseButton(0, false);
        }

        /// <summary>
        /// The mouse moves to the screen point; when that leaves the rectangle of the object the
        /// pointer is over (or that object has none), the pointer leaves it (exit) for the scene.
        /// </summary>
        public static void Move(Vector3 vPos)
        {
            Player.SetMousePosition(vPos);
            RectTransform rect = s_objEntered == null ? null : s_objEntered.transform as RectTransform;
            if (rect == null || !RectTransformUtility.RectangleContainsScreenPoint(rect, vPos, null))
            {
                MoveOnto(null, new PointerEventData(EventSystem.current) { position = vPos });
            }
        }

        /// <summary>
        /// Typing into the object: an InputField gets the text and ends the edit (onValueChanged
        /// when the text differs, then onEndEdit); a Slider takes the text as its value; a Dropdown
        /// takes it as the index of the item picked from its list (a DropDownExt on it hears the
        /// item's click); an index outside the options throws.
        /// </summary>
        public static void Type(GameObject go, string strText)
        {
            InputField input = Find<InputField>(go);
            if (input != null)
            {
                if (EventSystem.current != null)
                {
                    EventSystem.current.SetSelectedGameObject(go);
                }
                input.text = strText;
                input.onEndEdit.Invoke(input.text);
                if (EventSystem.current != null)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
                return;
            }
            Slider slider = Find<Slider>(go);
            if (slider != null)
            {
                slider.value = float.Parse(strText);
                return;
            }
            Dropdown dropdown = Find<Dropdown>(go);
            if (dropdown != null)
            {
                // As a user picks item N: the list opens, the item's toggle chooses its option, and
                // the item script the prefab's items carry (the project's DropDownItemExt, the
                // prefab is not written) hands the item to the DropDownExt beside the dropdown.
                int nIndex = int.Parse(strText);
                if (nIndex < 0 || nIndex >= dropdown.options.Count)
                {
                    throw new System.ArgumentException(go.name + " has no item " + nIndex);
                }
                dropdown.Show();
                GameObject item = dropdown.transform.Find("Dropdown List/Viewport/Content").GetChild(nIndex + 1).gameObject;
                dropdown.value = nIndex;
                go.SendMessage("OnClickItem", item, SendMessageOptions.DontRequireReceiver);
                dropdown.Hide();
                return;
            }
            throw new System.ArgumentException(go.name + " has no InputField, Slider or Dropdown");
        }

        /// <summary>
        /// Sends exit to the objects the pointer leaves and enter to those it comes onto, as Unity
        /// does: the parents both share get neither. The event system learns the object the
        /// pointer is now over (null: the scene).
        /// </summary>
        private static void MoveOnto(GameObject go, PointerEventData data)
        {
            if (s_objEntered == go)
            {
                return;
            }
            List<GameObject> oldChain = Chain(s_objEntered);
            List<GameObject> newChain = Chain(go);
            foreach (GameObject obj in oldChain)
            {
                if (!newChain.Contains(obj))
                {
                    ExecuteEvents.Execute(obj, data, ExecuteEvents.pointerExitHandler);
                }
            }
            data.pointerEnter = go;
            foreach (GameObject obj in newChain)
            {
                if (!oldChain.Contains(obj))
                {
                    ExecuteEvents.Execute(obj, data, ExecuteEvents.pointerEnterHandler);
                }
            }
            s_objEntered = go;
            Player.SetPointerOver(go);
        }

        /// <summary>The object's component of type T, or null; unlike GetComponent it adds none to a placeholder.</summary>
        private static T Find<T>(GameObject go) where T : Component
        {
            T[] found = go.GetComponents<T>();
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>The object and its parents up to the root; empty for a missing (or destroyed) object.</summary>
        private static List<GameObject> Chain(GameObject go)
        {
            var chain = new List<GameObject>();
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
            {
                chain.Add(t.gameObject);
            }
            return chain;
        }
    }
}
