/*
 * Holds the geometric helpers for light tracing. These are a ray–mesh intersection that tests
 * every triangle of a MeshFilter's mesh in world space and returns the hits nearest first,
 * reflection and refraction direction formulas, and a quadrant classifier for incidence in the XY
 * plane. It also declares the shared colour and medium enums, the hit record type and the
 * refractive index of air. The methods are static and keep no state between calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
namespace VLabGeneralAbility.LitComp
{

    public class LitUtils
    {
        /// <summary>
        /// Hit record holding the world-space point, the triangle normal derived from vertex
        /// winding, and the ray that produced the hit.
        /// </summary>
        public struct InteractInfo
        {
            public Vector3 interactPoint;
            public Vector3 normal;
            /// <summary>
            /// 指向干涉物的入射光线
            /// </summary>
            public Ray ray;
        }

        /// <summary>
        /// 颜色类型
        /// </summary>
        public enum LitColorType
        {
            RED,
            ORANGE,
            YELLOW,
            YELLOW_GREEN,
            GREEN,
            BLUE_GREEN,
            CYAN,
            BLUE,
            INDIGO,
            PURPLE,
            WHITE,
        }

        /// <summary>
        /// 介质类型
        /// </summary>
        public enum MediumType
        {
            /// <summary>
            /// 玻璃
            /// </summary>
            Glass,
            /// <summary>
            /// 水
            /// </summary>
            Water,
            /// <summary>
            /// 三棱镜
            /// </summary>
            SanLingJing,

            ChangFangXing, WanQuGuiDao,
        }

        public static readonly double AIR_Refraction = 1.0003;

        public static List<InteractInfo> GetInteractPoint(Ray _ray, MeshFilter _mf)
        {
            // The mesh arrays are read once before the loop. Each group of three indices forms one
            // triangle.
            var indics = _mf.mesh.triangles;
            var vertics = _mf.mesh.vertices;
            List<InteractInfo> _points = new List<InteractInfo>();
            var orig = _ray.origin;
            var dir = _ray.direction;
            for (int i = 0; i < indics.Length - 2; i += 3)
            {
                InteractInfo _info = new InteractInfo();
                // Vertices are moved into world space so they match the world-space ray.
                var v1 = _mf.transform.TransformPoint(vertics[indics[i]]);
                var v2 = _mf.transform.TransformPoint(vertics[indics[i + 1]]);
                var v3 = _mf.transform.TransformPoint(vertics[indics[i + 2]]);
                if (GetInteractPoint(orig, dir, v1, v2, v3, ref _info))
                {
                    _info.ray = _ray;
                    _points.Add(_info);
                }
            }
            // Hits are ordered by distance from the ray origin, so index 0 is the nearest. An
            // empty list means the ray crossed no triangle.
            _points.Sort((InteractInfo x, InteractInfo y) =>
            {
                float len1 = Vector3.Distance(x.interactPoint, _ray.origin);
                float len2 = Vector3.Distance(y.interactPoint, _ray.origin);
                return len1.CompareTo(len2);
            });
            return _points;
        }

        private static Vector3 GetVec(Vector3 _vec, Vector3 _scale)
        {
            // Component-wise product; for example, (1,2,3) scaled by (2,2,0.5) gives (2,4,1.5).
            Vector3 result = new Vector3(_vec.x * _scale.x, _scale.y * _vec.y, _scale.z * _vec.z);
            return result;
        }

        /// <summary>
        /// 判断ray是否与三角面片相交
        /// </summary>
        /// <param name="orig"></param>
        /// <param name="dir"></param>
        /// <param name="v0"></param>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        private static bool GetInteractPoint(Vector3 orig, Vector3 dir, Vector3 v1, Vector3 v0, Vector3 v2, ref InteractInfo _info)
        {
            // Möller–Trumbore test. The values u and v stay scaled by det and are compared against
            // det, and only t is divided at the end.
            double t = 0, u = 0, v = 0;
            double det, invDet;
            var edg1 = v1 - v0;
            var edg2 = v2 - v0;
            var pvec = Vector3.Cross(dir, edg2);
            det = Vector3.Dot(edg1, pvec);
            Vector3 tvec;
            // A negative determinant means the triangle faces away from the ray. Flipping tvec and
            // det lets both faces produce hits.
            if (det > 0)
            {
                tvec = orig - v0;
            }
            else
            {
                tvec = v0 - orig;
                det = -det;
            }
            // A determinant this close to zero means the ray runs parallel to the triangle's
            // plane.
            if (det < 1.4e-45)
            {
                return false;
            }
            u = Vector3.Dot(tvec, pvec);
            // A u outside 0..det puts the point beyond an edge; a v below 0 or a u + v above det
            // leaves the triangle.
            if (u < 0 || u > det)
            {
                return false;
            }
            var qvec = Vector3.Cross(tvec, edg1);
            v = Vector3.Dot(dir, qvec);
            if (v < 0 || u + v > det)
            {
                return false;
            }
            t = Vector3.Dot(edg2, qvec);
            // A negative t lies behind the ray origin, so only forward hits count.
            if (t < 0)
            {
                return false;
            }
            invDet = (1 / det);
            t *= invDet;
            _info.interactPoint = orig + dir * (float)t;
            // The normal's side follows the winding of the vertices as passed in, not the ray
            // direction.
            _info.normal = (-Vector3.Cross(edg1, edg2)).normalized;
            return true;
        }

        /// <summary>
        /// 计算反射方向
        /// </summary>
        /// <returns></returns>
        public static Vector3 CalculateReflect(Vector3 _I, Vector3 _N)
        {
            // Assumes a unit normal. For I=(1,-1,0) and N=(0,1,0) the dot product is -1, so the
            // result is (1,1,0).
            var result = _I - 2 * Vector3.Dot(_N, _I) * _N;
            return result;
        }

        /// <summary>
        /// 计算折射方向,同时返回折射角
        /// </summary>
        /// <param name="_I"></param>
        /// <param name="_N"></param>
        /// <param name="_eta"></param>
        /// <param name="_relvec"></param>
        /// <param name="_reAngle"></param>
        /// <returns>true表示发生了折射，false表示全反射</returns>
        public static bool Refract(Vector3 _I, Vector3 _N, float _eta, ref Vector3 _relvec, ref float _reAngle)
        {
            //_eta = 入射物质折射率 / 折射物质折射率
            var cosi = Vector3.Dot(-_I, _N);
            // cosi is positive when _N faces the incoming unit ray. k is the squared cosine of the
            // refraction angle. With eta 1.5 and cosi 0.5, k = 1 - 2.25 * 0.75 is below 0, which
            // is total internal reflection.
            float k = 1 - _eta * _eta * (1 - cosi * cosi);
            if (k < 0)
            {
                _reAngle = -1;
                return false;
            }
            k = Mathf.Sqrt(k);
            // Near-grazing refraction is also treated as no refraction, and _relvec is left
            // unchanged.
            if (k <= 0.0001f)
            {
                _reAngle = -1;
                return false;
            }
            // 57.29578 converts radians to degrees. With eta 1 and cosi 1, k is 1, the angle is 0
            // and the direction equals _I.
            _reAngle = Mathf.Acos(k) * 57.29578f;
            _relvec = _eta * _I + (_eta * cosi - k) * _N;
            return true;
        }

        /// <summary>
        /// 判断光线的入射象限
        /// </summary>
        /// <returns></returns>
        public static int JudgeIncidentQuardent(Vector3 _normal, Vector3 _source)
        {
            // Only the z component of the cross product is used, so the result is meaningful for
            // rays in the XY plane. The dot product's sign separates rays against the normal from
            // rays along it. The checks run in order, so zero values land in the earliest match;
            // for example, zero cross and zero dot give 1.
            var vec = Vector3.Cross(_source, _normal);
            var cosi = Vector3.Dot(_source, _normal);
            int result = 1;
            if (vec.z <= 0 && cosi <= 0)
                result = 1;
            else if (vec.z >= 0 && cosi <= 0)
                result = 2;
            else if (vec.z >= 0 && cosi >= 0)
                result = 3;
            else if (vec.z <= 0 && cosi >= 0)
                result = 4;
            return result;
        }
    }

}
