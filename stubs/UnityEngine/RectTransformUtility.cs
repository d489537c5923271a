// Stand-in for UnityEngine.RectTransformUtility: where a screen point falls on a UI rectangle's plane.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// The point in the rectangle's local space under the screen point: without a camera (a screen space
        /// overlay canvas) the point's pixels are world units, seen straight along z; false if the rectangle's
        /// plane is edge-on to the view.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            Ray ray = cam != null ? cam.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0f)) : new Ray(new Vector3(screenPoint.x, screenPoint.y, 0f), Vector3.forward);
            localPoint = Vector2.zero;
            if (Mathf.Approximately(Vector3.Dot(ray.direction, plane.normal), 0f))
                return false;
            float along = -plane.GetDistanceToPoint(ray.origin) / Vector3.Dot(ray.direction, plane.normal);
            Vector3 local = rect.InverseTransformPoint(ray.GetPoint(along));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
