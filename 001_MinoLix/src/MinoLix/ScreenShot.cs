/*
 * Renders a camera and saves the result as a JPEG file. The private TakeOriginal renders the
 * camera and reads its target texture. TakeWithSize points the camera at a temporary render
 * texture of the requested size for one capture and then restores it. The public TakeOriginal
 * turns any exception into false.
 */
using System;
using System.IO;
using UnityEngine;

namespace MinoLix
{
    public static class ScreenShot
    {
        private static bool TakeOriginal(Camera camera, out byte[] colorDatas)
        {
            // Rendering explicitly first makes the pixels read below reflect the current state,
            // not the last frame.
            camera.Render();

            //激活屏幕截帧的RenderTexture
            RenderTexture oriRenderTexture = RenderTexture.active;
            RenderTexture.active = camera.targetTexture;

            //新建一个和相机渲染一致大小的2D贴图 读取屏幕像素数据
            Texture2D screenShot = new Texture2D(
                camera.pixelWidth,
                camera.pixelHeight,
                TextureFormat.RGB24,
                false,
                false
            );

            // ReadPixels copies from RenderTexture.active. Here that is the camera's target, or
            // the screen when the target is null.
            screenShot.ReadPixels(
                new Rect(0, 0, camera.pixelWidth, camera.pixelHeight),
                0,
                0
            );

            screenShot.Apply();

            //恢复渲染状态
            RenderTexture.active = oriRenderTexture;

            colorDatas = screenShot.EncodeToJPG();

            // Destroys the temporary texture; only the encoded bytes are kept.
            UnityEngine.Object.Destroy(screenShot);
            return colorDatas != null;
        }

        //按照相机原来大小截屏
        public static bool TakeOriginal(Camera camera, string filePath)
        {
            try
            {
                byte[] colorDatas = null;
                if (TakeOriginal(camera, out colorDatas))
                    File.WriteAllBytes(filePath, colorDatas);
            }

            catch (Exception e)
            {
                Debug.LogWarning("[ScreenShot.TakeOriginal] fails : " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Widths or heights below 1 throw before any render state is changed.
        /// </summary>
        public static bool TakeWithSize(Camera camera, int nWidth, int nHeight, string filePath)
        {
            if (nWidth < 1 || nHeight < 1)
                throw new ArgumentException("视口大小不合法");

            //激活渲染状态
            RenderTexture oriRenderTexture = camera.targetTexture;
            // While this texture is the target, camera.pixelWidth and pixelHeight follow its size,
            // scaled by the camera's viewport rect. The capture therefore uses the requested
            // dimensions.
            RenderTexture tempRenderTexture = RenderTexture.GetTemporary(nWidth, nHeight, 24);
            camera.targetTexture = tempRenderTexture;
            bool bRet = TakeOriginal(camera, filePath);
            // The original target is restored before the temporary texture is released, so the
            // camera never points at a released texture.
            camera.targetTexture = oriRenderTexture;
            RenderTexture.ReleaseTemporary(tempRenderTexture);

            return bRet;
        }
    }
}
