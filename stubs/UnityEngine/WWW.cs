// Stand-in for UnityEngine.WWW, for the file:// URLs the code reads: the file is read when the request is
// made, and the request is done from the next frame on, as a download finishes in the background.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] m_Bytes;
        readonly int m_Frame = Time.frameCount;

        public WWW(string url)
        {
            const string scheme = "file://";
            if (!url.StartsWith(scheme))
            {
                error = "Unsupported URL: " + url;
                return;
            }
            try
            {
                m_Bytes = File.ReadAllBytes(url.Substring(scheme.Length));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                error = e.Message;
            }
        }

        /// <summary>Null when the read succeeded.</summary>
        public string error { get; }
        public bool isDone => Time.frameCount > m_Frame;
        public override bool keepWaiting => !isDone;

        /// <summary>A new texture from the bytes read (blank: the stand-in keeps no pixels); null if nothing was read.</summary>
        public Texture2D texture => m_Bytes == null ? null : new Texture2D(2, 2);

        public void Dispose()
        {
        }
    }
}
