// Stand-in for Unity's Instantiate: clones an object's whole hierarchy, copies the serialized
// fields (public or [SerializeField]) of every component, and points each reference into the
// original hierarchy at the matching clone. Fields Unity does not serialize keep their initial values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            // Any other object, such as a material or mesh, comes back as the same instance in
            // this stub, while Unity's Instantiate returns a copy.
            if (!(original is GameObject) && !(original is Component))
                return original;

            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = MakeObjects(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> p in new List<KeyValuePair<Object, Object>>(map))
                if (p.Key is Component c && !(c is Transform))
                    CopyFields(c, p.Value, map);

            Transform t = root.transform;
            if (parent != null) t.SetParent(parent, worldSpace);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            EngineHost.Cloned(root);
            return map[original];
        }

        static GameObject MakeObjects(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.activeField = source.activeField;
            go.tag = source.tag;
            go.layer = source.layer;
            go.transform.CopyFrom(source.transform);
            go.transform.parentField = null;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cc = MakeObjects(child.gameObject, map);
                cc.transform.parentField = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f)) continue;
                    object v = f.GetValue(from);
                    if (Copyable(v, 0, out object copy, map)) f.SetValue(to, copy);
                }
            }
        }

        static bool Copyable(object v, int depth, out object copy, Dictionary<Object, Object> map)
        {
            copy = v;
            if (v == null) return true;
            if (v is Object uo)
            {
                if (map.TryGetValue(uo, out Object m)) copy = m;
                return true;
            }
            Type t = v.GetType();
            // Every struct is copied whole here, while Unity serializes a custom struct field only
            // if its type is marked Serializable.
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return true;
            if (depth > 8) return false;
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    if (Copyable(a.GetValue(i), depth + 1, out object e, map)) n.SetValue(e, i);
                copy = n;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                    n.Add(Copyable(item, depth + 1, out object e, map) ? e : null);
                copy = n;
                return true;
            }
            // Dictionaries are copied in this stub, while Unity does not serialize them, so its
            // clones keep the dictionary from the field initializer.
            if (v is IDictionary d && t.IsGenericType)
            {
                IDictionary n = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d)
                    n[e.Key] = Copyable(e.Value, depth + 1, out object c, map) ? c : e.Value;
                copy = n;
                return true;
            }
            if (t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace != "System" && !t.Namespace.StartsWith("System."))
            {
                object n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map);
                if (v is Events.UnityEventBase ue) ((Events.UnityEventBase)n).CopyPersistent(ue);
                copy = n;
                return true;
            }
            return false;
        }
    }
}
