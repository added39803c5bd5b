// Stand-in for the outside TextureScale script (a texture resize that Unity projects copy in):
// only the member the application calls, Point, written from its callers.
using UnityEngine;

/// <summary>
/// Resizes a texture in place by resampling its pixels.
/// </summary>
public class TextureScale
{
    /// <summary>
    /// Point (nearest-pixel) resampling of tex to newWidth x newHeight; the same size leaves the
    /// pixels as they are.
    /// </summary>
    public static void Point(Texture2D tex, int newWidth, int newHeight)
    {
        int nWidth = tex.width;
        int nHeight = tex.height;
        Color[] arrPixels = new Color[nWidth * nHeight];
        for (int y = 0; y < nHeight; y++)
        {
            for (int x = 0; x < nWidth; x++)
            {
                arrPixels[y * nWidth + x] = tex.GetPixel(x, y);
            }
        }
        tex.Resize(newWidth, newHeight);
        for (int y = 0; y < newHeight; y++)
        {
            for (int x = 0; x < newWidth; x++)
            {
                tex.SetPixel(x, y, arrPixels[(y * nHeight / newHeight) * nWidth + x * nWidth / newWidth]);
            }
        }
        tex.Apply();
    }
}
