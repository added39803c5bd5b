// Stand-in for the Unity engine: UnityEngine.Camera with real projection math (perspective and
// orthographic); Render draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A view of the scene: projection between world, viewport and screen.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        private Rect m_rect = new Rect(0f, 0f, 1f, 1f);
        private float m_fAspect = -1f;
        private Matrix4x4? m_projection;

        /// <summary>Viewport rect, normalized (0..1) in the render target.</summary>
        public Rect rect { get { return m_rect; } set { m_rect = value; } }

        private float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        private float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public Rect pixelRect
        {
            get { return new Rect(m_rect.x * TargetWidth, m_rect.y * TargetHeight, m_rect.width * TargetWidth, m_rect.height * TargetHeight); }
            set { m_rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight); }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }

        /// <summary>Width / height of the viewport unless set.</summary>
        public float aspect
        {
            get
            {
                if (m_fAspect > 0f) return m_fAspect;
                Rect pr = pixelRect;
                return pr.height > 0f ? pr.width / pr.height : 1f;
            }
            set { m_fAspect = value; }
        }

        /// <summary>World to camera space (camera looks down -Z there, as in Unity/OpenGL); scale ignored.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 camToWorld = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
                Matrix4x4 flipZ = Matrix4x4.identity;
                flipZ.m22 = -1f;
                return flipZ * camToWorld.inverse;
            }
        }

        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_projection.HasValue) return m_projection.Value;
                if (orthographic)
                {
                    float h = orthographicSize, w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set { m_projection = value; }
        }

        /// <summary>The main camera: the first enabled camera on an active object tagged MainCamera
        /// (the scene data tags the scene's game cameras); null when there is none, as in Unity.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        /// <summary>Viewport (0..1, z = distance in front of the camera) for a world point.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
            float w = clip.w != 0f ? clip.w : 1f;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -v.z);
        }

        /// <summary>Screen pixels (z = distance in front of the camera) for a world point.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 vp = WorldToViewportPoint(position);
            return ViewportToScreenPoint(vp);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect pr = pixelRect;
            return new Vector3(pr.x + position.x * pr.width, pr.y + position.y * pr.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect pr = pixelRect;
            return new Vector3((position.x - pr.x) / pr.width, (position.y - pr.y) / pr.height, position.z);
        }

        /// <summary>The camera-space point (looking down -Z) at viewport p, p.z in front of the camera.</summary>
        private Vector3 ViewportToCameraSpace(Vector3 p)
        {
            Matrix4x4 inv = projectionMatrix.inverse;
            float nx = p.x * 2f - 1f, ny = p.y * 2f - 1f;
            Vector3 near = inv.MultiplyPoint(new Vector3(nx, ny, -1f));
            Vector3 far = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
            Vector3 dir = far - near;
            if (Mathf.Abs(dir.z) < 1E-12f) return new Vector3(near.x, near.y, -p.z);
            float t = (-p.z - near.z) / dir.z;
            return near + dir * t;
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return cameraToWorldMatrix.MultiplyPoint3x4(ViewportToCameraSpace(position));
        }

        /// <summary>World point at screen pixel (x, y), position.z in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        /// <summary>Ray from the near plane through screen pixel (x, y).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position);
            Vector3 a = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 b = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane + 1f));
            return new Ray(a, b - a);
        }

        /// <summary>Drawing is not rebuilt: accepted, nothing is rendered.</summary>
        public void Render() { }
    }
}
