// Stand-in for the Unity engine, written for this project so that the game's scripts build and run
// without Unity. It is not Unity's code: only the members the game calls, behaving as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // Start, Update, Awake: looked up by name as Unity does; an exception goes to the console.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type k = type; k != null && k != typeof(MonoBehaviour) && m == null; k = k.BaseType)
                m = k.GetMethod(name, AnyInstance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            messages[(type, name)] = m;
            return m;
        }

        internal bool HasMessage(string name) { return FindMessage(GetType(), name) != null; }

        internal void CallMessage(string name)
        {
            MethodInfo m = FindMessage(GetType(), name);
            if (m == null) return;
            try { m.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartByName(methodName, false, null); }

        public Coroutine StartCoroutine(string methodName, object value) { return StartByName(methodName, true, value); }

        Coroutine StartByName(string methodName, bool hasValue, object value)
        {
            MethodInfo method = null;
            for (Type k = GetType(); k != null && method == null; k = k.BaseType)
                foreach (MethodInfo m in k.GetMethods(AnyInstance | BindingFlags.DeclaredOnly))
                    if (m.Name == methodName && typeof(IEnumerator).IsAssignableFrom(m.ReturnType)
                        && m.GetParameters().Length <= 1 && (method == null || m.GetParameters().Length == (hasValue ? 1 : 0)))
                        method = m;
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            ParameterInfo[] ps = method.GetParameters();
            object[] args = new object[ps.Length];
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (hasValue) args[0] = value != null && !pt.IsInstanceOfType(value) && value is IConvertible ? Convert.ChangeType(value, pt) : value;
                else args[0] = ps[0].HasDefaultValue ? ps[0].DefaultValue : (pt.IsValueType ? Activator.CreateInstance(pt) : null);
            }
            IEnumerator routine;
            try { routine = (IEnumerator)method.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
            return Begin(routine, methodName);
        }

        // As in Unity, the coroutine runs at once up to its first yield.
        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            coroutines.Add(co);
            StandIn.Player.coroutines.Add(co);
            co.Step();
            return co;
        }

        // Stops the coroutines that were started by that name.
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in coroutines.ToArray()) if (co.methodName == methodName) co.Stop();
        }

        /// <summary>
        /// Internal here, so game scripts cannot call it, whereas in Unity StopAllCoroutines is
        /// public.
        /// </summary>
        internal void StopAllCoroutines() { foreach (Coroutine co in coroutines.ToArray()) co.Stop(); }

        public static void print(object message) { Debug.Log(message); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
