/*
 * Holds the state of an image import: the texture and the temporary path it was loaded from, plus
 * a pixels-per-meter scale that defaults to 100, with setters and getters that store and return
 * these values as given.
 */
using MinoLix.UIMgr;
using UnityEngine;
using MinoLix.Game.HouseManager;

namespace MinoLix.ImportImage
{
    public class ImportImageModel : UIModel
    {
        private Texture2D m_RawTexture;
        private string m_strTempImgPath = "";
        float m_fPixelPerMeter = 100f;

        public void SetTexture(string strPath, Texture2D tex)
        {
            m_strTempImgPath = strPath;
            m_RawTexture = tex;
        }

        public void SetPixelPerMeter(float fPixelPerMeter)
        {
            m_fPixelPerMeter = fPixelPerMeter;
        }

        public Texture2D GetTexture()
        {
            return m_RawTexture;
        }

        public string GetImagePath()
        {
            // Does not return the stored temporary path; it builds the default floor image path
            // from the House singleton's current floor index.
            return House.GetDefaultFloorImagePath(Sington<House>.Instance().GetCurrentFloorIndex());
        }

        public string GetTempImagePath () {
            return m_strTempImgPath;
        }

        public float GetPixelPerMeter()
        {
            return m_fPixelPerMeter;
        }
    }
}
