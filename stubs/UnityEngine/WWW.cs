// Stand-in for Unity's UnityEngine.WWW and WWWForm (engine not available here).
// file:// reads a file (a query "?..." is ignored); Android's "jar:file://X!/assets/Y" reads
// X/Assets/StreamingAssets/Y (the APK's assets are the StreamingAssets). http(s):// is a real
// request (GET, or POST form-urlencoded with a WWWForm) that starts at once; isDone is false in the
// frame that made it; after that, the first look at isDone/text/bytes/error waits for its answer, so the frame loop never spins past a reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient s_http = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };

        private readonly string m_url;
        private readonly string m_localPath;
        private Task<HttpResponseMessage> m_request;
        private byte[] m_bytes;
        private string m_error;
        private bool m_done;
        private string m_cacheKey;
        private AssetBundle m_assetBundle;
        private readonly int m_startFrame = Time.frameCount;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            m_url = url;
            m_localPath = LocalPath(url);
            if (m_localPath != null)
            {
                if (File.Exists(m_localPath)) m_bytes = File.ReadAllBytes(m_localPath);
                else if (!Directory.Exists(m_localPath)) m_error = "Couldn't open file " + m_localPath;
                m_done = true;
            }
            else
            {
                m_request = form == null ? s_http.GetAsync(url) : s_http.PostAsync(url, new FormUrlEncodedContent(form.m_fields));
            }
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            var www = new WWW(url) { m_cacheKey = Caching.Key(url, hash) };
            if (www.m_request == null && www.m_error == null) Caching.Add(www.m_cacheKey);
            return www;
        }

        public float progress => m_done ? 1f : 0f;
        public override bool keepWaiting => !isDone;

        public bool isDone
        {
            get
            {
                // As in Unity, an answer is never there in the frame that asked.
                if (Time.frameCount <= m_startFrame) return false;
                Complete();
                return true;
            }
        }

        public string error
        {
            get
            {
                Complete();
                return m_error;
            }
        }

        public byte[] bytes
        {
            get
            {
                Complete();
                return m_bytes ?? new byte[0];
            }
        }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        // The bundle at this url: a folder (local, or fetched file by file from the http url).
        public AssetBundle assetBundle
        {
            get
            {
                Complete();
                if (m_assetBundle == null && m_error == null)
                {
                    string location = m_localPath ?? StripQuery(m_url);
                    if (m_localPath == null || Directory.Exists(m_localPath)) m_assetBundle = new AssetBundle(location, m_localPath != null);
                }
                return m_assetBundle;
            }
        }

        public void Dispose()
        {
            m_bytes = null;
        }

        private void Complete()
        {
            if (m_done) return;
            m_done = true;
            try
            {
                HttpResponseMessage response = m_request.GetAwaiter().GetResult();
                m_bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                m_error = e.GetBaseException().Message;
            }
            if (m_error == null && m_cacheKey != null) Caching.Add(m_cacheKey);
        }

        internal static string StripQuery(string url)
        {
            int query = url.IndexOf('?');
            return query < 0 ? url : url.Substring(0, query);
        }

        private static string LocalPath(string url)
        {
            url = StripQuery(url);
            if (url.StartsWith("jar:file://"))
            {
                int bang = url.IndexOf("!/assets/", StringComparison.Ordinal);
                if (bang > 0) return Uri.UnescapeDataString(url.Substring(11, bang - 11)) + "/Assets/StreamingAssets/" + url.Substring(bang + 9);
            }
            if (url.StartsWith("file://")) return Uri.UnescapeDataString(url.Substring(7));
            return null;
        }

        internal static byte[] Fetch(string url)
        {
            try
            {
                HttpResponseMessage response = s_http.GetAsync(url).GetAwaiter().GetResult();
                return response.IsSuccessStatusCode ? response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
