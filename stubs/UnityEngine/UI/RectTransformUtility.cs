// Stand-in for Unity's RectTransformUtility (engine stand-in, UI half): screen points against UI
// rectangles, computed from the rectangles' real transforms.
namespace UnityEngine
{
    /// <summary>Screen points against UI rectangles.</summary>
    public static class RectTransformUtility
    {
        /// <summary>
        /// The screen point in the rectangle's local space. With no camera (an overlay canvas) the
        /// screen point is taken as a world point; with a camera the point's ray is cut with the
        /// rectangle's plane. Returns false when the ray runs parallel to that plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 worldPoint;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(worldPoint);
            return true;
        }

        /// <summary>True when the screen point falls inside the rectangle (overlay canvas).</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        /// <summary>True when the screen point, seen through the camera, falls inside the rectangle.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 localPoint;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out localPoint) && rect.rect.Contains(localPoint);
        }

        private static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            if (cam == null)
            {
                return true;
            }
            Ray ray = cam.ScreenPointToRay(screenPoint);
            Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
            float fDistance;
            if (!plane.Raycast(ray, out fDistance))
            {
                return false;
            }
            worldPoint = ray.GetPoint(fDistance);
            return true;
        }
    }
}
