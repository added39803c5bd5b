/*
 * Resizes a list of cloned rail parts to a requested count. Growing clones a template under the
 * template's parent, with its local rotation, the Obstacle layer and a "(clone)" name suffix.
 * Shrinking destroys surplus objects from the end immediately.
 */
namespace MinoLix.Game
{
    class RailOperation : Sington<RailOperation>
    {
        public void AdjustRailObjList(ref System.Collections.Generic.List<UnityEngine.GameObject> objList, int needCount, UnityEngine.GameObject baseObj)
        {
            if (objList.Count < needCount)
            {
                // A null template leaves a short list unchanged; Rail passes null only with count
                // 0, which takes the shrink path.
                if (null != baseObj)
                {
                    int nOrig = objList.Count;
                    for (int i = 0; i < needCount - nOrig; ++i)
                    {
                        UnityEngine.GameObject obj = UnityEngine.Object.Instantiate(baseObj) as UnityEngine.GameObject;
                        obj.transform.parent = baseObj.transform.parent;
                        obj.transform.localRotation = baseObj.transform.localRotation;
                        obj.name = baseObj.name + "(clone)";
                        obj.layer = UnityEngine.LayerMask.NameToLayer("Obstacle");
                        objList.Add(obj);
                    }
                }
            }
            else if (objList.Count > needCount)
            {
                for (int i = objList.Count - 1; i > needCount - 1; --i)
                {
                    UnityEngine.Object.DestroyImmediate(objList[i]);
                    objList.RemoveAt(i);
                }
            }
        }
    }
}
