// Stand-in for Unity's Object.Instantiate: clones a GameObject hierarchy with its components, copies the
// serialized fields (public or [SerializeField], not [NonSerialized]) and points every reference into the
// cloned hierarchy (component fields, arrays, lists, UnityEvent listeners) at the clone, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            if (ReferenceEquals(srcGo, null) && original is Component) srcGo = ((Component)original).gameObject;
            if (ReferenceEquals(srcGo, null)) return CloneAsset(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = BuildHierarchy(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
            {
                Component src = pair.Key as Component;
                if (!ReferenceEquals(src, null)) CopyFields(src, pair.Value, src.GetType(), map);
            }
            List<GameObject> all = new List<GameObject>();
            foreach (Object o in map.Values)
                if (o is GameObject) all.Add((GameObject)o);
            if (!ReferenceEquals(srcGo.transform.parent, null))
            {
                // the copy of a child starts where the original is in the world
                root.transform.localPosition = srcGo.transform.position;
                root.transform.localRotation = srcGo.transform.rotation;
                root.transform.localScale = srcGo.transform.lossyScale;
            }
            foreach (GameObject go in all) Host.Register(go);
            if (root.activeInHierarchy) Host.Activate(root);
            return map[original];
        }

        static GameObject BuildHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, false);
            go.activeSelfFlag = src.activeSelfFlag;
            if (src.transform is RectTransform) go.ReplaceTransform(new RectTransform());
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                if (child.destroyed) continue;
                GameObject childCopy = BuildHierarchy(child.gameObject, map);
                childCopy.transform.AttachRaw(go.transform);
            }
            return go;
        }

        static bool IsStandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

        /// <summary>Unity serializes public fields and [SerializeField] ones, never [NonSerialized], static, readonly or const ones;
        /// the stand-in's own components keep every field not marked [NonSerialized].</summary>
        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
            if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (IsStandIn(f.DeclaringType)) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (!IsSerialized(f)) continue;
                    if (!IsStandIn(f.DeclaringType) && !IsSerializableType(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (IsStandIn(t)) return true;
            if (t.IsGenericType || t.IsInterface || t.IsAbstract) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A null field stays null and an object keeps its runtime type here, while Unity
            // copies by the declared field type: there a null array, list or plain [Serializable]
            // class field comes back as an empty or default-constructed one, and a derived
            // instance becomes the declared type.
            if (value == null) return null;
            Object uo = value as Object;
            if (!ReferenceEquals(uo, null))
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            UnityEventBase ev = value as UnityEventBase;
            if (ev != null) return ev.CloneRemapped(o => { Object m; return map.TryGetValue(o, out m) ? m : o; });
            Array arr = value as Array;
            if (arr != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (t.IsValueType)
            {
                if (IsStandIn(t)) return value;
                object boxed = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, boxed, t, map);
                return boxed;
            }
            if (IsStandIn(t) || !(t.IsDefined(typeof(SerializableAttribute), false))) return value;
            // [Serializable] plain class: a deep copy, as Unity serializes it by value
            object obj = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, obj, t, map);
            return obj;
        }

        static Object CloneAsset(Object original)
        {
            Material m = original as Material;
            if (m != null) return new Material(m) { name = m.name + "(Clone)" };
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, original.GetType(), new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
