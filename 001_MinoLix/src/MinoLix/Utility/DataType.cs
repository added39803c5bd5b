/*
 * Tags the type of a stored value, from none through numbers to strings and raw bytes.
 */
using System;
using UnityEngine;
using MinoLix.Tool;
using Object = UnityEngine.Object;
using Image = UnityEngine.UI.Image;
using MinoLix.Impl;
using MinoLix.Res;
using BooleanRT;
using MinoLix.UIMgr;
namespace MinoLix.Utility
{
    /// <summary>
    /// Values run from DT_NONE at 0 to DT_BYTES at 8, in declared order.
    /// </summary>
    public enum DataType
    {
        DT_NONE,
        DT_BYTE,
        DT_CHAR,
        DT_SHORT,
        DT_INT,
        DT_FLOAT,
        DT_DOUBLE,
        DT_STRING,
        DT_BYTES
    }
}
