// Stand-in for the Unity engine: WWW, a real HTTP request (GET, or POST when given data) run on a background thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : IDisposable, IEnumerator
    {
        readonly string m_Url;
        volatile bool m_Done;
        string m_Error;
        byte[] m_Bytes = new byte[0];
        readonly Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
        HttpWebRequest m_Request;
        Texture2D m_Texture;
        AssetBundle m_AssetBundle;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            var h = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
            // A thread of its own, not the thread pool's: the blocking request waits on work that Mono's HttpWebRequest runs on
            // pool threads, so a burst of requests holding every pool thread stood still until the pool grew (seconds).
            new Thread(() => Send(postData, h)) { IsBackground = true }.Start();
        }

        void Send(byte[] postData, Dictionary<string, string> headers)
        {
            HttpWebResponse response = null;
            try
            {
                m_Request = (HttpWebRequest)System.Net.WebRequest.Create(m_Url);
                m_Request.Method = postData == null ? "GET" : "POST";
                foreach (var kv in headers)
                {
                    switch (kv.Key.ToLowerInvariant())
                    {
                        case "content-type": m_Request.ContentType = kv.Value; break;
                        case "user-agent": m_Request.UserAgent = kv.Value; break;
                        case "accept": m_Request.Accept = kv.Value; break;
                        default: m_Request.Headers[kv.Key] = kv.Value; break;
                    }
                }
                if (postData != null)
                {
                    if (m_Request.ContentType == null) m_Request.ContentType = "application/x-www-form-urlencoded";
                    m_Request.ContentLength = postData.Length;
                    using (var s = m_Request.GetRequestStream()) s.Write(postData, 0, postData.Length);
                }
                try { response = (HttpWebResponse)m_Request.GetResponse(); }
                catch (WebException e) when (e.Response is HttpWebResponse r) { response = r; }
                int status = (int)response.StatusCode;
                m_ResponseHeaders["STATUS"] = "HTTP/" + response.ProtocolVersion + " " + status + " " + response.StatusDescription;
                foreach (string k in response.Headers.AllKeys) m_ResponseHeaders[k.ToUpperInvariant()] = response.Headers[k];
                using (var s = response.GetResponseStream())
                using (var ms = new MemoryStream()) { s.CopyTo(ms); m_Bytes = ms.ToArray(); }
                if (status >= 400) m_Error = status + " " + response.StatusDescription;
            }
            catch (Exception e) { m_Error = e.Message; }
            finally
            {
                if (response != null) response.Close();
                m_Done = true;
            }
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress jumps from 0 to 1 when the request ends, while Unity's WWW reports how far the
        /// download has got in between.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public string text { get { var b = bytes; int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0; return Encoding.UTF8.GetString(b, skip, b.Length - skip); } }
        public Dictionary<string, string> responseHeaders { get { return m_Done ? m_ResponseHeaders : new Dictionary<string, string>(); } }
        // No image decoder here: a blank placeholder texture.
        public Texture2D texture { get { return m_Texture ?? (m_Texture = new Texture2D(2, 2, TextureFormat.ARGB32, false)); } }
        public AssetBundle assetBundle { get { return !m_Done || m_Error != null ? null : m_AssetBundle ?? (m_AssetBundle = new AssetBundle(bytes)); } }

        public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }

        public void Dispose() { if (!m_Done && m_Request != null) m_Request.Abort(); }

        // A coroutine that yields a WWW waits until it is done.
        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !m_Done; }
        void IEnumerator.Reset() { }
    }
}
