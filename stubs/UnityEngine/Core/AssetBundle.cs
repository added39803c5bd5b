// Stand-in for the Unity engine: UnityEngine.AssetBundle. Bundles are the engine's own binary
// format and are not read: a bundle made from bytes holds one placeholder GameObject, which
// stands for the model the bundle carries. A blank placeholder bundle (shipped for missing art)
// is the "UnityFS" signature and two NUL-ended texts: the class of the asset it holds (Material
// or GameObject) and the asset's name; it holds that asset, blank. A model's bundle may add a third
// text, its size "X Y Z" in metres: the blank model then carries the box collider its prefab would,
// of that size and standing on its pivot, so that a click in the 3D view picks it.
namespace UnityEngine
{
    /// <summary>A set of assets loaded together.</summary>
    public class AssetBundle : Object
    {
        private Object[] m_aAssets;

        /// <summary>A bundle from bytes (null for no bytes), done at once.</summary>
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            AssetBundleCreateRequest req = new AssetBundleCreateRequest();
            if (binary != null && binary.Length > 0)
            {
                AssetBundle bundle = new AssetBundle();
                bundle.name = "bundle";
                string[] arrHead = System.Text.Encoding.ASCII.GetString(binary, 0, System.Math.Min(binary.Length, 256)).Split('\0');
                bool bPlaceholder = arrHead.Length > 2 && arrHead[0] == "UnityFS";
                Object asset = bPlaceholder && arrHead[1] == "Material" ? (Object)new Material(Shader.Find("Standard")) : new GameObject("bundle", true, false);
                if (bPlaceholder)
                {
                    asset.name = arrHead[2];
                }
                string[] arrSize = bPlaceholder && asset is GameObject && arrHead.Length > 3 ? arrHead[3].Split(' ') : new string[0];
                if (arrSize.Length == 3)
                {
                    Vector3 vSize = new Vector3(float.Parse(arrSize[0], System.Globalization.CultureInfo.InvariantCulture),
                        float.Parse(arrSize[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(arrSize[2], System.Globalization.CultureInfo.InvariantCulture));
                    BoxCollider box = ((GameObject)asset).AddComponent<BoxCollider>();
                    box.size = vSize;
                    box.center = new Vector3(0f, vSize.y * 0.5f, 0f);
                }
                bundle.m_aAssets = new Object[] { asset };
                req.assetBundle = bundle;
            }
            req.m_bDone = true;
            return req;
        }

        public Object[] LoadAllAssets() { return (Object[])m_aAssets.Clone(); }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            AssetBundleRequest req = new AssetBundleRequest();
            req.allAssets = LoadAllAssets();
            req.m_bDone = true;
            return req;
        }

        /// <summary>Frees the bundle; with unloadAllLoadedObjects its assets too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_aAssets) Object.DestroyImmediate(o);
            }
            m_bDestroyed = true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object[] allAssets { get; internal set; }
    }
}
