// Stand-in for the Unity engine's assets (UnityEngine): TextAsset, textures, sprites, audio clips,
// Resources and AssetBundles, read from the project's Assets folder.
// - Resources.Load reads Assets/Resources: text files give a TextAsset, .prefab files a prefab.
// - A bundle below StreamingAssets is a plain text list of the asset paths it holds; its name is
//   its path below StreamingAssets. The manifest bundle (named after the platform) lists each
//   bundle's direct dependencies as "bundle: dependency dependency".
// - LoadAsset reads a prefab or a text file from the project, and makes a blank Sprite, Texture or
//   AudioClip for a placeholder art file (a PNG's size is read from its header).
// - A prefab is a text file of the stand-in's own, one line per object (see Prefab.cs).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = texture.name };
    }

    public class AudioClip : Object
    {
        /// <summary>A blank clip is silent and one second long.</summary>
        public float length { get; internal set; } = 1;
    }

    public static class Resources
    {
        static readonly string[] Extensions = { ".prefab", ".json", ".txt", ".bytes", ".png", ".mp3", ".wav" };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            string root = Path.Combine(Application.dataPath, "Resources");
            foreach (string ext in Extensions)
            {
                string file = Path.Combine(root, path + ext);
                if (File.Exists(file)) return AssetLoader.Load(file, type);
            }
            return null;
        }

        static readonly Dictionary<string, Font> s_Fonts = new Dictionary<string, Font>();
        /// <summary>The engine's built-in assets: only its fonts are asked for, one Font per file name.</summary>
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(Font)) return null;
            string name = Path.GetFileNameWithoutExtension(path);
            if (!s_Fonts.TryGetValue(name, out Font font)) s_Fonts[name] = font = new Font(name);
            return font as T;
        }
    }

    /// <summary>Reads one asset file of the project as the type asked for.</summary>
    internal static class AssetLoader
    {
        static readonly Dictionary<string, Object> s_Prefabs = new Dictionary<string, Object>();

        internal static Object Load(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            if (!File.Exists(file)) return null;
            if (ext == ".prefab")
            {
                if (type != typeof(Object) && !type.IsAssignableFrom(typeof(GameObject))) return null;
                if (!s_Prefabs.TryGetValue(file, out Object prefab) || prefab == null)
                    s_Prefabs[file] = prefab = Prefab.Read(file);
                return prefab;
            }
            if (ext == ".png" || ext == ".jpg")
            {
                var tex = new Texture2D(1, 1) { name = name };
                ReadPngSize(file, tex);
                if (type == typeof(Sprite)) return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                return type.IsAssignableFrom(typeof(Texture2D)) ? tex : null;
            }
            if (ext == ".mp3" || ext == ".wav" || ext == ".ogg")
                return type.IsAssignableFrom(typeof(AudioClip)) ? new AudioClip { name = name } : null;
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            return new TextAsset(File.ReadAllText(file)) { name = name };
        }

        static void ReadPngSize(string file, Texture2D tex)
        {
            byte[] head = new byte[24];
            using (FileStream fs = File.OpenRead(file))
                if (fs.Read(head, 0, 24) < 24 || head[1] != 'P' || head[2] != 'N' || head[3] != 'G') return;
            tex.width = head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19];
            tex.height = head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23];
        }
    }

    public class AssetBundleManifest : Object
    {
        internal readonly Dictionary<string, string[]> m_Dependencies = new Dictionary<string, string[]>();
        public string[] GetDirectDependencies(string assetBundleName) =>
            m_Dependencies.TryGetValue(assetBundleName, out string[] deps) ? (string[])deps.Clone() : new string[0];
    }

    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> s_Loaded = new Dictionary<string, AssetBundle>();
        readonly List<string> m_Assets = new List<string>();
        readonly List<string> m_ManifestLines = new List<string>();
        readonly Dictionary<string, Object> m_LoadedAssets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            string name = Path.GetRelativePath(Path.GetFullPath(Application.streamingAssetsPath), full).Replace('\\', '/');
            if (s_Loaded.ContainsKey(name))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            if (!File.Exists(full))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var bundle = new AssetBundle { name = name };
            foreach (string raw in File.ReadAllLines(full))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.Contains(":")) bundle.m_ManifestLines.Add(line);
                else bundle.m_Assets.Add(line);
            }
            s_Loaded[name] = bundle;
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(path);

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed) return null;
            if (name == "AssetBundleManifest" && type.IsAssignableFrom(typeof(AssetBundleManifest)))
            {
                var manifest = new AssetBundleManifest { name = name };
                foreach (string line in m_ManifestLines)
                {
                    int colon = line.IndexOf(':');
                    manifest.m_Dependencies[line.Substring(0, colon).Trim()] =
                        line.Substring(colon + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                }
                return manifest;
            }
            // An asset is named by its path in the project or by its file name, as in Unity.
            string asset = m_Assets.Find(a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(a), name, StringComparison.OrdinalIgnoreCase));
            if (asset == null) return null;
            string key = asset + "|" + type.FullName;
            if (m_LoadedAssets.TryGetValue(key, out Object loaded) && loaded != null) return loaded;
            string file = Path.Combine(Path.GetDirectoryName(Application.dataPath), asset);
            loaded = AssetLoader.Load(file, type);
            if (loaded != null) m_LoadedAssets[key] = loaded;
            return loaded;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            s_Loaded.Remove(name);
            if (unloadAllLoadedObjects)
                foreach (Object o in m_LoadedAssets.Values) Engine.DestroyNow(o);
            m_LoadedAssets.Clear();
            m_Destroyed = true;
        }
    }

    /// <summary>Opens the bundle on the next frame.</summary>
    public class AssetBundleCreateRequest : AsyncOperation
    {
        AssetBundle m_Bundle;
        internal AssetBundleCreateRequest(string path) : base(1, null) { m_OnDone = () => m_Bundle = AssetBundle.LoadFromFile(path); }
        public AssetBundle assetBundle => m_Bundle;
    }
}
