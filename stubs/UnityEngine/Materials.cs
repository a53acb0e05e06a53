// Stand-in for the Unity engine (UnityEngine): shaders, materials and meshes as plain data.
// Nothing is drawn; a material keeps its shader, keywords and named values so that the game's
// effects can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        /// <summary>Shaders are named; the same name always gives the same shader.</summary>
        public static Shader Find(string name)
        {
            // Any name gives a shader here, made on the first request and kept for later calls.
            // Unity's Shader.Find returns null when no shader of that name exists.
            if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly HashSet<string> m_Keywords = new HashSet<string>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            name = source.name;
            m_Keywords.UnionWith(source.m_Keywords);
            foreach (var p in source.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (var p in source.m_Colors) m_Colors[p.Key] = p.Value;
            foreach (var p in source.m_Vectors) m_Vectors[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color v) ? v : Color.clear;
        public void SetVector(string name, Vector4 value) => m_Vectors[name] = value;
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
            colors32 = new Color32[0];
        }
    }
}
