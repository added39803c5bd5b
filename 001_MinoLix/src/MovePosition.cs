/*
 * Tween component driven from Update. SetMoveTo and SetScaleTo record a target anchored position
 * or size, a duration and a callback, and each frame Lerp moves the RectTransform part of the way
 * toward the target. Both tweens can run at once, but they share optionObj, seconds and
 * currentTime, so starting one restarts the timing of the other. A tween ends when value and
 * target match at two decimals, and its callback then runs once.
 */
using UnityEngine;

/// <summary>
/// 引擎移动方案
/// </summary>
public class MovePosition : MonoBehaviour
{
    #region 变量
    GameObject optionObj;
    float seconds; //移动时长
    Vector2 targetPosition; //目标位置
    Vector2 targetSize; //目标尺寸
    bool isMove = false;
    bool isScale = false;
    float currentTime = 0f;
    UITweenFinishCall MoveTocall;
    UITweenFinishCall ScaleTocall;
    #endregion

    #region 函数
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (isMove)
        {
            RectTransform selectedRect = optionObj.GetComponent<RectTransform>();
            // Lerp starts from the current value rather than the start value, so the motion eases
            // out. Once the elapsed time reaches seconds, the factor is 1 and the value lands on
            // the target. For example, with seconds 0.5, a frame at 0.1s covers 20% of the
            // remaining gap.
            selectedRect.anchoredPosition = Vector2.Lerp(selectedRect.anchoredPosition, targetPosition, (Time.time - currentTime) / seconds);
            // Comparing the "f2" text treats values that are equal to two decimals as having
            // arrived.
            if (selectedRect.anchoredPosition.ToString("f2") == targetPosition.ToString("f2"))
            {
                isMove = false;
                if (MoveTocall != null)
                {
                    MoveTocall();
                }
            }
        }
        if (isScale)
        {
            RectTransform selectedRect = optionObj.GetComponent<RectTransform>();
            selectedRect.sizeDelta = Vector2.Lerp(selectedRect.sizeDelta, targetSize, (Time.time - currentTime) / seconds);
            if (selectedRect.sizeDelta.ToString("f2") == targetSize.ToString("f2"))
            {
                isScale = false;
                if (ScaleTocall != null)
                {
                    ScaleTocall();
                }
            }
        }

    }


    /// <summary>
    /// Replaces any move already running on this component. obj is the object that gets moved.
    /// </summary>
    public void SetMoveTo(GameObject obj, Vector2 targetPos, float times, UITweenFinishCall call = null)
    {
        this.optionObj = obj;
        this.targetPosition = targetPos;
        this.seconds = times;
        this.isMove = true;
        this.currentTime = Time.time;
        this.MoveTocall = call;
    }

    public void SetScaleTo(GameObject obj, Vector2 targetScale, float times, UITweenFinishCall call = null)
    {
        this.optionObj = obj;
        this.targetSize = targetScale;
        this.seconds = times;
        this.isScale = true;
        this.currentTime = Time.time;
        this.ScaleTocall = call;
    }

    public bool IsMoveTo()
    {
        return this.isMove;
    }
    public bool IsScaleTo()
    {
        return this.isScale;
    }
    #endregion
}
