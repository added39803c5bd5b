/*
 * Describes one material slot (Index) shared by one or more part GameObjects, together with the
 * EmMaterial assigned to it. The constructor and AddSubObject store each part renderer's shared
 * materials in the parent Object3D's RendererMaterials map. ChangeMaterial asks MaterialManager to
 * load the EmMaterial asynchronously, with ChangeMaterialPure as the callback. That callback
 * writes the material into slot Index of every part's MeshRenderer and updates the map. Coroutines
 * run on the SystemManager singleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using MinoLix.DatabaseTableObj;
using MinoLix.Tool;

using PritaDex.Utility;
using MinoLix.Game;
using MinoLix.Impl;
using MinoLix.ResManager;

public class Object3DMaterialInfo : ICoroutineTool
{
    public EmMaterial Material { get; set; }
    public string PartName { get; set; }
    public int Index
    {
        get { return m_index; }
        set { m_index = value; }
    }


    public List<GameObject> PartObjs = new List<GameObject>();
    /// <summary>
    /// -1 means no slot, and ChangeMaterial then refuses and returns false.
    /// </summary>
    private int m_index = -1;

    public Object3DMaterialInfo()
    {

    }

    public Object3DMaterialInfo(GameObject partObj, EmMaterial mat, string partName, int nIndexInRenderer, Object3D obj3D)
    {
        PartObjs.Add(partObj);
        Material = mat;
        PartName = partName;
        Index = nIndexInRenderer;
        m_Parent = obj3D;

        Renderer render = (partObj != null) ?
            partObj.GetComponentInChildren<Renderer>() :
            null;
        if (obj3D != null && render != null && render.sharedMaterials != null)
        {
            obj3D.RendererMaterials[render] = render.sharedMaterials;
        }
    }

    /// <summary>
    /// Shallow copy: a new list holding the same GameObjects, EmMaterial and parent.
    /// RendererMaterials is not touched.
    /// </summary>
    public Object3DMaterialInfo Copy()
    {
        return new Object3DMaterialInfo()
        {
            PartObjs = new List<GameObject>(PartObjs),
            Material = this.Material,
            PartName = this.PartName,
            Index = this.Index,
            m_Parent = this.m_Parent
        };
    }

    /// <summary>
    /// 添加附属节点
    /// </summary>
    /// <param name="partObj"></param>
    public void AddSubObject(GameObject partObj)
    {
        Renderer render = (partObj != null) ?
            partObj.GetComponentInChildren<Renderer>() :
            null;
        if (m_Parent != null && render != null && render.sharedMaterials != null)
        {
            m_Parent.RendererMaterials[render] = render.sharedMaterials;
        }

        PartObjs.Add(partObj);
    }

    Object3D m_Parent;

    public bool ChangeMaterial(EmMaterial mat, object data = null)
    {
        if (Index < 0)
            return false;

        Sington<MaterialManager>.Instance().AsyncLoadMaterial(mat, this, ChangeMaterialPure, null);
        
        // True only means the load was requested; the material is applied later, when the callback
        // runs.
        return true;
    }

    protected void ChangeMaterialPure(EmMaterial mat, object obj)
    {
        foreach (GameObject part in PartObjs)
        {
            if (null == part)
                continue;

            MeshRenderer renderer = part.GetComponent<MeshRenderer>();
            // In Unity, reading materials returns an array copy, so the edited array must be
            // assigned back for the change to take effect.
            Material[] localMaterials = renderer.materials;
            // An out-of-range Index leaves the array as it was, but it is still assigned back and
            // recorded.
            if (Index >= 0 &&
                Index < localMaterials.Length)
            {
                localMaterials[Index] = mat.material;
            }
            renderer.materials = localMaterials;

            if (m_Parent != null)
            {
                m_Parent.RendererMaterials[renderer] = localMaterials;
            }
        }

        // Updated after every part has been processed, even when some parts were null and skipped.
        Material = mat;
    }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        return SingtonWithComponent<SystemManager>.Instance().StartCoroutine(routine);
    }
}
