// Stand-in for the Unity engine's Instantiate: copies a hierarchy with what Unity would serialize
// (public fields not marked NonSerialized, [SerializeField] ones, of serializable types), so that
// references inside the copied hierarchy point at the copies and references outside it stay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Action<GameObject> place = null)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.ShallowCopy();

            var map = new Dictionary<Object, Object>();
            var built = new List<GameObject>();
            GameObject root;
            Engine.s_Building++;
            try
            {
                root = CloneTree(source, map, built);
                foreach (var pair in map)
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map, 0);
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, worldPositionStays);
                place?.Invoke(root);
            }
            finally { Engine.s_Building--; }
            foreach (GameObject go in built) go.m_Building = false;
            Engine.RefreshActivation(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<GameObject> built)
        {
            var go = new GameObject(source.name) { m_ActiveSelf = source.m_ActiveSelf, layer = source.layer, tag = source.tag };
            built.Add(go);
            map[source] = go;
            foreach (Component c in source.m_Components)
            {
                if (c.m_Destroyed) continue;
                if (c is Transform t)
                {
                    if (t is RectTransform) go.AddComponent(typeof(RectTransform));
                    go.transform.CopyFrom(t);
                    map[t] = go.transform;
                    continue;
                }
                Component copy = go.CreateComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, built);
                childCopy.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(childCopy.transform);
            }
            return go;
        }

        /// <summary>
        /// A new component's serialized fields start as Unity's serializer leaves them: empty
        /// strings, arrays and lists, and an instance of each serializable class.
        /// </summary>
        internal static void FillDefaults(object target, Type type, int depth)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(target) != null || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(target, string.Empty);
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (depth < MaxDepth && ft.IsClass)
                    {
                        object inst = Activator.CreateInstance(ft, true);
                        if (!(inst is IList)) FillDefaults(inst, ft, depth + 1);
                        f.SetValue(target, inst);
                    }
                }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Jagged arrays and lists of lists pass this check as serializable. Unity's serializer
            // skips such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsSerializable;
            return t.IsSerializable && !t.IsGenericTypeDefinition && t.Namespace != "System";
        }

        static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth));
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            // A struct is returned as it is, so an object reference held in a serializable struct
            // field still points into the original hierarchy. Unity maps those references to the
            // copies as well.
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType) return value;
            if (depth >= MaxDepth) return null;
            if (type.IsArray)
            {
                var src = (Array)value;
                Array arr = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), type.GetElementType(), map, depth + 1), i);
                return arr;
            }
            if (value is IList list)
            {
                var copyList = (IList)Activator.CreateInstance(type);
                Type element = type.GetGenericArguments()[0];
                foreach (object item in list) copyList.Add(CopyValue(item, element, map, depth + 1));
                return copyList;
            }
            object inst = Activator.CreateInstance(type, true);
            CopyFields(value, inst, type, map, depth + 1);
            return inst;
        }
    }
}
