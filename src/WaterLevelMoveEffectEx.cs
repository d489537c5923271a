/*
 * Moves a hidden helper object in straight lines to random points on a cylinder fitted inside a
 * LiquidVolume mesh's bounds, kept at or below the liquid surface, and reports each position
 * through onChangePos. Build must run after liquid is set, because Update uses the cached
 * transform, bounds, radius and last position. Each frame, a new move starts at 0.2 m/s when none
 * is running. If the liquid's transform has moved, the move is cancelled and the helper is shifted
 * by the same amount, so reported points follow the container. CaculateDestination works in the
 * liquid's local space, and DoMoving converts its result to world space.
 */
using DG.Tweening;
using LiquidVolumeFX;
using NDVLab;
using System;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabGeneralAbility
{
public class WaterLevelMoveEffectEx : MonoBehaviour
{
    public LiquidVolume liquid;
    public CommonEvent<Vector3> onChangePos = new CommonEvent<Vector3>();
    /// <summary>
    /// Pulls the cylinder radius inward from the mesh bounds.
    /// </summary>
    public float boundOffset = 0.015f;
    private Transform targetTrans;
    private Mesh mesh;
    private float radis;
    private Bounds bounds;
    private float waterLevel;
    bool running = false;
    private GameObject moveObj;
    private Vector3 pre_targetTrans;

    private void Awake()
    {
        // Created at this component's position and destroyed in OnDestroy.
        moveObj = new GameObject("MoveTempObj");
        moveObj.transform.position = transform.position;
    }

    void Update()
    {
        // Also stops all work after a failed Build, which clears liquid.
        if (null == liquid)
            return;

        {
            // A move is started before the movement check, so a container move detected in the
            // same frame cancels it; the next frame then starts a fresh one.
            if(!running)
                DoMoving();
            {
                if(targetTrans.position != pre_targetTrans)
                {
                    // Example: the liquid moves from (0, 1, 0) to (0.1, 1, 0), so the helper
                    // shifts by +0.1 on x and the new position is reported at once.
                    var pos = targetTrans.position - pre_targetTrans;
                    pre_targetTrans = targetTrans.position;

                    StopMoving();
                    moveObj.transform.position += pos;

                    Vector3 resultPos = moveObj.transform.position;
                    onChangePos.Invoke(resultPos);
                }
            }
        }
    }

    private void OnDestroy()
    {
        UnityEngine.Object.Destroy(moveObj);
    }

    public void Build()
    {
        if (null == liquid)
            return;

        {
            try
            {
                targetTrans = liquid.transform;
                mesh = targetTrans.GetComponent<MeshFilter>().sharedMesh;
                bounds = mesh.bounds;
                // Example: extents (0.05, 0.1, 0.04) with the default offset give min 0.04 − 0.015
                // = 0.025, and the result is clamped at 0.
                radis = Mathf.Min(bounds.extents.x, bounds.extents.z);
                radis = Mathf.Max(0f, radis - boundOffset);

                pre_targetTrans = targetTrans.position;
            }
            catch (Exception e)
            {
                Debug.LogWarning("WaterLevelMoveEffectEx, Rebuild fail, err = " + e.Message);
                // On failure the effect turns itself off by clearing liquid.
                liquid = null;
            }
        }
    }

    public void BuildLevel()
    {
        waterLevel = liquid.liquidSurfaceYPosition;
    }

    public Vector3? CaculateDestination()
    {
        // Builds the liquid surface as a plane in the liquid's local space: world up as the
        // normal, through the local image of world height liquidSurfaceYPosition.
        Vector3 normal = targetTrans.InverseTransformDirection(Vector3.up);
        Vector3 point = targetTrans.InverseTransformPoint(new Vector3(0, liquid.liquidSurfaceYPosition, 0));
        Vector3 randPoint = RandVectorOnCylinderBound(bounds, boundOffset);

        Plane plane = new Plane(normal, point);
        float dis = plane.GetDistanceToPoint(randPoint);
        // A distance of zero or less means the point is on or below the surface, and it is used
        // unchanged.
        if (dis <= 0)
            return randPoint;

        Ray ray = new Ray(randPoint, Vector3.down);

        float enter = 0f;
        // Raycast fails when the ray is parallel to the plane or meets it behind the start. The
        // result is then null, and DoMoving starts no move this frame.
        if (!plane.Raycast(ray, out enter))
        {
            return null;
        }

        // Points above the surface are dropped straight down in local space onto the surface.
        return ray.GetPoint(enter);
    }

    void StopMoving()
    {
        // Kills every tween on the helper's transform and clears running, so the next Update picks
        // a new target.
        moveObj.transform.DOKill();
        running = false;
    }
    void DoMoving()
    {
        StopMoving();

        Vector3? destination = CaculateDestination();
        if (!destination.HasValue)
            return;


        Vector3 tempPos = targetTrans.TransformPoint(destination.Value);
        running = true;

        // Duration is distance divided by 0.2 m/s; for example, 0.1 m takes 0.5 s.
        float duration = Vector3.Distance(tempPos, moveObj.transform.position) / 0.2f;//speed = 0.2m/s

        // OnUpdate reports each step of the move, and OnComplete clears running so Update can
        // start the next one.
        moveObj.transform.DOMove(tempPos, duration, false).SetEase(Ease.Linear).OnUpdate(() =>
        {
            Vector3 resultPos = moveObj.transform.position;
            onChangePos.Invoke(resultPos);

        }).OnComplete
        (() =>
        {
            running = false;
        });
    }

    Vector3 RandVectorInOne()
    {
        // Each component is drawn uniformly from [-1, 1].
        return new Vector3(
            UnityEngine.Random.Range(-1f, 1f),
            UnityEngine.Random.Range(-1f, 1f),
            UnityEngine.Random.Range(-1f, 1f)
            );
    }

    Vector3 RandVectorInBound(Bounds bounds)
    {
        var randVec = RandVectorInOne();
        // Scales the unit box by the radius horizontally and by half the bounds height vertically,
        // around the bounds center.
        return bounds.center + new Vector3(
            radis * randVec.x,
            bounds.extents.y * randVec.y,
            radis * randVec.z
            );
    }

    Vector3 RandVectorOnCylinderBound(Bounds bounds, float offset)
    {
        // Only the angle and height are random, so the point always lies on the cylinder wall at
        // distance radis from the center axis. Example: with radis 0.025 and angle 90°, the point
        // is center + (0.025, y, 0).
        float angle = UnityEngine.Random.Range(0f, 360f);
        float radians = angle * Mathf.Deg2Rad;

        float radis_copy = radis;
        float sinTheta = Mathf.Sin(radians);
        float cosTheta = Mathf.Cos(radians);

        float x = radis_copy * cosTheta;
        float z = radis_copy * sinTheta;

        // Height is uniform across the full y extent of the bounds, so points above the surface
        // are common and CaculateDestination lowers them.
        float y = UnityEngine.Random.Range(-bounds.extents.y, bounds.extents.y);
        return bounds.center + new Vector3(z, y, x);
    }

    Vector3[] GetMeshTopBottomVertexs(Transform transform, Mesh mesh)
    {
        // Measures signed distance along local up through the mesh origin; the result is {highest
        // vertex, lowest vertex}, both zero for an empty mesh.
        Vector3 normal = targetTrans.InverseTransformDirection(Vector3.up);
        Plane plane = new Plane(normal, Vector3.zero);

        Vector3[] vertexs = mesh.vertices;
        Vector3 topVertex = Vector3.zero;
        Vector3 bottomVertex = Vector3.zero;

        float topDis = float.NegativeInfinity;
        float bottomDis = float.PositiveInfinity;

        for (int i = 0; i < vertexs.Length; ++i)
        {
            var dis = plane.GetDistanceToPoint(vertexs[i]);

            if (dis > topDis)
            {
                topDis = dis;
                topVertex = vertexs[i];
            }
            if (dis < bottomDis)
            {
                bottomDis = dis;
                bottomVertex = vertexs[i];
            }
        }

        return new Vector3[] { topVertex, bottomVertex };
    }
}
}
