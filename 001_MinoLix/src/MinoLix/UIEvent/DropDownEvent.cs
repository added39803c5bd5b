/*
 * Gives a dropdown entry a hover look. On pointer enter, its text turns white and its toggle
 * background blue; on exit, both return to grey text on a light background. The colours are set
 * directly, with no state kept between events.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;

namespace MinoLix.UIEvent
{
    public class DropDownEvent : MonoBehaviour
    {
        Toggle tgl = null;
        Text text = null;

        Color32 txtNormalColor = new Color32(86, 86, 86, 255);
        Color32 txtHeightColor = new Color32(255, 255, 255, 255);
        Color32 bgNormalColor = new Color32(245, 245, 245, 255);
        Color32 bgHoverColor = new Color32(59, 94, 194, 255);

        void Start()
        {
            gameObject.AddComponent<UIEventListener>();
            // The Toggle and child Text are looked up once here, so OnEnter and OnExit depend on
            // both existing when Start runs.
            tgl = this.gameObject.GetComponent<Toggle>();
            text = this.gameObject.GetComponentInChildren<Text>();

            UIEventListener.Get(this.gameObject).onEnter = OnEnter;
            UIEventListener.Get(this.gameObject).onExit = OnExit;
        }

        void OnEnter(GameObject obj)
        {
            text.color = txtHeightColor;
            tgl.targetGraphic.color = bgHoverColor;
        }

        void OnExit(GameObject obj)
        {
            text.color = txtNormalColor;
            tgl.targetGraphic.color = bgNormalColor;
        }
    }
}
