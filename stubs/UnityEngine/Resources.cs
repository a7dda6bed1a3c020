// Stand-in for Unity's UnityEngine.Resources and its asset types (engine not available here).
// TextAsset: a file under any folder named "Resources" below Application.dataPath, by its relative
// path without extension (case ignored). Art and sound are not here: Sprite, Texture, Material,
// AudioClip and Font load as blank assets named by the path. GameObject: the prefab rule (see LoadPrefab).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        internal TextAsset(byte[] bytes, string name)
        {
            m_bytes = bytes;
            this.name = name;
        }

        public byte[] bytes => m_bytes;

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(m_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
    }

    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

        public Texture mainTexture { get; set; }

        public void SetFloat(string name, float value)
        {
            m_floats[name] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            return m_offsets.TryGetValue(name, out Vector2 offset) ? offset : Vector2.zero;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_offsets[name] = value;
        }
    }

    public class AudioClip : Object
    {
    }

    public class Font : Object
    {
    }

    public static class Resources
    {
        private static Dictionary<string, string> s_files;
        private static string s_filesRoot;
        private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + "|" + path.ToLowerInvariant();
            if (s_loaded.TryGetValue(key, out Object cached) && cached) return cached;
            Object asset = null;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            string file = FindFile(path);
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && file != null)
            {
                asset = new TextAsset(File.ReadAllBytes(file), name);
            }
            else if (Placeholder.IsBlankAsset(systemTypeInstance))
            {
                asset = Placeholder.Blank(systemTypeInstance, name);
            }
            else if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object))
            {
                asset = LoadPrefab(path);
            }
            else if (typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                asset = LoadPrefab(path).GetComponent(systemTypeInstance);
            }
            if (asset != null) s_loaded[key] = asset;
            return asset;
        }

        // The prefab rule: the last segment of the path names the prefab and its component class
        // (found by name in the loaded assemblies, or the class PrefabData.txt gives for a prefab named
        // otherwise); no such class gives a plain placeholder object.
        // The prefab stays outside the scene; Instantiate makes the live copy.
        private static GameObject LoadPrefab(string path)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            var prefab = new GameObject(name) { m_placeholder = true, m_asset = true };
            Type type = Placeholder.FindType(Placeholder.PrefabData(name) ?? name);
            if (type != null) prefab.AddComponent(type);
            return prefab;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { isDone = true, progress = 1f };
        }

        private static string FindFile(string path)
        {
            string root = Application.dataPath;
            if (s_files == null || s_filesRoot != root)
            {
                s_filesRoot = root;
                s_files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (Directory.Exists(root))
                {
                    foreach (string dir in Directory.GetDirectories(root, "Resources", SearchOption.AllDirectories))
                    {
                        foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                        {
                            string ext = Path.GetExtension(file);
                            if (ext == ".cs" || ext == ".meta") continue;
                            string relative = Path.GetRelativePath(dir, file).Replace('\\', '/');
                            relative = relative.Substring(0, relative.Length - ext.Length);
                            if (!s_files.ContainsKey(relative)) s_files[relative] = file;
                        }
                    }
                }
            }
            s_files.TryGetValue(path, out string found);
            return found;
        }

        internal static void Clear()
        {
            s_files = null;
            s_loaded.Clear();
        }
    }
}
