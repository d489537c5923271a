/*
 * Turns this object about a chosen axis in world space by an amount taken from each drag's
 * movement across the screen, as seen from the main camera.
 */
using UnityEngine;
using RalvoRo.LabFramework;

using UnityEngine.EventSystems;

namespace VLabGeneralAbility
{
    public class SlideRotate : MonoBehaviour, IDragHandler, UnityEngine.EventSystems.IEventSystemHandler
    {
        public VLabGeneralAbility.Constant.AxisType normalAxisType = VLabGeneralAbility.Constant.AxisType.Y;
        /// <summary>
        /// Scales the dot product into degrees. The cross product below is not normalised, so the
        /// turn per drag also grows with the camera's distance from the object.
        /// </summary>
        public float intensity = 100;
        ////  拖动控制

        public void OnDrag(PointerEventData eventData)
        {
            Vector3 diretion = DragDirection(eventData);

            Vector3 tangentWorldNormal = Util.Math.Axis2WorldDirection(normalAxisType, transform);
            Vector3 camDirection = EyeDirection();
            // This vector is perpendicular to both the rotation axis and the line of sight.
            // Dragging along it gives positive rotation, and dragging across it gives none.
            Vector3 crossAxis = Vector3.Cross(tangentWorldNormal, camDirection);
            float dot = Vector3.Dot(crossAxis, diretion);
            float angle = dot * intensity;
            transform.Rotate(tangentWorldNormal, angle, Space.World);
        }      

        Vector3 Vector2ToVector3(Vector2 point, float z)
        {
            return new Vector3(point.x, point.y, z);
        }

        Vector3 DragDirection(PointerEventData eventData)
        {
            // Maps the previous and current pointer positions onto the near clip plane, so the
            // drag becomes a small world-space vector.
            Vector2 oldPoint = eventData.position - eventData.delta;
            Vector3 newWorldPoint = Camera.main.ScreenToWorldPoint(Vector2ToVector3(eventData.position, Camera.main.nearClipPlane));
            Vector3 oldWorldPoint = Camera.main.ScreenToWorldPoint(Vector2ToVector3(oldPoint, Camera.main.nearClipPlane));
            return newWorldPoint - oldWorldPoint;
        }

        Vector3 EyeDirection()
        {
            return Camera.main.transform.position - transform.position;
        }
    }
}
