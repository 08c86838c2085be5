// Stand-in for what Unity's serializer does to scripts: which fields are serialized, the empty values it gives null
// arrays, lists, events and [Serializable] classes, and Instantiate's copy of a whole tree with references into the
// tree pointed at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly engine = typeof(Object).Assembly;

        // Public or [SerializeField] instance fields of a script; every field of the stand-in's own components but
        // its [NonSerialized] bookkeeping.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    bool own = t.Assembly == engine;
                    if (own || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)))
                        list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // In this stub, jagged arrays and nested lists pass this check, while Unity's
            // serializer skips fields of such nested container types.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return t.Assembly == engine || t.IsSerializable;
            return t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface
                   && !(t.IsGenericType && t.Namespace == "System.Collections.Generic");
        }

        // Null arrays, lists, events and [Serializable] classes start empty, as Unity's serializer leaves them.
        internal static void FillDefaults(object target)
        {
            if (target.GetType().Assembly == engine) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                object empty = Empty(f.FieldType, 0);
                if (empty != null) f.SetValue(target, empty);
            }
        }

        static object Empty(Type t, int depth)
        {
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType || t.IsAbstract || depth > 7) return null;
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            object o = Activator.CreateInstance(t, true);
            if (!typeof(UnityEventBase).IsAssignableFrom(t) && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                foreach (FieldInfo f in SerializedFields(t))
                    if (f.GetValue(o) == null) f.SetValue(o, Empty(f.FieldType, depth + 1));
            return o;
        }

        internal static T Instantiate<T>(T original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source.transform, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from)
                    CopyFields(from, (Component)pair.Value, map);

            Transform t = copy.transform;
            Vector3 worldPosition = source.transform.position;
            Quaternion worldRotation = source.transform.rotation;
            copy.isPrefab = false;
            if (parent != null)
            {
                Engine.roots.Remove(copy);
                t.parentValue = parent;
                parent.children.Add(t);
            }
            if (position.HasValue)
            {
                t.rotation = rotation ?? Quaternion.identity;
                t.position = position.Value;
            }
            else if (worldSpace && parent != null)
            {
                t.rotation = worldRotation;
                t.position = worldPosition;
            }
            if (copy.activeInHierarchy) Engine.Activate(copy);
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }

        static GameObject CloneTree(Transform from, Dictionary<Object, Object> map)
        {
            GameObject src = from.gameObject;
            var go = new GameObject(src.name, false, from is RectTransform);
            Engine.roots.Remove(go);
            go.activeSelfValue = src.activeSelfValue;
            go.tagValue = src.tagValue;
            map[src] = go;
            map[from] = go.transform;
            foreach (Component c in src.components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObjectValue = go;
                go.components.Add(nc);
                map[c] = nc;
                if (c is Behaviour b) ((Behaviour)nc).enabledValue = b.enabledValue;
            }
            foreach (Transform child in from.children)
            {
                GameObject cgo = CloneTree(child, map);
                cgo.transform.parentValue = go.transform;
                go.transform.children.Add(cgo.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map));
            FillDefaults(to);
        }

        static object Copy(object value, Type type, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case UnityEventBase e:
                    return e.CopyPersistent(map);
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), a.GetType().GetElementType(), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(value.GetType());
                    Type et = value.GetType().GetGenericArguments()[0];
                    foreach (object item in list) nl.Add(Copy(item, et, map));
                    return nl;
            }
            Type vt = value.GetType();
            if (vt.IsValueType || vt.Assembly == engine) return value;
            if (!vt.IsSerializable) return value;
            // The copy takes the value's runtime type. Unity's serializer, without
            // [SerializeReference], rebuilds the field's declared type and drops a subclass's
            // extra fields.
            object o2 = Activator.CreateInstance(vt, true);
            CopyFields(value, o2, map);
            return o2;
        }
    }
}
