/*
 * Declares the callback that reports a loaded resource, its user data and whether loading
 * succeeded.
 */
using HSNetWork.Http;
using UnityEngine;
using MinoLix.Utility;
using UnityEngine.Networking;
using DG.Tweening;
using MinoLix.Tool;

namespace MinoLix.ResManager
{
    public delegate void OnAssetLoaded(DatabaseTableObj.Resource res, object userData, bool bSuccess);
}
