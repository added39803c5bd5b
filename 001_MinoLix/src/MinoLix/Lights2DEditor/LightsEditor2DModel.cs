/*
 * Keeps the view state of the 2D lights editor: the pixel origin, the grid size in meters, a
 * pixels-per-meter base and a zoom factor, the edited room index and the last clicked room.
 * Changing the zoom or the origin calls PostChanged so observers redraw, while the room setters
 * store their values without notifying anyone.
 */
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Game;

namespace MinoLix.Lights2DEditor {
    class LightsEditor2DModel : UIModel {
        private const float MIN_PIXEL_SCALE = 0.1f;

        private Vector2 m_vCenter = Vector2.zero;
        private float m_fMeterPerGrid = 0.5f;
        private float m_fPixelPerMeter = DefaultProperty.PIXEL_PER_METER;
        private float m_fPixelScale = 1.0f;
        private int m_EditRoomIndex = -1;

        private Room m_ClickRoom = null;

        public float GetPixelPerGrid () {
            // Grid size in screen pixels is base × zoom × meters per grid; with a base of 100,
            // zoom 1.0 and 0.5 m per grid this gives 50 pixels per cell.
            return m_fPixelPerMeter * m_fPixelScale * m_fMeterPerGrid;
        }

        public Vector2 GetPixelOrigin () {
            return m_vCenter;
        }

        public int EditRoomIndex {
            get { return m_EditRoomIndex; }
            set { m_EditRoomIndex = value; }
        }

        public float GetPixelPerMeter () {
            return m_fPixelPerMeter * m_fPixelScale;
        }

        public float GetPixelScale () {
            return m_fPixelScale;
        }

        /// <summary>
        /// Zoom is changed by adding fScale rather than multiplying by it, so a negative fScale
        /// zooms out.
        /// </summary>
        public void ScalePixel ( float fScale ) {
            float fPixelScale = m_fPixelScale + fScale;
            // A new zoom that is negative, or that CGMath.IsZeroFloat flags with MIN_PIXEL_SCALE
            // as its second argument, is rejected, so the old scale stays and nothing is posted.
            if ( CGMath.IsZeroFloat ( fPixelScale, MIN_PIXEL_SCALE ) || fPixelScale < 0 ) {
                return;
            }
            m_fPixelScale = fPixelScale;
            PostChanged ();
        }

        public void SetCenter ( Vector2 vCenter ) {
            m_vCenter = vCenter;
            PostChanged ();
        }

        public void SetClickRoom ( Room room ) {
            m_ClickRoom = room;
        }

        public Room GetClickRoom () {
            return m_ClickRoom;
        }
    }
}
