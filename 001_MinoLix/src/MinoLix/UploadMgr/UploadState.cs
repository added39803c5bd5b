/*
 * Lists upload outcomes. Success takes value 0 under many alias names. Server errors start from
 * base 10 and exceptions from base 100.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Web;
using LitJson;
using BooleanRT;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Sqlite;
using MinoLix.Actions;
using MinoLix.Impl;
using MinoLix.OM;
using MinoLix.Tool;
using MinoLix.MessageBox;
using MinoLix.Utility;
using MinoLix.DatabaseTableObj;
namespace MinoLix.UploadMgr
{
    public enum UploadState
    {
        /// <summary>
        /// All seven success names share the value 0, so ToString on a success may give back any of
        /// them.
        /// </summary>
        UpState_Success,
        /// <summary>
        /// Other names callers use for UpState_Success.
        /// </summary>
        Success = UpState_Success,
        SUCCESS = UpState_Success,
        Succeed = UpState_Success,
        UPLOAD_SUCCESS = UpState_Success,
        US_Finished = UpState_Success,
        eState_Success = UpState_Success,

        /// <summary>
        /// Takes value 1, the alias value 0 plus one; the server-base group then runs 11 to 13.
        /// </summary>
        UpState_InvalidData,

        UpState_ServerBase = 10,
        UpState_InvalidServer,
        UpState_ServerError,
        UpState_Timeout,

        UpState_ExceptionBase = 100,
    }
}
