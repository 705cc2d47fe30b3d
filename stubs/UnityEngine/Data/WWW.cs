// Stand-in for Unity's WWW: reads local "file://" and "jar:file://<dir>!/assets/<file>" URLs (the latter from <dir>/assets/<file>) at once.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string m_Url;
        private byte[] m_Bytes;
        private string m_Error;

        /// <summary>
        /// Reads the whole file in the constructor, so isDone, progress and keepWaiting below are
        /// fixed; Unity's WWW loads in the background and also fetches http URLs, which in this
        /// stub only set error.
        /// </summary>
        public WWW(string url)
        {
            m_Url = url;
            string path = LocalPath(url);
            if (path == null)
                m_Error = "Unsupported URL: " + url;
            else if (!File.Exists(path))
                m_Error = "Cannot open file " + path;
            else
            {
                try { m_Bytes = File.ReadAllBytes(path); }
                catch (Exception e) { m_Error = e.Message; }
            }
        }

        // "jar:file://X!/assets/F" is an archive's entry; the archive's content lives in the folder X itself.
        static string LocalPath(string url)
        {
            if (url == null) return null;
            if (url.StartsWith("jar:file://", StringComparison.Ordinal))
            {
                string rest = url.Substring("jar:file://".Length);
                int bang = rest.IndexOf("!/", StringComparison.Ordinal);
                if (bang < 0) return rest;
                return rest.Substring(0, bang) + "/" + rest.Substring(bang + 2);
            }
            if (url.StartsWith("file://", StringComparison.Ordinal))
                return Uri.UnescapeDataString(url.Substring("file://".Length));
            if (url.IndexOf("://", StringComparison.Ordinal) < 0)
                return url;
            return null;
        }

        public string url { get { return m_Url; } }
        public byte[] bytes { get { return m_Bytes ?? new byte[0]; } }
        public string text { get { return m_Bytes == null ? "" : Encoding.UTF8.GetString(m_Bytes); } }
        public string error { get { return m_Error; } }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public int bytesDownloaded { get { return m_Bytes == null ? 0 : m_Bytes.Length; } }

        public override bool keepWaiting { get { return false; } }

        public void Dispose() { }
    }
}
