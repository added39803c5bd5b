/*
 * Static entry points for tweening a UI object's anchored position or size. Each one reuses or
 * adds a MovePosition component on the object, starts the tween and returns the component, so
 * callers can poll IsMoveTo or IsScaleTo. UITweenFinishCall is the callback type run once a tween
 * reaches its target.
 */
using UnityEngine;


public delegate void UITweenFinishCall();
/// <summary>
/// UGUI顺滑移动改变大小的方案 (内有Mono)
/// </summary>
public class UITweenPos
{
    /// <summary>
    /// 让GameObject平滑移动到目标位置
    /// </summary>
    /// <param name="obj">需进行操作的gameObject</param>
    /// <param name="targetPos">目标位置</param>
    /// <param name="times">秒数</param> 
    public static MovePosition MoveTo(GameObject obj, Vector2 targetPos, float times, UITweenFinishCall moveToCall = null)
    {
        MovePosition move = obj.GetComponent<MovePosition>();
        // Reusing an existing component means a new MoveTo replaces a move still in progress
        // rather than adding a second one.
        if (move == null)
        {
            move = obj.AddComponent<MovePosition>();
        }
        if (move != null)
        {
            move.SetMoveTo(obj, targetPos, times, moveToCall);
        }
        return move;
    }

    /// <summary>
    /// 让GameObject平滑移动到目标尺寸
    /// </summary>
    /// <param name="obj">需进行操作的gameObject</param>
    /// <param name="targetSize">目标大小</param>
    /// <param name="times">秒数</param> 
    public static MovePosition ScaleTo(GameObject obj, Vector2 targetSize, float times, UITweenFinishCall scaleToCall = null)
    {
        MovePosition scale = obj.GetComponent<MovePosition>();
        if (scale == null)
        {
            scale = obj.AddComponent<MovePosition>();
        }
        if (scale != null)
        {
            // Position and size share one component, so calling ScaleTo during a move also
            // restarts the move's timing.
            scale.SetScaleTo(obj, targetSize, times, scaleToCall);
        }
        return scale;
    }
}
