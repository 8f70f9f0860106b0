// Stand-in for the Unity engine: Object (destroyed-is-null, Instantiate's deep copy, Find, Destroy) and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name;
        protected Object() { }
        public string name
        {
            get => this is Component c ? c.gameObject.name : _name;
            set { if (this is Component c) c.gameObject.name = value; else _name = value; }
        }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (ReferenceEquals(a, null) || ReferenceEquals(b, null)) && !Alive(a) && !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Host.doomed.Add(obj);
        public static void DontDestroyOnLoad(Object obj) => (obj as GameObject ?? ((Component)obj).gameObject).transform.root.gameObject.keep = true;
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type) => Host.Scene().SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        // Copies the whole hierarchy of a GameObject (or of a component's GameObject) into the scene.
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<Component>();
            // A ScriptableObject or other Object that is neither a GameObject nor a Component
            // throws InvalidCastException here, while Unity clones it on its own.
            var copy = Clone(original as GameObject ?? ((Component)(object)original).gameObject, map, pairs);
            foreach (var c in pairs) CopyFields(c, map[c], map);
            Host.Wake(copy);
            return (T)map[original];
        }

        static GameObject Clone(GameObject src, Dictionary<Object, Object> map, List<Component> pairs)
        {
            var go = new GameObject(src.name + (map.Count == 0 ? "(Clone)" : "")) { active = src.active };
            map[src] = go;
            foreach (var c in src.components)
            {
                map[c] = c is Transform ? go.transform : go.Add(c.GetType());
                pairs.Add(c);
            }
            foreach (var child in src.transform.children) Clone(child.gameObject, map, pairs).transform.Attach(go.transform);
            return go;
        }

        // Unity's serialization rules: public fields of serializable types; the engine's own types keep all their state.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool engine = t.Assembly == typeof(Object).Assembly && t.Namespace?.StartsWith("UnityEngine") == true;
                    // Private fields marked with SerializeField are not copied for types outside
                    // the engine, unlike Unity, which copies them on Instantiate.
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || engine) && Serializable(f.FieldType, engine))
                        f.SetValue(dst, Copy(f.GetValue(src), map));
                }
        }

        static bool Serializable(Type t, bool engine)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return engine;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), engine);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], engine);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsValueType && t.Namespace == "UnityEngine"
                || (t.IsDefined(typeof(SerializableAttribute), false) || engine && t.IsClass) && !t.IsAbstract && !t.IsGenericTypeDefinition && t.Assembly != typeof(object).Assembly;
        }

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: case string: return v;
                case Object o: return map.TryGetValue(o, out var n) ? n : o;
                case Delegate d: return d.Target is Object t && map.TryGetValue(t, out var nt) ? Delegate.CreateDelegate(d.GetType(), nt, d.Method) : d;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
                    return arr;
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var x in l) list.Add(Copy(x, map));
                    return list;
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || type.IsValueType && type.Namespace == "UnityEngine") return v;
            var c = Activator.CreateInstance(type, true);
            CopyFields(v, c, map);
            return c;
        }
    }

    public class ScriptableObject : Object { }
}
