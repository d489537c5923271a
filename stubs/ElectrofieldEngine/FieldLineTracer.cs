// Stand-in for the lab maker's field engines: the field line tracer shared by the electric field engine
// and the magnetic engine (VLMagneticEngine), both of which model their field as point sources with an
// inverse-square field (charges; magnet poles).
using System.Collections.Generic;
using UnityEngine;

namespace Nd.Vlab.ElectrofieldEngine
{
    /// <summary>A point source of strength s at a position; its field at r is s (r - p) / |r - p|^3.</summary>
    internal struct PointSource
    {
        public Vector3 Position;
        public float Strength;

        public PointSource(Vector3 position, float strength)
        {
            Position = position;
            Strength = strength;
        }
    }

    internal static class FieldLineTracer
    {
        /// <summary>The summed inverse-square field of the sources (without the physical constant).</summary>
        public static Vector3 Field(List<PointSource> sources, Vector3 position)
        {
            double x = 0, y = 0, z = 0;
            foreach (PointSource s in sources)
            {
                double dx = position.x - s.Position.x, dy = position.y - s.Position.y, dz = position.z - s.Position.z;
                double r2 = dx * dx + dy * dy + dz * dz;
                if (r2 < 1e-12) continue; // at the source itself its own field has no direction
                double f = s.Strength / (r2 * System.Math.Sqrt(r2));
                x += f * dx;
                y += f * dy;
                z += f * dz;
            }
            return new Vector3((float)x, (float)y, (float)z);
        }

        /// <summary>
        /// One polyline a start point, at most maxPoints points stepDistance apart, running along the field.
        /// A start point whose nearest source is positive is traced along the field, one whose nearest
        /// source is negative against it (and the points reversed), so lines leave positive sources and
        /// end at negative ones. A line stops where the field vanishes or within one step of a source it
        /// runs into.
        /// </summary>
        public static List<Vector3[]> Trace(List<PointSource> sources, List<Vector3> startPoints, int maxPoints, float stepDistance)
        {
            var lines = new List<Vector3[]>();
            if (startPoints == null) return lines;
            foreach (Vector3 start in startPoints)
            {
                float sign = NearestSign(sources, start);
                var points = new List<Vector3> { start };
                Vector3 p = start;
                while (points.Count < maxPoints && stepDistance > 0f)
                {
                    // Midpoint (second-order) step along the unit field direction.
                    if (!Direction(sources, p, sign, out Vector3 d1)) break;
                    if (!Direction(sources, p + d1 * (stepDistance * 0.5f), sign, out Vector3 d2)) break;
                    p += d2 * stepDistance;
                    points.Add(p);
                    if (NearSink(sources, p, sign, stepDistance)) break;
                }
                if (sign < 0f) points.Reverse();
                lines.Add(points.ToArray());
            }
            return lines;
        }

        static float NearestSign(List<PointSource> sources, Vector3 p)
        {
            float best = float.MaxValue, sign = 1f;
            foreach (PointSource s in sources)
            {
                float d = (s.Position - p).sqrMagnitude;
                if (d < best && s.Strength != 0f)
                {
                    best = d;
                    sign = s.Strength > 0f ? 1f : -1f;
                }
            }
            return sign;
        }

        static bool Direction(List<PointSource> sources, Vector3 p, float sign, out Vector3 direction)
        {
            Vector3 f = Field(sources, p);
            float m = f.magnitude;
            direction = m > 0f && !float.IsInfinity(m) && !float.IsNaN(m) ? f * (sign / m) : Vector3.zero;
            return direction != Vector3.zero;
        }

        /// <summary>Whether p is within a step of a source that the traced direction runs into.</summary>
        static bool NearSink(List<PointSource> sources, Vector3 p, float sign, float stepDistance)
        {
            foreach (PointSource s in sources)
            {
                if (s.Strength * sign < 0f && Vector3.Distance(s.Position, p) <= stepDistance) return true;
            }
            return false;
        }
    }
}
