using System.Collections;
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// Something that can host a coroutine without being a MonoBehaviour itself (objects of the
    /// house model, material slots); implementations hand the routine to a live MonoBehaviour.
    /// </summary>
    public interface ICoroutineTool
    {
        Coroutine StartCoroutine(IEnumerator routine);
    }
}
