/*
 * Binds an Object3D to a part index, so that reading and changing that part's material go through
 * the owner's GetPartMaterial and ChangeMaterial. Coroutines run on the SystemManager singleton's
 * component.
 */
using System.Collections;
using MinoLix.DatabaseTableObj;
using MinoLix.Tool;
using UnityEngine;
using PritaDex.Utility;
using MinoLix.Game;
using MinoLix.ResManager;

/// <summary>
/// 用于改变指定PART信息的对象
/// </summary>
public class Object3DMaterialChange : ICoroutineTool
{
    public Object3D Owner { get; set; }
    public int Index { get; set; }

    public Object3DMaterialChange(Object3D owner, int index)
    {
        Owner = owner;
        Index = index;
    }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        return SingtonWithComponent<SystemManager>.Instance().StartCoroutine(routine);
    }

    /// <summary> 改变指定对象材质， 并不档是否在同种材质下， 返回改变(应该)是否被执行 </summary>
    public bool ChangeObj3DMaterial(EmMaterial mat)
    {
        // Owner must be non-null here; unlike GetObj3DMaterial, there is no check.
        return Owner.ChangeMaterial(mat, Index);
    }

    /// <summary>
    /// 返回对应对象的材质， 如果为草则返回的材质为空
    /// </summary>
    public EmMaterial GetObj3DMaterial()
    {
        // A null Owner gives null instead of throwing.
        return Owner != null ?
            Owner.GetPartMaterial(Index) :
            null;
    }
}
