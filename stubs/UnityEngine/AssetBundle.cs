// Stand-in for Unity's AssetBundle, AssetBundleManifest, Hash128 and Caching (engine not available here).
// A bundle is a FOLDER, reached by a file:// or http:// url. Its assets are the files in it, by file name
// without extension (case ignored); over http an asset is fetched as <url>/<name>, else <name>.txt,
// <name>.xml or <name>.bytes. Every asset loads as a TextAsset, except "AssetBundleManifest".
// The manifest: the file "AssetBundleManifest" (any extension) in the folder of the bundle named after
// the platform (e.g. <bundle url>/Android/Android/AssetBundleManifest.txt); plain text, one bundle a line:
// "<bundle folder name> <hash>" (the hash is any word, its version; missing means 0); '#' starts a comment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly string m_location;
        private readonly bool m_local;
        private readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal AssetBundle(string location, bool local)
        {
            m_location = location.TrimEnd('/');
            m_local = local;
            name = m_location.Substring(m_location.LastIndexOf('/') + 1);
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            if (m_assets.TryGetValue(name, out Object asset)) return asset;
            byte[] data = Read(name);
            if (data == null) return null;
            asset = name == "AssetBundleManifest" ? new AssetBundleManifest(Encoding.UTF8.GetString(data)) : (Object)new TextAsset(data, name);
            m_assets[name] = asset;
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return new AssetBundleRequest { asset = LoadAsset(name), isDone = true, progress = 1f };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in m_assets.Values) asset.m_destroyed = true;
            }
            m_assets.Clear();
            m_destroyed = true;
        }

        private byte[] Read(string asset)
        {
            if (m_local)
            {
                string file = Directory.Exists(m_location)
                    ? Directory.GetFiles(m_location).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), asset, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(Path.GetFileName(f), asset, StringComparison.OrdinalIgnoreCase))
                    : null;
                return file == null ? null : File.ReadAllBytes(file);
            }
            foreach (string extension in new[] { "", ".txt", ".xml", ".bytes" })
            {
                byte[] data = WWW.Fetch(m_location + "/" + asset + extension);
                if (data != null) return data;
            }
            return null;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
        private readonly List<string> m_bundles = new List<string>();
        private readonly Dictionary<string, Hash128> m_hashes = new Dictionary<string, Hash128>();

        internal AssetBundleManifest(string text)
        {
            name = "AssetBundleManifest";
            foreach (string line in text.Split('\n'))
            {
                string[] words = line.Split('#')[0].Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                m_bundles.Add(words[0]);
                m_hashes[words[0]] = Hash128.Parse(words.Length > 1 ? words[1] : "0");
            }
        }

        public string[] GetAllAssetBundles()
        {
            return m_bundles.ToArray();
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            m_hashes.TryGetValue(assetBundleName, out Hash128 hash);
            return hash;
        }
    }

    public struct Hash128
    {
        private string m_value;

        public static Hash128 Parse(string hashString)
        {
            return new Hash128 { m_value = hashString };
        }

        public override string ToString()
        {
            return m_value ?? "00000000000000000000000000000000";
        }
    }

    // Unity's download cache: which bundle urls were fetched at which hash (kept for the run).
    public static class Caching
    {
        private static readonly HashSet<string> s_cached = new HashSet<string>();

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            return s_cached.Contains(Key(url, hash));
        }

        public static bool ClearCache()
        {
            s_cached.Clear();
            return true;
        }

        internal static string Key(string url, Hash128 hash)
        {
            return url + "#" + hash;
        }

        internal static void Add(string key)
        {
            s_cached.Add(key);
        }
    }
}
