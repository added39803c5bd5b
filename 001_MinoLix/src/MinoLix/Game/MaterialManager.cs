/*
 * Loads a material asynchronously only while it is still empty, by running a coroutine on whatever
 * host the caller passes in. An optional callback then receives the material and the caller's
 * data, either after loading or at once if the material is already loaded.
 */
using Ed;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game
{
    internal class MaterialManager : Sington<MaterialManager>
    {
        public bool AsyncLoadMaterial(EmMaterial mat, ICoroutineTool obj, System.Action<EmMaterial, object> cb = null, object data = null)
        {
            // Returns false and skips the callback when either argument is null.
            if (mat == null || obj == null)
                return false;      
          
            if (mat.IsEmpty())
                obj.StartCoroutine(LoadMaterialCoroutine(mat, cb, data));
            else if (cb != null)
                cb(mat, data);
            return true;
        }

        public bool AsyncLoadMaterial(EmMaterial mat, MonoBehaviour obj, System.Action<EmMaterial, object> cb = null, object data = null)
        {
            if (mat == null || obj == null)
                return false;

            if (mat.IsEmpty())
                obj.StartCoroutine(LoadMaterialCoroutine(mat, cb, data));
            else if (cb != null)
                cb(mat, data);
            return true;
        }

        private IEnumerator LoadMaterialCoroutine(EmMaterial mat, Action<EmMaterial, object> cb, object data)
        {
            yield return mat.AsyncLoad();

            // A failed load is only logged, and the callback still gets the empty material.
            if (mat.IsEmpty())
                Debug.LogWarningFormat("material(Name: {0} ; ID: {1}) load failed, to set default!", mat.Name, mat.AssetID);

            if (cb != null)
                cb(mat, data);
        }

    }
}
