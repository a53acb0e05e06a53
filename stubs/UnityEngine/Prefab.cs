// Stand-in for the Unity engine's prefab files: a plain text format of the stand-in's own.
//
//   # a comment
//   .                     RectTransform sizeDelta=720,1280
//   Panel/okBtn           Image Button
//   Panel/title           Text text="Sign in" fontSize=30
//   Panel/tick            active=false Image
//   Panel/musicToggle     Toggle graphic=Panel/musicToggle/tick isOn=true
//
// One line per object: its path below the root ("." is the root, named after the file), then its
// components by type name. A name=value word sets a field or property of the component before it,
// or, before any component, of the object (active, tag, layer) or else of its transform. Values
// are numbers, words, "quoted text", comma lists for vectors and colours (or #RRGGBB), and paths
// for references to objects or components of the same prefab ("quoted" when they hold spaces).
// A child of a RectTransform gets a RectTransform. Missing parents are made as plain objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class Prefab
    {
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static GameObject Read(string file)
        {
            var objects = new Dictionary<string, GameObject>();
            var references = new List<Action>();
            Engine.s_AssetLoading++;
            try
            {
                var root = new GameObject(Path.GetFileNameWithoutExtension(file));
                objects["."] = root;
                int lineNo = 0;
                foreach (string line in File.ReadAllLines(file))
                {
                    lineNo++;
                    List<string> words = Split(line);
                    if (words.Count == 0 || words[0].StartsWith("#")) continue;
                    try
                    {
                        GameObject go = GetObject(objects, words[0]);
                        object target = go;
                        for (int i = 1; i < words.Count; i++)
                        {
                            int eq = words[i].IndexOf('=');
                            if (eq < 0) { target = AddComponent(go, words[i]); continue; }
                            string key = words[i].Substring(0, eq), value = words[i].Substring(eq + 1);
                            object t = target;
                            // Object and component references are set only after every line has
                            // been read, so a path may name an object that a later line creates.
                            if (IsReference(t, key)) references.Add(() => Set(t, key, value, objects));
                            else Set(t, key, value, objects);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new FormatException(file + ":" + lineNo + ": " + e.Message, e);
                    }
                }
                foreach (Action set in references) set();
                return root;
            }
            finally { Engine.s_AssetLoading--; }
        }

        static List<string> Split(string line)
        {
            var words = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false;
            foreach (char c in line)
            {
                if (c == '"') { quoted = !quoted; continue; }
                if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (sb.Length > 0) { words.Add(sb.ToString()); sb.Clear(); }
                    continue;
                }
                sb.Append(c);
            }
            if (sb.Length > 0) words.Add(sb.ToString());
            return words;
        }

        static GameObject GetObject(Dictionary<string, GameObject> objects, string path)
        {
            if (objects.TryGetValue(path, out GameObject go)) return go;
            int slash = path.LastIndexOf('/');
            GameObject parent = GetObject(objects, slash < 0 ? "." : path.Substring(0, slash));
            go = new GameObject(path.Substring(slash + 1));
            if (parent.transform is RectTransform) go.AddComponent<RectTransform>();
            go.transform.m_Parent = parent.transform;
            parent.transform.m_Children.Add(go.transform);
            objects[path] = go;
            return go;
        }

        static Component AddComponent(GameObject go, string typeName)
        {
            Type type = FindType(typeName) ?? throw new FormatException("no component type " + typeName);
            return go.GetComponent(type) is Transform t && type.IsAssignableFrom(t.GetType()) ? t : go.AddComponent(type);
        }

        internal static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out Type found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in SafeTypes(a))
                    if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) found = t;
            return s_Types[name] = found;
        }

        static Type[] SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return Array.FindAll(e.Types, t => t != null); }
        }

        static (Type type, Action<object, object> set) Member(object target, string key)
        {
            if (target is GameObject)
            {
                switch (key)
                {
                    case "active": return (typeof(bool), (o, v) => ((GameObject)o).m_ActiveSelf = (bool)v);
                    case "tag": return (typeof(string), (o, v) => ((GameObject)o).tag = (string)v);
                    case "layer": return (typeof(int), (o, v) => ((GameObject)o).layer = (int)v);
                }
                target = ((GameObject)target).transform;
            }
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                PropertyInfo p = t.GetProperty(key, flags);
                // Unlike Unity, which fills only serialized fields when it loads a prefab and
                // never calls property setters, this looks first for a writable property and then
                // for any instance field, public or not, walking up the base types, so a property
                // setter's side effects run while the prefab loads.
                if (p != null && p.CanWrite) return (p.PropertyType, p.SetValue);
                FieldInfo f = t.GetField(key, flags);
                if (f != null) return (f.FieldType, f.SetValue);
            }
            throw new FormatException(target.GetType().Name + " has no field " + key);
        }

        static bool IsReference(object target, string key)
        {
            Type type = Member(target, key).type;
            return typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type);
        }

        static void Set(object target, string key, string value, Dictionary<string, GameObject> objects)
        {
            var (type, set) = Member(target, key);
            if (target is GameObject go && key != "active" && key != "tag" && key != "layer") target = go.transform;
            set(target, Parse(type, value, objects));
        }

        static object Parse(Type type, string value, Dictionary<string, GameObject> objects)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (type == typeof(string)) return value;
            if (type == typeof(int)) return int.Parse(value, inv);
            if (type == typeof(float)) return float.Parse(value, inv);
            if (type == typeof(bool)) return bool.Parse(value);
            if (type.IsEnum) return Enum.Parse(type, value);
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
            {
                if (!objects.TryGetValue(value, out GameObject go)) throw new FormatException("no object " + value);
                if (type == typeof(GameObject)) return go;
                return go.GetComponent(type) ?? throw new FormatException(value + " has no " + type.Name);
            }
            if (type == typeof(Color) && value.StartsWith("#"))
            {
                uint rgba = uint.Parse(value.Substring(1), NumberStyles.HexNumber, inv);
                if (value.Length == 7) rgba = rgba << 8 | 0xFF;
                return new Color((rgba >> 24) / 255f, (rgba >> 16 & 0xFF) / 255f, (rgba >> 8 & 0xFF) / 255f, (rgba & 0xFF) / 255f);
            }
            float[] n = Array.ConvertAll(value.Split(','), s => float.Parse(s, inv));
            float N(int i) => i < n.Length ? n[i] : 0;
            if (type == typeof(Vector2)) return new Vector2(N(0), N(1));
            if (type == typeof(Vector3)) return new Vector3(N(0), N(1), N(2));
            if (type == typeof(Vector4)) return new Vector4(N(0), N(1), N(2), N(3));
            if (type == typeof(Rect)) return new Rect(N(0), N(1), N(2), N(3));
            if (type == typeof(Color)) return new Color(N(0), N(1), N(2), n.Length > 3 ? n[3] : 1);
            throw new FormatException("can't read a " + type.Name + " from " + value);
        }
    }
}
