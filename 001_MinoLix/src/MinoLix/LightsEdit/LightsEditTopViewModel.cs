/*
 * Holds view state for a top-down lights editor, a pixel origin and a zoom scale, and derives the
 * pixel sizes of meters and grid cells from them; ScalePixel and SetCenter call PostChanged after
 * each accepted update.
 */
namespace MinoLix.LightsEdit {
    using MinoLix.Game;
    using MinoLix.UIMgr;
    using UnityEngine;
    
    
    internal class LightsEditTopViewModel : UIModel {
        private const float MIN_PIXEL_SCALE = 0.1f;

        public float GetPixelPerGrid() {
            // With scale 1 and 0.5 meters per grid, a grid cell spans half of
            // DefaultProperty.PIXEL_PER_METER in pixels.
            return (this.m_fPixelPerMeter * this.m_fPixelScale * this.m_fMeterPerGrid);
        }
        
        public Vector2 GetPixelOrigin() {
            return this.m_vCenter;
        }
        
        public int EditRoomIndex {
            get {
                return this.m_EditRoomIndex;
            }
            set {
                this.m_EditRoomIndex = value;
            }
        }

        public float GetPixelPerMeter() {
            return (this.m_fPixelPerMeter * this.m_fPixelScale);
        }

        public float GetPixelScale() {
            return (this.m_fPixelScale);
        }
        
        public void ScalePixel(float fScale) {
            float fScaleTemp = this.m_fPixelScale + fScale;
            // A sum that IsZeroFloat flags against MIN_PIXEL_SCALE, or a negative sum, is dropped
            // with no change and no notification.
            if(CGMath.IsZeroFloat(fScaleTemp, MIN_PIXEL_SCALE) || 0 > fScaleTemp)
                return;
            this.m_fPixelScale = fScaleTemp;
            this.PostChanged();
        }
        
        public void SetCenter(Vector2 vCenter) {
            this.m_vCenter = vCenter;
            this.PostChanged();
        }
        
        private Vector2 m_vCenter = Vector2.zero;
        
        private float m_fMeterPerGrid = 0.5f;
        
        private float m_fPixelPerMeter = DefaultProperty.PIXEL_PER_METER;
        
        private float m_fPixelScale = 1f;
        
        /// <summary>
        /// Starts at -1 until EditRoomIndex is set.
        /// </summary>
        private int m_EditRoomIndex = -1;
    }
}
