/*
 * Advances three tweens once per frame, and skips all three whenever any one of them is null.
 */
using UnityEngine;
using SimpleTween;
public class CupboardAnimation : MonoBehaviour
{
    public SimpleTween.LinearMoveTween moveTween;
    public SimpleTween.RotateTween rotateTween;
    public SimpleTween.CurvedTween curvedTween;

    void Update()
    {
        if(moveTween != null && rotateTween!=null  && curvedTween != null)
        {
            moveTween.Update();
            rotateTween.Update();
            curvedTween.Update();
        }
    }
}
