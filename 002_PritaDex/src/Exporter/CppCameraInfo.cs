using System;
using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// The render camera, in render space: position (centimeters), the U (left), V (up) and W
    /// (forward) axes, vertical field of view in degrees, the output size in pixels and the depth
    /// of field. Stereo360 is 1 for a stereo 360 shot.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CppCameraInfo
    {
        public FVector CameraPos;
        public FVector CameraU;
        public FVector CameraV;
        public FVector CameraW;
        public float FOV;
        public FVector2D ScreenSize;
        public float LensRadius;
        public float FocalDistance;
        public Byte Stereo360;

        public void SetCameraPos(FVector vPos) { CameraPos = vPos; }

        public void SetCameraU(FVector vU) { CameraU = vU; }

        public void SetCameraV(FVector vV) { CameraV = vV; }

        public void SetCameraW(FVector vW) { CameraW = vW; }

        public void SetFOV(float fFOV) { FOV = fFOV; }

        public void SetScreenSize(FVector2D vSize) { ScreenSize = vSize; }

        public void SetLensRadius(float fRadius) { LensRadius = fRadius; }

        public void SetFocalDistance(float fDistance) { FocalDistance = fDistance; }

        public void SetStereo360(byte nStereo360) { Stereo360 = nStereo360; }
    }
}
