// Stand-in for the screen of the Unity player: `dump` prints the active hierarchy with each UI
// element's text, value and state, in place of what would be drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    /// <summary>
    /// Writes the screen as console lines instead of drawing it: Dump walks each active root, or
    /// the given object, depth first through Print, one line per object indented two spaces per
    /// level. Inactive objects and everything under them are skipped. Each line carries one
    /// bracketed entry per component that Describe reports; a component it reports nothing for,
    /// such as an enabled script of no listed type, adds nothing.
    /// </summary>
    internal static class ScreenDump
    {
        /// <summary>Prints the object's active subtree, or the screen's size and every active root's when the object is null.</summary>
        public static void Dump(GameObject root)
        {
            if (root != null)
            {
                Print(root.transform, 0);
                return;
            }
            Console.WriteLine("screen " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " full screen" : ""));
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (t.parent == null)
                {
                    Print(t, 0);
                }
            }
        }

        private static void Print(Transform t, int nDepth)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            var line = new StringBuilder();
            line.Append(' ', nDepth * 2).Append(t.name);
            foreach (string strState in Describe(t.gameObject))
            {
                line.Append("  [").Append(strState).Append(']');
            }
            Console.WriteLine(line);
            for (int i = 0; i < t.childCount; i++)
            {
                Print(t.GetChild(i), nDepth + 1);
            }
        }

        /// <summary>What each UI component or 3D text of the object would show: its controls first, then its graphics.</summary>
        private static IEnumerable<string> Describe(GameObject go)
        {
            foreach (Component c in go.GetComponents<Component>().OrderBy(c => c is Graphic ? 1 : 0))
            {
                string strState = null;
                if (c is Text)
                {
                    strState = "Text \"" + ((Text)c).text + "\"";
                }
                else if (c is TextMesh)
                {
                    strState = "TextMesh \"" + ((TextMesh)c).text + "\"";
                }
                else if (c is Image)
                {
                    strState = "Image sprite=" + Name(((Image)c).sprite);
                }
                else if (c is RawImage)
                {
                    strState = "RawImage texture=" + Name(((RawImage)c).texture);
                }
                else if (c is Button)
                {
                    strState = "Button" + Disabled((Selectable)c);
                }
                else if (c is Toggle)
                {
                    strState = "Toggle " + (((Toggle)c).isOn ? "on" : "off") + Disabled((Selectable)c);
                }
                else if (c is Slider)
                {
                    Slider slider = (Slider)c;
                    strState = string.Format("Slider {0} ({1}..{2}){3}", slider.value, slider.minValue, slider.maxValue, Disabled(slider));
                }
                else if (c is InputField)
                {
                    strState = "InputField \"" + ((InputField)c).text + "\"" + Disabled((Selectable)c);
                }
                else if (c is Dropdown)
                {
                    Dropdown dropdown = (Dropdown)c;
                    bool bHasValue = dropdown.value < dropdown.options.Count;
                    strState = string.Format("Dropdown {0} \"{1}\" of {2}{3}", dropdown.value,
                        bHasValue ? dropdown.options[dropdown.value].text : string.Empty, dropdown.options.Count, Disabled(dropdown));
                }
                else if (c is Camera && ((Camera)c).enabled)
                {
                    // The view drawn on the screen: projection, place and the direction it looks in.
                    Camera cam = (Camera)c;
                    strState = string.Format("Camera {0} at {1} looking {2}", cam.orthographic ? "orthographic size " + cam.orthographicSize.ToString("0.##")
                        : "perspective fov " + cam.fieldOfView.ToString("0.##"), cam.transform.position.ToString("F2"), cam.transform.forward.ToString("F2"));
                }
                else if (c is MonoBehaviour && !((MonoBehaviour)c).enabled)
                {
                    strState = c.GetType().Name + " disabled";
                }
                if (strState != null)
                {
                    yield return strState;
                }
            }
        }

        private static string Disabled(Selectable selectable)
        {
            return selectable.interactable ? string.Empty : " not interactable";
        }

        /// <summary>A sprite's or texture's name and pixel size, or "none".</summary>
        private static string Name(UnityEngine.Object obj)
        {
            Sprite sprite = obj as Sprite;
            if (sprite != null)
            {
                return string.Format("\"{0}\" {1}x{2}", sprite.name, sprite.rect.width, sprite.rect.height);
            }
            Texture texture = obj as Texture;
            if (texture != null)
            {
                return string.Format("\"{0}\" {1}x{2}", texture.name, texture.width, texture.height);
            }
            return "none";
        }
    }
}
