// Stand-in for BulletSharp.Math, the vector types of the BulletSharp physics binding: a vector, a rotation and a
// rigid transform (a rotation and an origin), which the Bullet stand-in hands on to Jitter2's types.
namespace BulletSharp.Math
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Zero => new Vector3(0f, 0f, 0f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator *(Vector3 a, float s) => new Vector3(a.X * s, a.Y * s, a.Z * s);
        public static Vector3 operator *(float s, Vector3 a) => a * s;
        public static Vector3 operator /(Vector3 a, float s) => new Vector3(a.X / s, a.Y / s, a.Z / s);
    }

    public struct Quaternion
    {
        public float X, Y, Z, W;

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }
    }

    /// <summary>A rigid transform: a rotation, then the move to Origin.</summary>
    public struct Matrix
    {
        public Vector3 Origin { get; set; }
        internal Quaternion Rotation { get; set; }

        public static Matrix Identity => new Matrix { Rotation = new Quaternion(0f, 0f, 0f, 1f) };

        /// <summary>The rotation q about the origin.</summary>
        public static void RotationQuaternion(ref Quaternion q, out Matrix m)
        {
            m = new Matrix { Rotation = q };
        }
    }
}
