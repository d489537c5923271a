// Stand-in for the lab maker's magnetic field engine (VLMagneticEngine): field lines of the magnets the host
// places. A magnet is modelled by its two poles (the pole model of a bar magnet): a north pole of strength
// +p and a south pole of -p, whose field outside the magnet is B = mu0/4pi * sum(p r / |r|^3). Lines run
// outside the magnet from the north pole to the south pole. The tracer is the electric field engine's.
using System.Collections.Generic;
using Nd.Vlab.ElectrofieldEngine;
using UnityEngine;

namespace VLMagneticEngine
{
    public class MagneticEngine : Common.Singleton<MagneticEngine>
    {
        readonly Dictionary<int, (PointSource north, PointSource south)> m_Magnets = new Dictionary<int, (PointSource, PointSource)>();
        int m_NextId;

        /// <summary>The host's part: places a magnet by its pole positions and pole strength (A·m); returns its id.</summary>
        public int AddMagnet(Vector3 northPole, Vector3 southPole, float poleStrength)
        {
            m_Magnets.Add(++m_NextId, (new PointSource(northPole, poleStrength), new PointSource(southPole, -poleStrength)));
            return m_NextId;
        }

        /// <summary>The host's part: removes a magnet; false for an unknown id.</summary>
        public bool RemoveMagnet(int id) => m_Magnets.Remove(id);

        /// <summary>
        /// A field line from each start point (world space): at most maxPoints points, stepDistance apart,
        /// pointing the way the field does, from north poles to south poles.
        /// </summary>
        public List<Vector3[]> GetMagneticFieldLine(List<Vector3> startPoints, int maxPoints, float stepDistance)
        {
            var poles = new List<PointSource>();
            foreach (var magnet in m_Magnets.Values)
            {
                poles.Add(magnet.north);
                poles.Add(magnet.south);
            }
            return FieldLineTracer.Trace(poles, startPoints, maxPoints, stepDistance);
        }
    }
}
