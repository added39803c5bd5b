// Stand-in for the Unity engine: UnityEngine.Resources, reading files under
// Application.dataPath/Resources. Prefabs, materials and render textures (Unity's own formats) are
// not read: one asked for is a placeholder that stands for the unwritten asset; a missing image is
// a blank texture.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Loads assets by path (without extension) from the Resources folder.</summary>
    public static class Resources
    {
        private static readonly string[] s_astrImageExt = { ".png", ".jpg", ".jpeg", ".tga", ".bmp" };
        private static readonly Dictionary<string, Object> s_dicCache = new Dictionary<string, Object>();

        private static string FindFile(string path, string[] exts)
        {
            string basePath = Path.Combine(Path.Combine(Application.dataPath, "Resources"), path);
            foreach (string ext in exts)
            {
                if (File.Exists(basePath + ext)) return basePath + ext;
            }
            return null;
        }

        private static string FindAnyFile(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Path.Combine(Application.dataPath, "Resources"), path));
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            foreach (string f in Directory.GetFiles(dir, name + ".*"))
            {
                if (!f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) && Path.GetFileNameWithoutExtension(f) == name) return f;
            }
            return null;
        }

        private static bool IsImage(string file)
        {
            return Array.IndexOf(s_astrImageExt, Path.GetExtension(file).ToLowerInvariant()) >= 0;
        }

        /// <summary>The asset at path of systemTypeInstance: image files give textures/sprites, other files text assets; a GameObject, Material (with a shader), Shader, RenderTexture or component is a placeholder and a texture/sprite a blank one when not shipped; null otherwise.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            string key = systemTypeInstance.FullName + "|" + path;
            lock (s_dicCache)
            {
                Object cached;
                if (s_dicCache.TryGetValue(key, out cached) && cached != null) return cached;
                Object asset = LoadUncached(path, systemTypeInstance);
                if (asset != null) s_dicCache[key] = asset;
                return asset;
            }
        }

        private static Object LoadUncached(string path, Type type)
        {
            string assetName = Path.GetFileName(path);
            string file = FindAnyFile(path);
            if (file != null && IsImage(file) && (type == typeof(Object) || type.IsAssignableFrom(typeof(Texture2D)) || type == typeof(Sprite)))
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.name = assetName;
                tex.LoadImage(File.ReadAllBytes(file));
                if (type == typeof(Sprite))
                {
                    Sprite s = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    s.name = assetName;
                    return s;
                }
                return tex;
            }
            if (file != null && !IsImage(file) && (type == typeof(Object) || type == typeof(TextAsset)))
            {
                TextAsset ta = new TextAsset(File.ReadAllBytes(file));
                ta.name = assetName;
                return ta;
            }
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                // A prefab that is not shipped: a placeholder, set up by the scene data's [Resources/path] entry if any.
                GameObject prefab = new GameObject(assetName, true, false);
                SceneData.Apply(prefab.m_strSceneKey = "Resources/" + path, prefab);
                return prefab;
            }
            if (type == typeof(Material))
            {
                // A material asset that is not shipped: a blank one, with the engine's default shader as every material has one.
                Material m = new Material(Shader.Find("Standard"));
                m.name = assetName;
                return m;
            }
            if (type == typeof(Shader))
            {
                return Shader.Find(assetName);
            }
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite))
            {
                // Art that is not shipped: a blank (white) texture stands for it.
                Texture2D blank = new Texture2D(2, 2);
                blank.name = assetName;
                for (int i = 0; i < 4; i++) blank.SetPixel(i % 2, i / 2, Color.white);
                if (type != typeof(Sprite)) return blank;
                Sprite sp = Sprite.Create(blank, new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
                sp.name = assetName;
                return sp;
            }
            if (type == typeof(RenderTexture))
            {
                // A render target asset: its size is part of the unwritten asset; nothing is drawn into it.
                RenderTexture rt = new RenderTexture(1024, 1024);
                rt.name = assetName;
                return rt;
            }
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                return new GameObject(assetName, true, false).GetComponent(type);
            }
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>Nothing is freed here (loaded assets stay cached); done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.m_bDone = true;
            return op;
        }
    }
}
