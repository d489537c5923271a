/*
 * Moves a child point to random spots on the liquid surface inside a container and reports its
 * world position through onChangePos. Awake caches the components and creates the child. Update
 * starts a new DOTween move whenever the liquid level or rotation changes, or when the previous
 * move has ended. Each destination is a centre on the surface plus a random horizontal offset. The
 * offset is found by raycasting against the collider and kept radis away from the wall.
 */
using UnityEngine;
using LiquidVolumeFX;
using DG.Tweening;

namespace VLabGeneralAbility
{
public class WaterLevelMoveEffect : MonoBehaviour
{
    private MeshFilter meshFilter;
    private Collider collider;
    private LiquidVolume lq;
    /// <summary>
    /// Invoked on every tween update with the point's world position, its y pinned to the
    /// destination's height.
    /// </summary>
    public CommonEvent<Vector3> onChangePos = new CommonEvent<Vector3>();

    /// <summary>
    /// Inset from the collider wall, in world units.
    /// </summary>
    public float radis = 0.005f;

    private GameObject moveObj;
    /// <summary>
    /// True only while a tween runs; when it is false, Update starts another move even if nothing
    /// changed, so the point keeps wandering.
    /// </summary>
    private bool running = false;

    /// <summary>
    /// The level the current move was planned for; CaculateDestination reads it.
    /// </summary>
    private float moveLevel = 0f;

    private Vector3? center;
    private Quaternion moveRotation;

    void Awake()
    {
        meshFilter = GetComponent<MeshFilter>();
        collider = GetComponent<Collider>();
        lq = GetComponent<LiquidVolume>();

        if (null == collider || null == meshFilter || null == lq)
        {
            Debug.LogWarning("WaterLevelMoveEffect, init fail, no found require component");
        }

        if (null == moveObj)
        {
            moveObj = new GameObject();
            moveObj.transform.parent = transform;

            //默认的点
            Vector3? dest = CaculateDestination();
            if (!dest.HasValue)
            {
                Debug.LogWarning("WaterLevelMoveEffect, CaculateDestination fail");
                moveObj.transform.localPosition = Vector3.zero;
            }
            else
            {
                moveObj.transform.localPosition = transform.InverseTransformPoint(dest.Value);
            }

        }

        moveLevel = lq.level;
        moveRotation = transform.rotation;
    }

    void Update()
    {
        if (null == collider || null == meshFilter)
        {
            return;
        }

        float targetWaterLevel = lq.level;
        Quaternion r = transform.rotation;
        // A frame is skipped only while a move is running and neither the level nor the rotation
        // has changed.
        if (running && targetWaterLevel == moveLevel && r == moveRotation)
        {
            return;
        }

        moveLevel = targetWaterLevel;
        moveRotation = r;

        DoMoving();
    }

    void OnDestroy()
    {
        if (null != moveObj){
            moveObj.transform.DOKill();
        }
    }

    private void DoMoving()
    {
        // Any running tween is stopped before a new destination is planned.
        moveObj.transform.DOKill();
        running = false;

        Vector3? dest = CaculateDestination();
        if (!dest.HasValue)
        {
            return;
        }

        Vector3 localDest = transform.InverseTransformPoint(dest.Value);
        float speed = 0.8f;// m/s
        running = true;
        // The duration comes from the distance at 0.8 units per second; a target 0.4 away takes
        // 0.5 seconds.
        float time = Vector3.Distance(localDest, moveObj.transform.localPosition) / speed;


        moveObj.transform.DOLocalMove(localDest, time).OnComplete(() =>{
            running = false;
        }).OnUpdate(()=>{
            Vector3 vec = moveObj.transform.position;
            vec.y = dest.Value.y;//消除滚轮时的晃动
            onChangePos.Invoke(vec);
        }).SetEase(Ease.Linear);
    }

