/*
 * Merges the meshes under each given root object into one mesh per distinct material name, so many
 * child renderers can be drawn as fewer objects. For each root, GetCombineGameObj creates a
 * container object, groups the child MeshFilters by the name of their renderer's shared material,
 * bakes each group into a new world-space mesh and parents it to the container. Containers are
 * kept in a list for DestroyCombineObjs, while a LogicObject-keyed dictionary serves
 * GetCombineOjbs and DestroyCombineObj.
 */
using System.Collections.Generic;
using UnityEngine;
namespace MinoLix.Game.CombineGame
{
    public class CombineGameObjectMgr
    {
        private Dictionary<LogicObject, GameObject> m_DicCombineObjs = new Dictionary<LogicObject, GameObject>();
        /// <summary>
        /// Containers created by GetCombineGameObj, one per input root, which DestroyCombineObjs
        /// destroys.
        /// </summary>
        private List<GameObject> m_CombineGameObjs = new List<GameObject>();
        public List<GameObject> GetCombineOjbs()
        {
            // A new list is returned, so adding to or removing from it leaves the dictionary
            // unchanged.
            return new List<GameObject>(m_DicCombineObjs.Values);
        }
        /// <summary>
        /// Returns one object per root and material name rather than the containers; a root with
        /// three "Stone" parts and one "Wood" part yields two objects under CombineObj_0.
        /// </summary>
        public List<GameObject> GetCombineGameObj(List<GameObject> lstGameObj)
        {
            List<GameObject> reValue = new List<GameObject>();
            for (int i = 0; i < lstGameObj.Count; i++)
            {
                GameObject obj = new GameObject();
                m_CombineGameObjs.Add(obj);
                obj.name = string.Concat("CombineObj_", i);
                MeshFilter[] mf = lstGameObj[i].GetComponentsInChildren<MeshFilter>();
                MeshRenderer[] mr = lstGameObj[i].GetComponentsInChildren<MeshRenderer>();
                Material[] mat = new Material[mr.Length];
                for (int l = 0; l < mr.Length; l++)
                {
                    mat[l] = mr[l].sharedMaterial;
                }
                List<Material> lstMat = null; ;
                // The names and lstMat are index-aligned, so lstMat[j] is the material drawn for
                // name j.
                List<string> lstNames = GetDiffrentMaterialNames(mat, out lstMat);
                for (int j = 0; j < lstNames.Count; j++)
                {
                    GameObject go = new GameObject();
                    MeshFilter mfout = go.AddComponent<MeshFilter>();
                    MeshRenderer mrout = go.AddComponent<MeshRenderer>();
                    mfout.mesh = new Mesh();
                    List<MeshFilter> lstFilter = new List<MeshFilter>();
                    List<CombineInstance> lstCombine = new List<CombineInstance>();
                    string name = lstNames[j];
                    // Parts are matched by material name rather than by reference, so distinct
                    // materials sharing a name merge and render with the first one found.
                    for (int k = 0; k < mf.Length; k++)
                    {
                        Material mat1 = mf[k].gameObject.GetComponent<MeshRenderer>().sharedMaterial;
                        if (mat1.name == lstNames[j])
                        {
                            lstFilter.Add(mf[k]);
                            go.name = name;
                        }
                    }
                    CombineInstance[] lstCombine1 = new CombineInstance[lstFilter.Count];
                    for (int k = 0; k < lstFilter.Count; k++)
                    {
                        lstCombine1[k].mesh = lstFilter[k].sharedMesh;
                        // Baking each part's localToWorldMatrix into the vertices keeps parts at
                        // their world positions while the new object and its container stay at the
                        // origin.
                        lstCombine1[k].transform = lstFilter[k].transform.localToWorldMatrix;
                    }
                    // Passing true merges all parts into one submesh, which is why a single
                    // material is enough.
                    mfout.mesh.CombineMeshes(lstCombine1, true);
                    Mesh out1 = mfout.mesh;
                    mrout.sharedMaterial = lstMat[j];
                    go.transform.SetParent(obj.transform);
                    reValue.Add(go);
                }
                obj.SetActive(true);
            }
            return reValue;
        }

        /// <summary>
        /// Keeps only the first Material seen for each name, in order; for [A, B, A2] where A2 is
        /// also named "A", the result is names [A, B] and materials [A, B].
        /// </summary>
        private List<string> GetDiffrentMaterialNames(Material[] materials, out List<Material> lstMat)
        {
            lstMat = new List<Material>();
            List<string> strMaterialNames = new List<string>();
            for (int l = 0; l < materials.Length; l++)
            {
                if (strMaterialNames.Contains(materials[l].name) == false)
                {
                    strMaterialNames.Add(materials[l].name);
                    lstMat.Add(materials[l]);
                }
            }
            return strMaterialNames;
        }
        public void DestroyCombineObjs()
        {
            for (int i = 0; i < m_CombineGameObjs.Count; i++)
            {
                // Destroying a container also destroys the combined child objects parented under
                // it.
                GameObject.Destroy(m_CombineGameObjs[i]);
            }
        }
        public void DestroyCombineObj(LogicObject owner)
        {
            // An owner with no entry is ignored instead of throwing.
            if (m_DicCombineObjs.ContainsKey(owner))
            {
                GameObject.Destroy(m_DicCombineObjs[owner]);
            }
        }
    }
}
