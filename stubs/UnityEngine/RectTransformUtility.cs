// Stand-in for UnityEngine.RectTransformUtility: where a screen point falls in a RectTransform's plane.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// The screen point in the rect's own space, through the camera's ray; with no camera (an overlay canvas,
        /// laid out in pixels) the ray runs along +z from in front of the screen. False if it misses the plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            var screen = new Vector3(screenPoint.x, screenPoint.y, 0f);
            Ray ray = cam != null ? cam.ScreenPointToRay(screen) : new Ray(screen + Vector3.back * 100f, Vector3.forward);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            if (!plane.Raycast(ray, out float enter)) return false;
            localPoint = rect.InverseTransformPoint(ray.GetPoint(enter));
            return true;
        }
    }
}