    private Vector3? CaculateDestination()
    {
        // Below 1% fill there is no destination; running stays false, so Update tries again each
        // frame.
        if (moveLevel <= 0.01)
        {
            return null;
        }

        Vector3? result = null;

        //计算中心点
        //bottom是为了消除旋转
        Vector3 center = CaculateCenter();
        Vector3 dirXZ = RandDirection();

        //根据中心点，找到一个XZ平面上的随机方向,从中心点进行射线测试
        Ray r = new Ray(center, dirXZ);
        // Back faces are made hittable for this one raycast, so a ray leaving the centre can hit
        // faces that point away from it. The global setting is turned off again afterwards.
        Physics.queriesHitBackfaces = true;
        RaycastHit info;
        if (collider.Raycast(r, out info, 1000))
        {
            //计算随机距离，在中心与圆形边界之间

            if (Vector3.Distance(center, info.point) > radis)
            {
                // For a hit 0.05 from the centre and radis 0.005, the end point moves to 0.045. A
                // hit within radis collapses to the centre, so the result is the centre itself.
                info.point -= dirXZ.normalized * radis;
            }
            else
            {
                info.point = center;
            }
            float f = Random.Range(0f, 1f);
            result = Vector3.Lerp(center, info.point, f);
        }

        Physics.queriesHitBackfaces = false;
        this.center = center;
        return result;
    }

    private Vector3 CaculateCenter()
    {
        // Top and bottom mesh vertices along world up, converted to world space.
        Vector3[] dirVerts = GetMeshTopBottomVertexs(meshFilter.sharedMesh, collider.transform.InverseTransformDirection(Vector3.up));
        Vector3 topVert = collider.transform.TransformPoint(dirVerts[0]);
        Vector3 bottomVert = collider.transform.TransformPoint(dirVerts[1]);

        //计算中心点
        Vector3 dest = Vector3.Lerp(bottomVert, topVert, moveLevel);
        Plane p = new Plane(Vector3.up, dest);
        // The ray from the bottom vertex through the collider's pivot meets the horizontal plane
        // at the liquid height, so the centre follows the container's axis when it is tilted.
        Ray centerRay = new Ray(bottomVert, collider.transform.position - bottomVert);
        Vector3 center = RayPointOnPlane(p, centerRay);
        return center;
    }
    //寻找XZ平面上的随机方向
    private Vector3 RandDirection()
    {
        // A uniform angle in radians gives a unit vector in the XZ plane.
        float angle = Random.Range(0, 2 * Mathf.PI);
        float x = Mathf.Cos(angle);
        float z = Mathf.Sin(angle);
        return new Vector3(x, 0, z);
    }

    /// <summary>
    /// Returns the top vertex first and the bottom vertex second, measured by signed distance along
    /// up.
    /// </summary>
    private Vector3[] GetMeshTopBottomVertexs(Mesh mesh, Vector3 up)
    {
        Plane p = new Plane(up, Vector3.zero);
        Vector3[] vertices = mesh.vertices;

        Vector3 topVert = Vector3.zero;
        Vector3 bottomVert = Vector3.zero;
        float maxDistance = float.NegativeInfinity;
        float minDistance = float.PositiveInfinity;
        for (int i = 0; i < vertices.Length; ++i)
        {
            float d = p.GetDistanceToPoint(vertices[i]);
            if (d > maxDistance)
            {
                maxDistance = d;
                topVert = vertices[i];
            }

            if (d < minDistance)
            {
                minDistance = d;
                bottomVert = vertices[i];
            }
        }

        return new Vector3[] { topVert, bottomVert };
    }

    /// 射线与平面交点
    private Vector3 RayPointOnPlane(Plane plane, Ray ray)
    {
        float ray_origin_dot = Vector3.Dot(plane.normal, ray.origin);
        float plane_d = -plane.distance;
        // Unity's Plane satisfies dot(normal, p) + distance = 0. For a plane at y = 2 and a ray
        // from the origin along (0, 0.707, 0.707), t is 2.83 and the hit is (0, 2, 2). A ray
        // parallel to the plane divides by zero.
        float t = (plane_d - ray_origin_dot) / Vector3.Dot(plane.normal, ray.direction);
        Vector3 dest = ray.origin + ray.direction * t;
        return dest;
    }
}
}
