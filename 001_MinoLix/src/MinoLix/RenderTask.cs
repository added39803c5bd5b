/*
 * Describes a render job: per-engine settings, scene statistics, camera type and position, image
 * paths and a room name. The constructor always creates the scene and camera info but only the
 * settings object that matches the chosen engine, so Hray or Vray stays null for the other engine
 * or for any other value. GenThumbnailImage captures the current camera to a uniquely named JPEG
 * in the rendering-task cache and records its path.
 */
using System;
using UnityEngine;
using System.IO;
using MinoLix.Tool;
using MinoLix.Game;
using MinoLix.CameraMgr;

namespace MinoLix
{
    public class HrayInfo
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int MaxItration { get; set; }
        public int IndirectLightingBounces { get; set; }
    }

    public class VrayInfo
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class SceneInfo
    {
        public string File { get; set; }
        public int TriCount { get; set; }
        public int VertexCount { get; set; }
        public int MaterialsCount { get; set; }
        public int AreaLightCount { get; set; }
        public int DirectionalLightCount { get; set; }
        public int SpotLightCount { get; set; }
        public int PointLightCount { get; set; }
    }

    public class CameraInfo
    {
        public ECameraType Type { get; set; }
        public Vector3 Position { set; get; }
    }

    public class RenderTask
    {
        /// <summary>
        /// Starts at (-1, -1) until Vect2Pixels is set.
        /// </summary>
        private Vector2 m_vect2 = new Vector2(-1f, -1f);
        public RenderTask(ERenderEngine engine)
        {
            Scene = new SceneInfo();
            Camera = new CameraInfo();
            switch (engine)
            {
                case ERenderEngine.HRAY:
                    Hray = new HrayInfo();
                    break;
                case ERenderEngine.VRAY:
                    Vray = new VrayInfo();
                    break;
            }

            Engine = engine;
        }

        public HrayInfo Hray { get; private set; }
        public VrayInfo Vray { get; private set; }
        public CameraInfo Camera { get; private set; }
        public SceneInfo Scene { get; private set; }
        public ERenderEngine Engine { get; private set; }
        public int Level { get; set; }

        string _thumbnailImg;
        public string ThumbnailImg
        {
            get{ return _thumbnailImg; }
            set{ _thumbnailImg = value; }
        }

        private string _housePreviewImg;
        public string HousePreviewImg
        {
            get { return _housePreviewImg; }
            set { _housePreviewImg = value; }
        }

        public Vector2 Vect2Pixels
        {
            set { m_vect2 = value; }
            get { return m_vect2; }
        }

        public string RoomName { get; set; }
    
        public bool GenThumbnailImage(int width,int height)
        {
            // A new GUID on each call keeps screenshots from overwriting each other in the cache.
            string screenshot = Path.Combine(Sington<UserHelper>.Instance().GetRenderingTaskCache(), Guid.NewGuid().ToString() + ".jpg");
            if (!GameClient.TakeScreenShot(Sington<CameraManager>.Instance().GetCamera(), screenshot, width, height, null))
            {
                return false;
            }

            // This check covers a reported success that left no file. ThumbnailImg changes only
            // when the file exists, so a failed call keeps the previous path.
            if (File.Exists(screenshot))
            {
                ThumbnailImg = screenshot;

                return true;
            }

            return false;
        }
    }
}
