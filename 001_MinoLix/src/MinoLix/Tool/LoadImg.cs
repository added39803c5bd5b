using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace MinoLix.Tool
{
    /// <summary>
    /// Receives a loaded image: its path, the texture (null when the file is missing or not an
    /// image) and the caller's data.
    /// </summary>
    public delegate void OnTextureLoaded(string filePath, Texture2D texture, object userData);

    /// <summary>
    /// Loads image files into textures. LoadTexture keeps each texture by path and hands the kept
    /// one out again; ReloadTexture always reads the file anew (and keeps the new texture). The
    /// callback runs before the call returns.
    /// </summary>
    public class LoadImg : Sington<LoadImg>
    {
        private Dictionary<string, Texture2D> m_dicTextures = new Dictionary<string, Texture2D>();

        public void LoadTexture(string strPath, OnTextureLoaded callback, object userData = null)
        {
            Texture2D texture;
            if (!m_dicTextures.TryGetValue(strPath, out texture) || null == texture)
            {
                texture = Read(strPath);
            }
            if (null != callback)
            {
                callback(strPath, texture, userData);
            }
        }

        public void ReloadTexture(string strPath, OnTextureLoaded callback, object userData = null)
        {
            Texture2D texture = Read(strPath);
            if (null != callback)
            {
                callback(strPath, texture, userData);
            }
        }

        private Texture2D Read(string strPath)
        {
            if (string.IsNullOrEmpty(strPath) || !File.Exists(strPath))
            {
                Debug.LogWarning("[LoadImg] image file not found: " + strPath);
                return null;
            }
            Texture2D texture = new Texture2D(2, 2);
            if (!texture.LoadImage(File.ReadAllBytes(strPath)))
            {
                Debug.LogWarning("[LoadImg] not an image: " + strPath);
                return null;
            }
            m_dicTextures[strPath] = texture;
            return texture;
        }
    }
}
