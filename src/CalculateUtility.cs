/*
 * Stateless geometry helpers for Unity vectors: plane normals from three points, where a line
 * meets a plane, which side of a 2D line a point lies on, distances, tolerance tests for floats,
 * angles and vectors, wrapping angles into [-180, 180], and whether a turn about an axis is
 * clockwise. The clockwise tests rest on InLineUpSide, and the closeness tests rest on
 * IsApproaching. The class has no fields, so its methods can be called in any order.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class CalculateUtility
    {
        /// <summary>
        /// 计算通过三点确定平面的法向量
        /// </summary>
        /// <param name="transCenter"></param>
        /// <param name="trans1"></param>
        /// <param name="trans2"></param>
        /// <returns>任一参数为空或三点共线时返回零向量</returns>
        public static Vector3 Calculate3PointsPlaneNormal(Transform transCenter, Transform trans1, Transform trans2)
        {
            // Any missing transform short-circuits to Vector3.zero, the same value that three
            // collinear points produce.
            if (null == trans1 || null == trans2 || null == transCenter)
            {
                return Vector3.zero;
            }
            return Calculate3PointsPlaneNormal(transCenter.position, trans1.position, trans2.position);
        }

        public static Vector3 Calculate3PointsPlaneNormal(Vector3 centerVector3, Vector3 trans1Vector3, Vector3 trans2Vector3)
        {
            // The result is not normalized: its length is twice the triangle's area, and its sign
            // depends on point order. For center (0,0,0), trans1 (1,0,0) and trans2 (0,0,1), the
            // edges are (-1,0,0) and (0,0,-1) and the cross product is (0,-1,0). Swapping trans1
            // and trans2 gives (0,1,0).
            Vector3 vec_start = centerVector3 - trans1Vector3;
            Vector3 vec_end = centerVector3 - trans2Vector3;
            return Vector3.Cross(vec_start, vec_end);
        }

        /// <summary>
        /// 计算射线与平面交点
        /// </summary>
        /// <param name="point">射线的某点</param>
        /// <param name="direct">射线的方向</param>
        /// <param name="planeNormal">目标平面的法向量</param>
        /// <param name="planePoint">目标平面的某个点</param>
        /// <returns></returns>
        public static Vector3 CalculateIntersectionOfLineAndPlane(Vector3 point, Vector3 direct, Vector3 planeNormal, Vector3 planePoint)
        {
            // d is measured in lengths of direct, so it scales direct itself. If direct is
            // parallel to the plane the divisor is zero and the result holds infinities or NaN.
            float d = Vector3.Dot(planePoint - point, planeNormal) / Vector3.Dot(direct, planeNormal);
            // The line extends both ways, so d can be negative and the point can lie behind point.
            // Example: point (0,5,0), direct (0,-1,0) and plane normal (0,1,0) through the origin
            // give d = -5 / -1 = 5 and the result (0,0,0).
            return d * direct + point;
        }

        /// <summary>
        /// 检测2d空间中两点位于直线的同一侧
        /// </summary>
        /// <param name="a">线性方程的系数</param>
        /// <param name="b">线性方程的系数</param>
        /// <param name="c">线性方程的系数</param>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static bool InSameSideOfLineByXZ(float a, float b, float c, Vector3 point1, Vector3 point2)
        {
            // Evaluates a*x + b*z + c for each point, reading the line in the XZ plane and
            // ignoring y. A matching sign means the same side, and a point on the line (value 0)
            // counts as on the same side as any point. Example: the line x = 2 is a=1, b=0, c=-2;
            // points with x 1 and 3 give -1 and 1, the product is -1, so the result is false.
            return (a * point1.x + b * point1.z + c) * (a * point2.x + b * point2.z + c) >= 0;
        }

        /// <summary>
        /// 计算2d空间中两点的距离
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static float TwoPointsDistanceIn2D(Vector2 point1, Vector2 point2)
        {
            Vector2 middle = point2 - point1;
            return Mathf.Sqrt(middle.x * middle.x + middle.y * middle.y);
        }

        /// <summary>
        /// 计算3d空间中两点的距离
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static float TwoPointsDistanceIn3D(Vector3 point1, Vector3 point2)
        {
            Vector3 middle = point2 - point1;
            // This is the Euclidean length of the difference; for (0,0,0) and (1,2,2) it is
            // sqrt(9) = 3.
            return Mathf.Sqrt(middle.x * middle.x + middle.y * middle.y + middle.z * middle.z);
        }

        /// <summary>
        /// 值测试值是否接近目标值
        /// </summary>
        /// <param name="testvalue">测试值</param>
        /// <param name="refer">目标值</param>
        /// <param name="percision">接近范围</param>
        /// <returns></returns>
        public static bool IsApproaching(float testvalue, float refer, float percision = 0.01f)
        {
            // The bound is inclusive: with the default tolerance, 1.005 counts as near 1 and 1.02
            // does not.
            return Mathf.Abs(testvalue - refer) <= percision;
        }

        /// <summary>
        /// 检查testAngle是否接近approachingAngle
        /// </summary>
        /// <param name="testAngle"></param>
        /// <param name="approachingAngle"></param>
        /// <param name="percision"></param>
        /// <returns></returns>
        public static bool IsApproachingAngle(float testAngle, float approachingAngle, float percision = 0.01f)
        {
            // A target of exactly 0 or 360 takes the wrap check, so an angle such as 359.995 is near 0.
            if (approachingAngle == 360 || approachingAngle == 0) //角度之差接近0和360时，认为角度之差接近
            {
                if (IsApproaching(testAngle, 360, percision) || IsApproaching(testAngle, 0, percision))
                {
                    return true;
                }
            }
            else
            {
                // Any other target is compared directly, with no wrap-around, so with target 10 a
                // test angle of 370 or -350 is not near.
                if (IsApproaching(testAngle, approachingAngle, percision))
                {
                    return true;
                }
            }
            return false;
        }


        public static bool IsApproachingVector3(Vector3 testVector3, Vector3 approachingVector3, float presion = 0.01f)
        {
            // Each axis is checked on its own, so the tolerance region is a cube, not a sphere. An
            // offset of (0.01, 0.01, 0.01) passes although its length is about 0.017.
            return IsApproaching(testVector3.x, approachingVector3.x, presion) && IsApproaching(testVector3.y, approachingVector3.y, presion) && IsApproaching(testVector3.z, approachingVector3.z, presion);
        }

        public static bool IsApproachingVector2(Vector2 testVector2, Vector2 approachingVector2, float presion = 0.01f)
        {
            return IsApproaching(testVector2.x, approachingVector2.x, presion) && IsApproaching(testVector2.y, approachingVector2.y, presion);
        }

        /// <summary>
        /// The result depends on the axis-aligned cases (a zero component in dir0) and on the slope
        /// cases. Y falls through to the XZ code after the switch.
        /// </summary>
        public static bool IsClockwiseByLeftHandedCoordinate(RotateAxis rotateAxis, Vector3 center, Vector3 point0, Vector3 point1)
        {
            // Only the offsets from center matter. Each branch reads the two components of dir0
            // and dir1 that lie in the plane across rotateAxis and ignores the third: for X these
            // are z and y, and for Z they are y and x.
            Vector3 dir0 = point0 - center;
            Vector3 dir1 = point1 - center;
            switch (rotateAxis)
            {
                case RotateAxis.X:
                    // When dir0 lies on an axis of that plane, the answer is simply which
                    // half-plane dir1 falls into. A dir0 equal to zero also takes this branch and
                    // is treated as pointing along +y.
                    if (dir0.z == 0)
                    {
                        if (dir0.y >= 0)
                        {
                            return dir1.z >= 0;
                        }
                        else
                        {
                            return dir1.z < 0;
                        }
                    }
                    else if (dir0.y == 0)
                    {
                        if (dir0.z >= 0)
                        {
                            return dir1.y < 0;
                        }
                        else
                        {
                            return dir1.y >= 0;
                        }
                    }
                    else
                    {
                        // dir0.z is non-zero here, so k0 is the slope of the line through the
                        // origin and dir0 in (z, y) coordinates. InLineUpSide(-k0, 1, 0, z, y)
                        // tests y1 >= k0 * z1, which means dir1 is on or above that line. Which
                        // half counts as clockwise flips with the sign of dir0.z: the part above
                        // the line lies to the left of dir0 when dir0 points toward +z, and to its
                        // right when dir0 points toward -z.
                        var k0 = dir0.y / dir0.z;

                        bool isUpSide = InLineUpSide(-k0, 1, 0, dir1.z, dir1.y);
                        if (isUpSide)
                        {
                            return dir0.z < 0;
                        }
                        else
                        {
                            return dir0.z >= 0;
                        }
                    }
                case RotateAxis.Y:
                    break;
                case RotateAxis.Z:
                    if (dir0.y == 0)
                    {
                        if (dir0.x >= 0)
                        {
                            return dir1.y >= 0;
                        }
                        else
                        {
                            return dir1.y < 0;
                        }
                    }
                    else if (dir0.x == 0)
                    {
                        if (dir0.y >= 0)
                        {
                            return dir1.x < 0;
                        }
                        else
                        {
                            return dir1.x >= 0; ;
                        }
                    }
                    else
                    {
                        // This is the same slope test in (y, x) coordinates, with dir0.y non-zero.
                        // For dir0 (1,1,0), k0 = 1; dir1 (-1,1,0) gives -1 * 1 + (-1) = -2, which
                        // is not the up side, so the result is dir0.y >= 0, true.
                        var k0 = dir0.x / dir0.y;

                        bool isUpSide = InLineUpSide(-k0, 1, 0, dir1.y, dir1.x);
                        if (isUpSide)
                        {
                            return dir0.y < 0;
                        }
                        else
                        {
                            return dir0.y >= 0;
                        }
                    }

            }
            // The XZ code serves the Y axis. Example: dir0 (0,0,1) and dir1 (1,0,0) take the
            // dir0.x == 0 branch and return dir1.x >= 0, true. Viewed from +Y in Unity's
            // left-handed frame, turning from +z to +x is clockwise.
            if (dir0.x == 0)
            {
                if (dir0.z >= 0)
                {
                    return dir1.x >= 0;
                }
                else
                {
                    return dir1.x < 0;
                }
            }
            else if (dir0.z == 0)
            {
                if (dir0.x >= 0)
                {
                    return dir1.z < 0;
                }
                else
                {
                    return dir1.z >= 0;
                }
            }
            else
            {
                // Example: dir0 (1,0,1) gives k0 = 1, and dir1 (1,0,-1) gives -1 * 1 + (-1) = -2.
                // That is not the up side, so the result is dir0.x >= 0, true. A dir1 on the line
                // through dir0, pointing either way, counts as up side.
                var k0 = dir0.z / dir0.x;

                bool isUpSide = InLineUpSide(-k0, 1, 0, dir1.x, dir1.z);
                if (isUpSide)
                {
                    return dir0.x < 0;
                }
                else
                {
                    return dir0.x >= 0;
                }
            }
        }

        /// <summary>
        /// Z falls through to the XY code after the switch.
        /// </summary>
        public static bool IsClockwiseByRightHandedCoordinate(RotateAxis rotateAxis, Vector3 center, Vector3 point0, Vector3 point1)
        {
            // This method uses the same structure as the left-handed version with each plane's two
            // components swapped. For the Y axis, dir0 (1,0,0) and dir1 (0,0,1) return dir1.z >=
            // 0, true, where the left-handed version returns false for the same input.
            Vector3 dir0 = point0 - center;
            Vector3 dir1 = point1 - center;
            switch (rotateAxis)
            {
                case RotateAxis.X:
                    if (dir0.y == 0)
                    {
                        if (dir0.z >= 0)
                        {
                            return dir1.y >= 0;
                        }
                        else
                        {
                            return dir1.y < 0;
                        }
                    }
                    else if (dir0.z == 0)
                    {
                        if (dir0.y >= 0)
                        {
                            return dir1.z < 0;
                        }
                        else
                        {
                            return dir1.z >= 0;
                        }
                    }
                    else
                    {
                        var k0 = dir0.z / dir0.y;

                        bool isUpSide = InLineUpSide(-k0, 1, 0, dir1.y, dir1.z);
                        if (isUpSide)
                        {
                            return dir0.y < 0;
                        }
                        else
                        {
                            return dir0.y >= 0;
                        }
                    }
                case RotateAxis.Y:
                    if (dir0.z == 0)
                    {
                        if (dir0.x >= 0)
                        {
                            return dir1.z >= 0;
                        }
                        else
                        {
                            return dir1.z < 0;
                        }
                    }
                    else if (dir0.x == 0)
                    {
                        if (dir0.z >= 0)
                        {
                            return dir1.x < 0;
                        }
                        else
                        {
                            return dir1.x >= 0; ;
                        }
                    }
                    else
                    {
                        var k0 = dir0.x / dir0.z;

                        bool isUpSide = InLineUpSide(-k0, 1, 0, dir1.z, dir1.x);
                        if (isUpSide)
                        {
                            return dir0.z < 0;
                        }
                        else
                        {
                            return dir0.z >= 0;
                        }
                    }
                case RotateAxis.Z:
                    break;
            }
            // The XY code serves the Z axis: dir0 (0,1,0) and dir1 (1,0,0) return dir1.x >= 0,
            // true.
            if (dir0.x == 0)
            {
                if (dir0.y >= 0)
                {
                    return dir1.x >= 0;
                }
                else
                {
                    return dir1.x < 0;
                }
            }
            else if (dir0.y == 0)
            {
                if (dir0.x >= 0)
                {
                    return dir1.y < 0;
                }
                else
                {
                    return dir1.y >= 0;
                }
            }
            else
            {
                // Example: dir0 (1,1,0) gives k0 = 1, and dir1 (1,-1,0) gives -1 * 1 + (-1) = -2.
                // That is not the up side, so the result is dir0.x >= 0, true.
                var k0 = dir0.y / dir0.x;

                bool isUpSide = InLineUpSide(-k0, 1, 0, dir1.x, dir1.y);
                if (isUpSide)
                {
                    return dir0.x < 0;
                }
                else
                {
                    return dir0.x >= 0;
                }
            }
        }

        public static bool IsClockwiseByRightHandedCoordinate2(RotateAxis rotateAxis, Vector3 center, Vector3 point0, Vector3 point1)
        {
            // Instead of slopes, this method projects both offsets onto the plane across the axis
            // and reads the sign of the cross product's axis component; a negative value means
            // clockwise. For Z, dir0 (0,1,0) and dir1 (1,0,0) give a z component of 0 * 0 - 1 * 1
            // = -1, so the result is true. Parallel, opposite or zero offsets give 0 and return
            // false.
            Vector3 dir0 = point0 - center;
            Vector3 dir1 = point1 - center;
            switch (rotateAxis)
            {
                case RotateAxis.X:
                    dir0 = new Vector3(0, dir0.y, dir0.z);
                    dir1 = new Vector3(0, dir1.y, dir1.z);
                    return Vector3.Cross(dir0, dir1).x < 0;
                case RotateAxis.Y:
                    dir0 = new Vector3(dir0.x, 0, dir0.z);
                    dir1 = new Vector3(dir1.x, 0, dir1.z);
                    return Vector3.Cross(dir0, dir1).y < 0;
                case RotateAxis.Z:
                    break;
            }

            dir0 = new Vector3(dir0.x, dir0.y, 0);
            dir1 = new Vector3(dir1.x, dir1.y, 0);
            return Vector3.Cross(dir0, dir1).z < 0;
        }

        /// <summary>
        /// 2d中判断点是否在直线上方
        /// </summary>
        /// <param name="a">线性方程中的系数</param>
        /// <param name="b">线性方程中的系数</param>
        /// <param name="c">线性方程中的系数</param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool InLineUpSide(float a, float b, float c, float x, float y)
        {
            // Checks the sign of the line equation at (x, y). The positive side is above the line
            // only when b > 0, and a point on the line counts as above. Example: a=-1, b=1, c=0 is
            // y = x, and (1,2) gives 1, so the result is true.
            return a * x + b * y + c >= 0;
        }

        /// <summary>
        /// 角度归一化
        /// </summary>
        /// <param name="angle"></param>
        public static void AngleNormalization(ref float angle)
        {
            // C# % keeps the dividend's sign, so -370 becomes -10 and 720 becomes 0. Exactly ±360
            // skip this step and become 0 below. The final range is [-180, 180], and both ends are
            // kept as they are.
            if (Mathf.Abs(angle) > 360)
            {
                angle = angle % 360;
            }
            // Example: 370 becomes 10, 200 becomes -160, and -200 becomes 160.
            if (angle > 180)
            {
                angle = angle - 360f;
            }
            else if (angle < -180)
            {
                angle = angle + 360f;
            }
        }

        public static float DistancePoint2Line(Vector3 point, Vector3 linePoint1, Vector3 linePoint2)
        {
            // dist is the signed length of the offset along the line; its sign does not matter
            // because it is squared. Example: point (4,3,0) and a line through (0,0,0) and (5,0,0)
            // give dist -4, then 25 - 16 = 9, so the distance is 3. If the two line points
            // coincide, normalized yields zero, dist is 0, and the result is the distance to
            // linePoint1.
            var dist = Vector3.Dot(point - linePoint1, (linePoint1 - linePoint2).normalized);
            // Pythagoras: perpendicular² = |offset|² - projection². Rounding can make this
            // slightly negative for points on the line, so it is held at 0.
            return Mathf.Sqrt(Mathf.Max(0f, (point - linePoint1).sqrMagnitude - dist * dist));
        }
    }
}
