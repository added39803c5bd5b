/*
 * Changes the shared cursor while the pointer is over this UI element. Entering applies the
 * configured type and anchor, and leaving restores the normal centered cursor unless RecoverOnExit
 * is off.
 */
using UnityEngine;
using MinoLix.CursorMgr;
using UnityEngine.EventSystems;
using MinoLix.Game.Interaction;
namespace MinoLix
{
    public class EmHoverCursor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public CursorType cursorType;
        public CursorTexturePos cursorPos;
        public bool RecoverOnExit = true;

        public void OnPointerEnter(PointerEventData eventData)
        {
            Sington<CursorManager>.Instance().SetCursorType(cursorType,cursorPos);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (RecoverOnExit)
                Sington<CursorManager>.Instance().SetCursorType(CursorType.Normal, CursorTexturePos.Center);
        }
    }
}
