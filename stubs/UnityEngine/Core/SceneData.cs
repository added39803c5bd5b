// Stand-in for the Unity engine: the scene and prefab data that are not written. What the code reads
// from them (a name, a rectangle, a tag, a slider's range, a camera's projection, a script the scene
// puts on an object, a parent) comes from stubs/SceneData.ini (copied beside UnityEngine.dll), which
// the engine applies when it makes a placeholder for a script's serialized field.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The entries of SceneData.ini, keyed "ScriptType.field" (an element of a collection: "ScriptType.field[i]").</summary>
    internal static class SceneData
    {
        private static Dictionary<string, Dictionary<string, string>> s_dicEntries;

        /// <summary>
        /// The sections of SceneData.ini beside this assembly, read once: "[key]" starts one, "name = value" lines
        /// fill it, lines starting with ';' or '#' are comments. No file: no entries.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> Entries
        {
            get
            {
                if (s_dicEntries != null) return s_dicEntries;
                var entries = new Dictionary<string, Dictionary<string, string>>();
                string strFile = Path.Combine(Path.GetDirectoryName(typeof(SceneData).Assembly.Location), "SceneData.ini");
                Dictionary<string, string> section = null;
                foreach (string strRaw in File.Exists(strFile) ? File.ReadAllLines(strFile) : new string[0])
                {
                    string strLine = strRaw.Trim();
                    if (strLine.Length == 0 || strLine[0] == ';' || strLine[0] == '#') continue;
                    if (strLine[0] == '[' && strLine.EndsWith("]"))
                    {
                        string strKey = strLine.Substring(1, strLine.Length - 2).Trim();
                        if (!entries.TryGetValue(strKey, out section)) entries[strKey] = section = new Dictionary<string, string>();
                        continue;
                    }
                    int nEq = strLine.IndexOf('=');
                    if (section != null && nEq > 0) section[strLine.Substring(0, nEq).Trim()] = strLine.Substring(nEq + 1).Trim();
                }
                return s_dicEntries = entries;
            }
        }

        /// <summary>The object name the data gives the placeholder for key, or strDefault when it gives none.</summary>
        internal static string NameOf(string strKey, string strDefault)
        {
            Dictionary<string, string> entry;
            string strName;
            return Entries.TryGetValue(strKey, out entry) && entry.TryGetValue("name", out strName) ? strName : strDefault;
        }

        /// <summary>How many elements the data gives the collection for key ("count"), or nDefault when it gives none.</summary>
        internal static int CountOf(string strKey, int nDefault)
        {
            Dictionary<string, string> entry;
            string v;
            return Entries.TryGetValue(strKey, out entry) && entry.TryGetValue("count", out v) ? int.Parse(v, CultureInfo.InvariantCulture) : nDefault;
        }

        /// <summary>
        /// Where the placeholder for key goes: the object its entry's "parent" names (a path under the script's object
        /// go, or a scene path "/Root/A/B"; placeholders on the way are made as Transform.Find makes them), else go.
        /// </summary>
        internal static GameObject ParentOf(string strKey, GameObject go)
        {
            Dictionary<string, string> entry;
            string v;
            if (!Entries.TryGetValue(strKey, out entry) || !entry.TryGetValue("parent", out v)) return go;
            Transform from = go.transform;
            if (v.StartsWith("/"))
            {
                string[] parts = v.Substring(1).Split(new[] { '/' }, 2);
                GameObject root = Engine.FindInScene("/" + parts[0]);
                if (root == null) return go;
                from = root.transform;
                v = parts.Length > 1 ? parts[1] : "";
            }
            Transform found = v.Length == 0 ? from : from.Find(v);
            return found != null ? found.gameObject : go;
        }

        /// <summary>
        /// Applies the entry for key to the placeholder go, if there is one: rect = x y w h (go's
        /// rectangle on the screen in pixels from the lower left, an overlay canvas's world space), pivot = x y (its
        /// rectangle's pivot, 0..1 across), anchor = x y w h (a w x h rectangle centred on the point x y, 0..1 across, of
        /// its parent's rectangle, which it keeps as the parent's size changes), tag, layer,
        /// active, min / max / value (its Slider), orthographic / size / fov (its Camera), position / euler
        /// (world pose), target = w h (its Camera renders into a w x h texture), script (a component type by
        /// name, added), box = x y z (its BoxCollider's size), ring = r1 r2 y (its mesh and MeshCollider: a flat ring
        /// between radii r1 and r2, y above its pivot, facing up), cell = w h (its GridLayoutGroup's cell size),
        /// group = NAME (its Toggle joins the ToggleGroup on its sibling NAME, made when missing), on = true|false
        /// (its Toggle's state), highlighted = NAME (its Button's highlighted sprite: a blank one of that name), label = TEXT
        /// (the Text of its child Label, made when missing, shows TEXT).
        /// </summary>
        internal static void Apply(string strKey, GameObject go)
        {
            Dictionary<string, string> entry;
            if (!Entries.TryGetValue(strKey, out entry)) return;
            string v;
            if (entry.TryGetValue("rect", out v))
            {
                float[] r = Numbers(v);
                RectTransform rt = go.GetComponent<RectTransform>();
                rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
                rt.sizeDelta = new Vector2(r[2], r[3]);
                rt.position = new Vector3(r[0] + r[2] * 0.5f, r[1] + r[3] * 0.5f, 0f);
            }
            if (entry.TryGetValue("pivot", out v)) go.GetComponent<RectTransform>().pivot = new Vector2(Numbers(v)[0], Numbers(v)[1]);
            if (entry.TryGetValue("anchor", out v))
            {
                float[] a = Numbers(v);
                RectTransform rt = go.GetComponent<RectTransform>();
                rt.anchorMin = rt.anchorMax = new Vector2(a[0], a[1]);
                rt.sizeDelta = new Vector2(a[2], a[3]);
                rt.anchoredPosition = Vector2.zero;
            }
            if (entry.TryGetValue("cell", out v)) go.GetComponent<UI.GridLayoutGroup>().cellSize = new Vector2(Numbers(v)[0], Numbers(v)[1]);
            if (entry.TryGetValue("tag", out v)) go.tag = v;
            if (entry.TryGetValue("layer", out v)) go.layer = int.Parse(v, CultureInfo.InvariantCulture);
            if (entry.TryGetValue("position", out v)) go.transform.position = Vector(v);
            if (entry.TryGetValue("euler", out v)) go.transform.eulerAngles = Vector(v);
            if (entry.ContainsKey("min") || entry.ContainsKey("max") || entry.ContainsKey("value"))
            {
                UI.Slider slider = go.GetComponent<UI.Slider>();
                if (entry.TryGetValue("max", out v)) slider.maxValue = Numbers(v)[0];
                if (entry.TryGetValue("min", out v)) slider.minValue = Numbers(v)[0];
                if (entry.TryGetValue("value", out v)) slider.value = Numbers(v)[0];
            }
            if (entry.ContainsKey("orthographic") || entry.ContainsKey("size") || entry.ContainsKey("fov"))
            {
                Camera cam = go.GetComponent<Camera>();
                if (entry.TryGetValue("orthographic", out v)) cam.orthographic = bool.Parse(v);
                if (entry.TryGetValue("size", out v)) cam.orthographicSize = Numbers(v)[0];
                if (entry.TryGetValue("fov", out v)) cam.fieldOfView = Numbers(v)[0];
            }
            if (entry.TryGetValue("target", out v)) go.GetComponent<Camera>().targetTexture = new RenderTexture((int)Numbers(v)[0], (int)Numbers(v)[1]);
            if (entry.TryGetValue("group", out v)) go.GetComponent<UI.Toggle>().group = go.transform.parent.Find(v).gameObject.GetComponent<UI.ToggleGroup>();
            if (entry.TryGetValue("on", out v)) go.GetComponent<UI.Toggle>().isOn = bool.Parse(v);
            if (entry.TryGetValue("label", out v)) go.transform.Find("Label").GetComponent<UI.Text>().text = v;
            if (entry.TryGetValue("highlighted", out v))
            {
                UI.Button button = go.GetComponent<UI.Button>();
                UI.SpriteState sprites = button.spriteState;
                sprites.highlightedSprite = Resources.Load<Sprite>(v);
                button.spriteState = sprites;
            }
            if (entry.TryGetValue("script", out v)) go.AddComponent(FindType(v));
            if (entry.TryGetValue("box", out v)) go.GetComponent<BoxCollider>().size = Vector(v);
            if (entry.TryGetValue("ring", out v)) go.GetComponent<MeshCollider>().sharedMesh = go.GetComponent<MeshFilter>().sharedMesh = Ring(Numbers(v));
            if (entry.TryGetValue("materials", out v)) go.GetComponent<MeshRenderer>().sharedMaterials = Array.ConvertAll(new int[(int)Numbers(v)[0]], i => new Material(Shader.Find("Standard")));
            if (entry.TryGetValue("active", out v)) go.SetActive(bool.Parse(v));
        }

        /// <summary>A flat ring of 32 segments between the radii r[0] and r[1], r[2] above the origin, its faces up.</summary>
        private static Mesh Ring(float[] r)
        {
            const int nSegments = 32;
            Vector3[] vertices = new Vector3[nSegments * 2];
            int[] triangles = new int[nSegments * 6];
            for (int i = 0; i < nSegments; i++)
            {
                float fAngle = i * Mathf.PI * 2f / nSegments;
                vertices[i * 2] = new Vector3(Mathf.Cos(fAngle) * r[0], r[2], Mathf.Sin(fAngle) * r[0]);
                vertices[i * 2 + 1] = new Vector3(Mathf.Cos(fAngle) * r[1], r[2], Mathf.Sin(fAngle) * r[1]);
                int n = (i + 1) % nSegments;
                Array.Copy(new[] { i * 2 + 1, i * 2, n * 2 + 1, i * 2, n * 2, n * 2 + 1 }, 0, triangles, i * 6, 6);
            }
            Mesh mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.triangles = triangles;
            return mesh;
        }

        private static float[] Numbers(string strValue)
        {
            string[] parts = strValue.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            return Array.ConvertAll(parts, s => float.Parse(s, CultureInfo.InvariantCulture));
        }

        private static Vector3 Vector(string strValue)
        {
            float[] n = Numbers(strValue);
            return new Vector3(n[0], n[1], n[2]);
        }

        /// <summary>The loaded type with that name or full name; null (AddComponent then logs it) when none.</summary>
        private static Type FindType(string strName)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && (t.Name == strName || t.FullName == strName)) return t;
                }
            }
            return null;
        }
    }
}
