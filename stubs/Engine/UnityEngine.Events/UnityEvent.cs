// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityEvent<T0,T1>, UnityAction): runtime
// listeners added in code, and serialized persistent calls (target object, method name) that
// Instantiate copies with the target remapped into the clone; Invoke calls the persistent ones first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>One call wired in the editor: a method of a target object, found by name when invoked.</summary>
    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal Object target;
        [SerializeField] internal string methodName;
        [SerializeField] internal bool withArgument;
        [SerializeField] internal string argument;

        internal void Invoke(object[] arguments)
        {
            if (target == null) return;
            // Only a string argument can be stored here; Unity's persistent calls can also hold an
            // int, float, bool or object argument.
            if (withArgument) arguments = new object[] { argument };
            MethodInfo method = Find(target.GetType(), arguments);
            if (method == null)
            {
                Debug.LogError("UnityEvent: no method " + methodName + " on " + target.GetType().Name + " for this event.");
                return;
            }
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : arguments);
            }
            catch (TargetInvocationException exception)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException ?? exception).Throw();
            }
        }

        private MethodInfo Find(Type type, object[] arguments)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo[] named = type.GetMethods(flags).Where(m => m.Name == methodName && !m.IsGenericMethodDefinition).ToArray();
            return named.FirstOrDefault(m => Accepts(m.GetParameters(), arguments)) ?? named.FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        private static bool Accepts(ParameterInfo[] parameters, object[] arguments)
        {
            if (parameters.Length != arguments.Length || parameters.Length == 0) return false;
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (arguments[i] == null ? type.IsValueType : !type.IsInstanceOfType(arguments[i])) return false;
            }
            return true;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        private readonly List<(Delegate call, Action<object[]> run)> listeners = new List<(Delegate, Action<object[]>)>();

        internal void AddPersistentCall(Object target, string methodName) => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

        internal void AddPersistentCall(Object target, string methodName, string argument) => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, withArgument = true, argument = argument });

        protected void AddDelegate(Delegate call, Action<object[]> run) => listeners.Add((call, run));

        /// <summary>
        /// Only the first matching listener is removed here; Unity's RemoveListener removes every
        /// registration of the same method and target.
        /// </summary>
        protected void RemoveDelegate(Delegate call)
        {
            int index = listeners.FindIndex(l => Equals(l.call, call));
            if (index >= 0) listeners.RemoveAt(index);
        }

        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>Calls the persistent calls, then the listeners added in code; an exception goes to the caller.</summary>
        protected void InvokeAll(object[] arguments)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray()) call.Invoke(arguments);
            foreach ((Delegate _, Action<object[]> run) in listeners.ToArray()) run(arguments);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call, _ => call());

        public void RemoveListener(UnityAction call) => RemoveDelegate(call);

        public void Invoke() => InvokeAll(Array.Empty<object>());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call, a => call((T0)a[0]));

        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);

        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 });
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call, a => call((T0)a[0], (T1)a[1]));

        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);

        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(new object[] { arg0, arg1 });
    }
}
