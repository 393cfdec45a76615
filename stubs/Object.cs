// Stand-in for the Unity engine, written for this project so that the game's scripts build and run
// without Unity. It is not Unity's code: only the members the game calls, behaving as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps Unity's null rules through a destroyed flag, clones object trees, and queues Destroy
    /// for the frame loop's later DestroyNow; unlike Unity, Instantiate takes only a GameObject or
    /// component and throws for any other object.
    /// </summary>
    public class Object
    {
        string objectName = "";
        internal bool isDestroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // Unity: a destroyed object compares equal to null.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Unity's ToString appends the type in parentheses; this stub gives the name alone.
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        // Copies a GameObject (or the GameObject of a component) with its children and components.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is GameObject g ? g : original is Component c ? c.gameObject : null;
            if (source == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CloneTree(source, parent, map, pairs);
            copy.name = source.name + "(Clone)";
            foreach (var p in pairs) Serialized.Copy(p.Key, p.Value, map);
            foreach (var p in pairs) p.Value.gameObject.Added(p.Value);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.name);
            g.transform.SetParent(parent);
            g.SetActive(src.activeSelf);
            ((RectTransform)g.transform).CopyFrom((RectTransform)src.transform);
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(d);
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform child in src.transform.children.ToArray())
                if (!child.isDestroyed) CloneTree(child.gameObject, g.transform, map, pairs);
            return g;
        }

        // Unity destroys the object at the end of the current frame.
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            StandIn.Player.pendingDestroy.Add(obj);
        }

        /// <summary>
        /// Unlike Unity, no OnDisable or OnDestroy is sent to destroyed behaviours here.
        /// </summary>
        internal void DestroyNow()
        {
            if (isDestroyed) return;
            if (this is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToArray()) child.gameObject.DestroyNow();
                foreach (Component c in g.components) { c.isDestroyed = true; if (c is MonoBehaviour mb) mb.StopAllCoroutines(); }
                g.transform.SetParent(null);
                isDestroyed = true;
                StandIn.Player.objects.Remove(g);
            }
            else if (this is Component c)
            {
                if (c is Transform) { c.gameObject.DestroyNow(); return; }
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                isDestroyed = true;
                c.gameObject.components.Remove(c);
            }
            else isDestroyed = true;
        }
    }
}
