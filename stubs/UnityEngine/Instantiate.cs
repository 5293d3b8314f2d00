// Stand-in for the Unity engine (UnityEngine): plain, only what the game scripts, the example and the tests call.
// Instantiate: copies a hierarchy with the fields Unity serializes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly object Skip = new object();

        // The copy is named "<name>(Clone)"; references into the copied hierarchy point at the copies;
        // public and [SerializeField] fields are copied ([Serializable] classes, arrays and lists deeply);
        // other fields start fresh. An active copy wakes at once (Awake, OnEnable).
        internal static T Clone<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject copy = CopyTree(src, map, sources);
            foreach (Component c in sources)
            {
                CopyFields(c, map[c], map);
                Fill(map[c]);
            }
            copy.name = src.name + "(Clone)";
            Transform t = copy.transform;
            if (!(parent is null))
            {
                t.AttachTo(parent);
            }
            if (place)
            {
                t.position = position;
                t.rotation = rotation;
            }
            else if (parent is null)
            {
                t.localPosition = src.transform.position;
                t.localRotation = src.transform.rotation;
            }
            if (copy.activeInHierarchy)
            {
                EngineHost.ActivationChanged(copy, true);
            }
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject g = new GameObject(src.name, src.transform is RectTransform);
            g.tag = src.tag;
            g.layer = src.layer;
            g.activeSelfField = src.activeSelfField;
            map[src] = g;
            foreach (Component c in src.components)
            {
                Component d = c is Transform ? g.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform))
                {
                    g.Attach(d);
                }
                map[c] = d;
                sources.Add(c);
            }
            foreach (Transform child in src.transform.children)
            {
                CopyTree(child.gameObject, map, sources).transform.AttachTo(g.transform);
            }
            return g;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                object v = CopyValue(f.GetValue(src), map);
                if (v != Skip)
                {
                    f.SetValue(dst, v);
                }
            }
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is null)
            {
                return null;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            Type t = v.GetType();
            if (t.IsValueType || v is string)
            {
                return v;
            }
            bool isList = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
            if (v is IList items && (isList || t.IsArray && t.GetArrayRank() == 1))
            {
                IList copy = isList ? (IList)Activator.CreateInstance(t) : Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    object e = CopyValue(items[i], map);
                    if (isList)
                    {
                        copy.Add(e == Skip ? null : e);
                    }
                    else
                    {
                        copy[i] = e == Skip ? null : e;
                    }
                }
                return copy;
            }
            if (IsSerializableClass(t))
            {
                // The copy takes the value's own runtime type, so an instance of a subclass stays
                // that subclass; Unity's serializer, for a plain field without
                // [SerializeReference], rebuilds the value as the field's declared type and drops
                // the subclass's extra fields.
                object copy = New(t);
                CopyFields(v, copy, map);
                return copy;
            }
            return Skip;
        }

        // A [Serializable] class of the game (not a System one, not generic) is copied field by field.
        private static bool IsSerializableClass(Type t) =>
            t.IsDefined(typeof(SerializableAttribute), false) && t.IsClass && !t.IsAbstract && !t.IsGenericType
            && !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

        // With the parameterless constructor when there is one (field initialisers), as Unity does.
        private static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        // As Unity's serializer leaves them: serialized strings, arrays, lists and [Serializable] class
        // fields are never null ("", empty, a new instance). Run on added components, on the objects of a
        // built scene (they stand for a scene file) and on copies.
        internal static void Fill(object o)
        {
            foreach (FieldInfo f in SerializedFields(o.GetType()))
            {
                Type t = f.FieldType;
                object v = f.GetValue(o);
                if (v is null)
                {
                    v = t == typeof(string) ? ""
                        : t.IsArray && t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0)
                        : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(t)
                        : IsSerializableClass(t) ? New(t)
                        : null;
                    if (v is null)
                    {
                        continue;
                    }
                    f.SetValue(o, v);
                }
                if (IsSerializableClass(v.GetType()))
                {
                    Fill(v);
                }
                else if (v is IList list && !(v is Object))
                {
                    foreach (object item in list)
                    {
                        if (!(item is null) && IsSerializableClass(item.GetType()))
                        {
                            Fill(item);
                        }
                    }
                }
            }
        }

        // Public or [SerializeField] instance fields, not readonly or [NonSerialized], base classes too.
        private static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        fields.Add(f);
                    }
                }
            }
            return fieldCache[type] = fields.ToArray();
        }
    }
}
