// Stand-in for the lab maker's circuit SDK (Nd.Lab.CircuitSDK): the circuit simulator's manager, which
// hands out the sampled voltages of each oscilloscope component by its id. The simulation itself is the
// host's part: it registers a scope and feeds it samples with SetOscilloscope.
using System.Collections.Generic;

namespace Nd.Lab.CircuitSDK
{
    public class CircuitManager
    {
        readonly Dictionary<string, OscilloscopeData> m_Scopes = new Dictionary<string, OscilloscopeData>();

        /// <summary>The one manager; it exists from the start.</summary>
        public static CircuitManager singleton { get; } = new CircuitManager();

        /// <summary>The data of the scope with this component id; null for an unknown id.</summary>
        public OscilloscopeData GetOscilloscopeData(string compId)
        {
            if (compId == null) return null;
            m_Scopes.TryGetValue(compId, out OscilloscopeData data);
            return data;
        }

        /// <summary>
        /// The host's part (the simulation): registers the scope with this id if it is new, and feeds it a
        /// sample set, x and y voltages of equal length, at most 1024. Returns the scope's data.
        /// </summary>
        public OscilloscopeData SetOscilloscope(string compId, double[] x, double[] y)
        {
            if (!m_Scopes.TryGetValue(compId, out OscilloscopeData data))
            {
                data = new OscilloscopeData();
                m_Scopes.Add(compId, data);
            }
            data.Feed(x, y);
            return data;
        }

        /// <summary>The host's part: the scope component leaves the circuit; false if it was not there.</summary>
        public bool RemoveOscilloscope(string compId) => compId != null && m_Scopes.Remove(compId);
    }
}
