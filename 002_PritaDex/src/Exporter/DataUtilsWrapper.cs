using UnityEngine;

namespace PritaDex.Exporter
{
    /// <summary>
    /// Conversions between the engine's space and the renderer's.
    /// </summary>
    public static class DataUtilsWrapper
    {
        /// <summary>
        /// Engine space (left-handed, Y up, Z forward) to render space (right-handed, Z up, Y
        /// forward): swaps Y and Z. Units stay as they are; callers scale meters to centimeters.
        /// </summary>
        public static readonly Matrix4x4 RENDER_MATRIX = new Matrix4x4(
            new Vector4(1, 0, 0, 0),
            new Vector4(0, 0, 1, 0),
            new Vector4(0, 1, 0, 0),
            new Vector4(0, 0, 0, 1));

        /// <summary>
        /// A point in render space, in centimeters.
        /// </summary>
        internal static FVector ToRenderPoint(Vector3 vPoint)
        {
            return new FVector(RENDER_MATRIX.MultiplyPoint3x4(vPoint) * 100);
        }

        /// <summary>
        /// A direction in render space (not scaled).
        /// </summary>
        internal static FVector ToRenderVector(Vector3 vDirection)
        {
            return new FVector(RENDER_MATRIX.MultiplyVector(vDirection));
        }
    }
}
