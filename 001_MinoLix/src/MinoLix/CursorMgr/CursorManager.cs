using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.CursorMgr
{
    /// <summary>
    /// The mouse cursor of the editors: SetCursorType picks a cursor (its image from
    /// Resources/Textures/Cursor/&lt;type&gt;, loaded once) and the hot spot anchor; ResetDefault goes
    /// back to the normal cursor. The image of a type is also drawn by views that paint the cursor
    /// themselves (GetCursorTexture).
    /// </summary>
    public class CursorManager : Sington<CursorManager>
    {
        private Dictionary<CursorType, Texture2D> m_dicTextures = new Dictionary<CursorType, Texture2D>();
        private CursorType m_eCurrentType = CursorType.Normal;
        private CursorTexturePos m_eCurrentPos = CursorTexturePos.Center;

        public CursorType GetCurrentType()
        {
            return m_eCurrentType;
        }

        public void SetCursorType(CursorType eType, CursorTexturePos ePos)
        {
            m_eCurrentType = eType;
            m_eCurrentPos = ePos;
        }

        public void ResetDefault()
        {
            SetCursorType(CursorType.Normal, CursorTexturePos.Center);
        }

        /// <summary>
        /// The image of a cursor type; null when none is shipped.
        /// </summary>
        public Texture2D GetCursorTexture(CursorType eType)
        {
            Texture2D texture;
            if (!m_dicTextures.TryGetValue(eType, out texture))
            {
                texture = Resources.Load<Texture2D>("Textures/Cursor/" + eType);
                m_dicTextures.Add(eType, texture);
            }
            return texture;
        }
    }
}
