/*
 * Registers a 2D controller and a top-view controller, each on its own orthographic camera, and
 * switches the manager between them. Checks which controller is enabled and current. Also checks
 * that the top view's size grows by 0.5 on Back and bottoms out at 1.5 after repeated Forward
 * moves.
 */
using MinoLix.CameraMgr;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Edit3D
{
    /// <summary>
    /// Switching cameras enables the chosen controller's camera and disables the others, and the
    /// top view zooms on Forward/Back down to its smallest size.
    /// </summary>
    public class CameraManagerTests
    {
        private static GameObject NewCamera(string strName, float fSize)
        {
            GameObject obj = new GameObject(strName);
            Camera cam = obj.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = fSize;
            return obj;
        }

        [Fact]
        public void SwitchesCamerasAndTopViewZooms()
        {
            // The new objects are not kept. The test later reaches them only through the manager
            // by their state.
            new TwoDCamera(NewCamera("TwoD", 5f), CameraState.TwoDView);
            new TopViewCamera(NewCamera("TopView", 3f), CameraState.TopView);
            CameraManager mgr = Sington<CameraManager>.Instance();

            mgr.SwitchCamera(CameraState.TopView);
            Assert.Equal(CameraState.TopView, mgr.GetCurrentCameraState());
            Assert.True(mgr.GetCtrl(CameraState.TopView).IsEnabled());
            Assert.False(mgr.GetCtrl(CameraState.TwoDView).IsEnabled());

            TopViewCamera top = (TopViewCamera)mgr.Current;
            float fStart = top.GetCamera().orthographicSize;
            top.CameraPositionMove(CameraMoveState.Back);
            // Starting from 3, one Back step gives 3.5.
            Assert.Equal(fStart + 0.5f, top.GetCamera().orthographicSize, 4);
            // Twenty Forward steps are more than enough to reach the smallest size, which the size
            // then holds.
            for (int i = 0; i < 20; ++i)
            {
                top.CameraPositionMove(CameraMoveState.Forward);
            }
            Assert.Equal(1.5f, top.GetCamera().orthographicSize, 4);

            // Switching back to the 2D view must disable the top view and make the 2D controller
            // current.
            mgr.SwitchCamera(CameraState.TwoDView);
            Assert.False(mgr.GetCtrl(CameraState.TopView).IsEnabled());
            Assert.Same(mgr.GetCtrl(CameraState.TwoDView), mgr.Current);
        }
    }
}
