/*
 * Adds and configures a BezierPipe component on a body object between two end transforms, then
 * forwards later mesh rebuilds to it.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 未介入虚拟时间
    /// </summary>
    public class BezierPipeCtrl : MonoBehaviour
    {

        private BezierPipe pipe = null;

        public void Init(Transform root, Transform bodyGoPath, Transform point1Path, Transform point2Path, Vector3 point1Dir, Vector3 point2Dir, float cornerScale, int cornerStep, int circleStep, float radius, bool isUpdate)
        {
            var body = bodyGoPath;
            var point1 = point1Path;
            var point2 = point2Path;

            // If any transform is missing, pipe stays null and UpdateMesh does nothing.
            if (root == null || body == null || point1 == null || point2 == null) return;

            // The root is detached and set to unit scale while the pipe initialises, so the mesh
            // is built without parent scaling. Its parent and scale are then restored.
            Transform tempParent = root.parent;
            Vector3 tempScale = root.localScale;
            root.SetParent(null);
            root.localScale = Vector3.one;
            pipe = body.gameObject.AddComponent<BezierPipe>();
            pipe.cornerScale = cornerScale;
            pipe.cornerStep = cornerStep;
            pipe.circleStep = circleStep;
            pipe.r = radius;
            // The first end's transform and direction go to the pipe's point2 fields and the
            // second's to point1, and each transform stays paired with its own direction.
            pipe.point2 = point1;
            pipe.point2Dir = point1Dir;
            pipe.point1 = point2;
            pipe.point1Dir = point2Dir;
            pipe.update = isUpdate;
            pipe.Init();
            root.SetParent(tempParent);
            root.localScale = tempScale;
        }

        public void UpdateMesh()
        {
            if (pipe != null)
            {
                pipe.UpdateMesh();
            }
        }

    }
}
