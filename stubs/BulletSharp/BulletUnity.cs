// Stand-in for BulletUnity's conversions between Unity's and BulletSharp's vector types, and for reading the
// translation and rotation back out of a Unity matrix.
using UnityEngine;
using BMath = BulletSharp.Math;

namespace BulletUnity
{
    public static class BSExtensionMethods2
    {
        public static BMath.Vector3 ToBullet(this Vector3 v) => new BMath.Vector3(v.x, v.y, v.z);

        public static BMath.Quaternion ToBullet(this Quaternion q) => new BMath.Quaternion(q.x, q.y, q.z, q.w);

        /// <summary>The transform as a Unity matrix: rotation, then translation, no scale.</summary>
        public static Matrix4x4 ToUnity(this BMath.Matrix m)
        {
            BMath.Quaternion q = m.Rotation;
            return Matrix4x4.TRS(new Vector3(m.Origin.X, m.Origin.Y, m.Origin.Z), new Quaternion(q.X, q.Y, q.Z, q.W), Vector3.one);
        }

        public static Vector3 ExtractTranslationFromMatrix(ref Matrix4x4 matrix) => new Vector3(matrix.m03, matrix.m13, matrix.m23);

        /// <summary>The rotation whose forward and up are the matrix's third and second columns.</summary>
        public static Quaternion ExtractRotationFromMatrix(ref Matrix4x4 matrix) =>
            Quaternion.LookRotation(new Vector3(matrix.m02, matrix.m12, matrix.m22), new Vector3(matrix.m01, matrix.m11, matrix.m21));
    }
}
