// Stand-in for the lab maker's circuit SDK (Nd.Lab.CircuitSDK): the sample arrays of one oscilloscope.
// The arrays are the scope's display buffers, written in place: with AutoUpdate on, a fed sample set shows
// in them at once; with it off, the set waits until UpdateDataArray (a newer set replaces a waiting one).
using System;

namespace Nd.Lab.CircuitSDK
{
    public class OscilloscopeData
    {
        /// <summary>The most samples one set holds (the size of the scope's display buffer).</summary>
        internal const int Capacity = 1024;

        double[] m_PendingX;
        double[] m_PendingY;
        bool m_AutoUpdate = true;

        /// <summary>X voltages (the time base in Y/T mode); holds ArraySize items.</summary>
        public double[] XDataArray { get; private set; } = new double[0];

        /// <summary>Y voltages; holds ArraySize items.</summary>
        public double[] YDataArray { get; private set; } = new double[0];

        /// <summary>How many samples the arrays hold.</summary>
        public int ArraySize => XDataArray.Length;

        /// <summary>On (the default): fed samples show at once. Turning it on shows a waiting set.</summary>
        public bool AutoUpdate
        {
            get => m_AutoUpdate;
            set
            {
                m_AutoUpdate = value;
                if (value) UpdateDataArray();
            }
        }

        /// <summary>Copies the waiting sample set, if any, into the arrays.</summary>
        public void UpdateDataArray()
        {
            if (m_PendingX == null) return;
            double[] x = m_PendingX, y = m_PendingY;
            m_PendingX = m_PendingY = null;
            if (XDataArray.Length != x.Length)
            {
                XDataArray = new double[x.Length];
                YDataArray = new double[y.Length];
            }
            Array.Copy(x, XDataArray, x.Length);
            Array.Copy(y, YDataArray, y.Length);
        }

        /// <summary>The host's part: a new sample set (copied), equal lengths, at most Capacity samples.</summary>
        public void Feed(double[] x, double[] y)
        {
            if (x == null || y == null) throw new ArgumentNullException(x == null ? nameof(x) : nameof(y));
            if (x.Length != y.Length) throw new ArgumentException("x and y must hold as many samples");
            if (x.Length > Capacity) throw new ArgumentException($"a scope holds at most {Capacity} samples");
            m_PendingX = (double[])x.Clone();
            m_PendingY = (double[])y.Clone();
            if (m_AutoUpdate) UpdateDataArray();
        }
    }
}
