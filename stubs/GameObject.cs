// Stand-in for the Unity engine, written for this project so that the game's scripts build and run
// without Unity. It is not Unity's code: only the members the game calls, behaving as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly RectTransform rectTransform;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            rectTransform = new RectTransform();
            Attach(rectTransform);
            StandIn.Player.objects.Add(this);
        }

        // Always a RectTransform (every object of this game sits on a canvas).
        public Transform transform { get { return rectTransform; } }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !isDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (!value) StopCoroutinesBelow(this); // Unity stops coroutines of deactivated objects
        }

        static void StopCoroutinesBelow(GameObject g)
        {
            foreach (Component c in g.components) if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            foreach (Transform child in g.transform.children) StopCoroutinesBelow(child.gameObject);
        }

        // Every object here stands in for one of the real scene or a prefab, which carries the
        // components its scripts ask for: a missing one is added (abstract types excepted).
        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.isDestroyed) return t;
            Type type = typeof(T);
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return default(T);
            return (T)(object)AddComponent(type);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Added(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        // After a component is added: placeholders for its null serialized references, the host's
        // hook, then Awake.
        internal void Added(Component c)
        {
            Serialized.FillPlaceholders(c);
            StandIn.Player.ComponentAdded?.Invoke(c);
            if (c is MonoBehaviour mb) mb.CallMessage("Awake");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        // Plain: the local position plus the parents' positions (no parent scale or rotation).
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
        }

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public void SetParent(Transform newParent)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        internal void CopyFrom(RectTransform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            localRotation = other.localRotation;
            sizeDelta = other.sizeDelta;
        }
    }

    // Serialized references as Unity sees them: public or [SerializeField] instance fields.
    static class Serialized
    {
        static int depth;

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static bool IsReference(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

        static bool IsStub(Type t) { return t.Assembly == typeof(Object).Assembly; }

        // The game's classes in the hierarchy of a component (the stand-in's own types hold no such fields).
        static IEnumerable<FieldInfo> GameFields(Type type)
        {
            for (Type k = type; k != null && !IsStub(k); k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        // A null reference gets a blank placeholder object named after the field, child of the
        // component's object; an array made by its initializer gets blank elements "field[i]".
        // A serialized list or array left null is made empty, as Unity's serializer does.
        internal static void FillPlaceholders(Component c)
        {
            if (depth > 4) return;
            depth++;
            try
            {
                foreach (FieldInfo f in GameFields(c.GetType()))
                {
                    Type ft = f.FieldType;
                    object value = f.GetValue(c);
                    if (IsReference(ft))
                    {
                        if (value == null) f.SetValue(c, Placeholder(f.Name, ft, c.transform));
                    }
                    else if (ft.IsArray)
                    {
                        var array = (Array)value;
                        if (array == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                        else if (IsReference(ft.GetElementType()))
                            for (int i = 0; i < array.Length; i++)
                                if (array.GetValue(i) == null) array.SetValue(Placeholder(f.Name + "[" + i + "]", ft.GetElementType(), c.transform), i);
                    }
                    else if (value == null && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(c, Activator.CreateInstance(ft));
                }
            }
            finally { depth--; }
        }

        static object Placeholder(string name, Type type, Transform parent)
        {
            if (type != typeof(GameObject) && (type.IsAbstract || type == typeof(Component))) return null;
            var g = new GameObject(name);
            g.transform.SetParent(parent);
            if (type == typeof(GameObject)) return g;
            return g.AddComponent(type);
        }

        // Instantiate: the copy takes the original's serialized values (the stand-in's own components
        // all their state); references into the copied hierarchy point at the copies.
        internal static void Copy(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type k = from.GetType(); k != null && k != typeof(Component); k = k.BaseType)
            {
                if (k == typeof(MonoBehaviour)) continue;
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    if (!IsStub(k) && !IsSerialized(f)) continue;
                    if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Array array)
            {
                var result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) result.SetValue(Remap(array.GetValue(i), map), i);
                return result;
            }
            if (value is System.Collections.IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var result = (System.Collections.IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) result.Add(Remap(item, map));
                return result;
            }
            return value;
        }
    }
}
