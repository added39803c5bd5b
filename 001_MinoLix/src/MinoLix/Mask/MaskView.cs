/*
 * A mask view that takes in all input. Every mouse, scroll and key handler returns true without
 * doing anything else, so each event is reported as handled. Callers such as
 * RenderTaskPanelView.OnKeyUp treat true as handled and stop processing the event.
 */
using UnityEngine;
using MinoLix.Tool;
using MinoLix.UIMgr;
namespace MinoLix.Mask
{
    public class MaskView : ViewPresenter
    {
        public override bool OnLButtonDown(Vector3 pos)
        {
            return true;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            return true;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            return true;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            return true;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            return true;
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            return true;
        }

        /// <summary>
        /// Returns true for every pressed-key state, including moves with no button held.
        /// </summary>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            return true;
        }

        public override bool OnMouseScroll(float delta)
        {
            return true;
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            return true;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {

            return true;
        }
    }
}
