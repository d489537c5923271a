// Stand-in for the lab maker's electric field engine (Nd.Vlab.ElectrofieldEngine): the electrostatic field
// of point charges that the host places (Coulomb's law, SI units: metres, coulombs, N/C), its field lines,
// and the alignment of iron-filing-like "hairs" with the field.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Nd.Vlab.ElectrofieldEngine
{
    public class ElectricfieldEngine : Singleton<ElectricfieldEngine>
    {
        const double k_Coulomb = 8.9875517923e9;
        const int k_HairBatch = 1000;

        readonly Dictionary<int, PointSource> m_Charges = new Dictionary<int, PointSource>();
        int m_NextId;

        /// <summary>The host's part: places a point charge (coulombs) and returns its id.</summary>
        public int AddCharge(Vector3 position, float charge)
        {
            m_Charges.Add(++m_NextId, new PointSource(position, charge));
            return m_NextId;
        }

        /// <summary>The host's part: removes a charge; false for an unknown id.</summary>
        public bool RemoveCharge(int id) => m_Charges.Remove(id);

        /// <summary>The field (N/C) at a point: the sum of k q r / |r|^3 over the charges.</summary>
        public Vector3 GetElectricField(Vector3 position) =>
            FieldLineTracer.Field(Charges(), position) * (float)k_Coulomb;

        /// <summary>
        /// A field line from each start point (world space): at most maxPoints points, stepDistance apart,
        /// pointing the way the field does, from positive charges to negative ones.
        /// </summary>
        public List<Vector3[]> GetElectroFieldLine(List<Vector3> startPoints, int maxPoints, float stepDistance) =>
            FieldLineTracer.Trace(Charges(), startPoints, maxPoints, stepDistance);

        /// <summary>
        /// The field lines, as GetElectroFieldLine, and the hairs' alignment: for each batch of up to 1000
        /// hair positions, callback(start, end, positions, rotations) with hair indices start (inclusive) to
        /// end (exclusive), those positions, and for each the Euler angles that turn its forward along the
        /// field there (zero where there is no field).
        /// </summary>
        public List<Vector3[]> GetElectricFieldLineWithHair(List<Vector3> startPoints, int maxPoints, float stepDistance,
            List<Vector3> hairPositions, Action<int, int, List<Vector3>, List<Vector3>> callback)
        {
            List<Vector3[]> lines = GetElectroFieldLine(startPoints, maxPoints, stepDistance);
            if (hairPositions == null || callback == null) return lines;
            List<PointSource> charges = Charges();
            for (int start = 0; start < hairPositions.Count; start += k_HairBatch)
            {
                int end = Math.Min(start + k_HairBatch, hairPositions.Count);
                List<Vector3> points = hairPositions.GetRange(start, end - start);
                var rotations = new List<Vector3>(points.Count);
                foreach (Vector3 p in points)
                {
                    Vector3 field = FieldLineTracer.Field(charges, p);
                    float m = field.magnitude;
                    rotations.Add(m > 0f ? Quaternion.LookRotation(field / m).eulerAngles : Vector3.zero);
                }
                callback(start, end, points, rotations);
            }
            return lines;
        }

        List<PointSource> Charges() => new List<PointSource>(m_Charges.Values);
    }
}
