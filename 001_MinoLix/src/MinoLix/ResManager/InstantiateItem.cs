using MinoLix.DatabaseTableObj;

namespace MinoLix.ResManager
{
    /// <summary>
    /// A loaded asset waiting to be made: the resource, the caller's data, and the callback that
    /// makes it.
    /// </summary>
    public class InstantiateItem
    {
        public Resource Res;
        public object UserData;
        public InstantiateAssetManager.OnInstantiate Callback;

        public InstantiateItem(Resource res, object userData, InstantiateAssetManager.OnInstantiate callback)
        {
            Res = res;
            UserData = userData;
            Callback = callback;
        }
    }
}
