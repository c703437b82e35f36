// Stand-in for the engine's message dispatch: finds and calls the lifecycle and message methods
// (Awake, Update, OnTriggerEnter, ...) by name, the way the engine does, and runs coroutines.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    /// <summary>
    /// Finds a message method by name and parameter count, looking first on the given type and then
    /// on each base type up to but not including object, and caches the first match found. It then
    /// invokes that method, logs any exception thrown inside it, and starts a returned IEnumerator
    /// as a coroutine when the target is a MonoBehaviour. Send first tries the one-parameter
    /// overload when the argument fits its parameter type, and otherwise falls back to the
    /// parameterless one. Coroutines steps a coroutine through a stack of nested enumerators until
    /// it yields, and records what it waits for. Ready then checks that record against the frame
    /// phase, and refuses a second Update-phase step in the frame the coroutine last stepped. An
    /// enumerator that throws is logged and ends the whole coroutine.
    /// </summary>
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        /// <summary>The most derived method of that name with that many parameters, or null.</summary>
        internal static MethodInfo Find(Type type, string name, int parameterCount) => cache.GetOrAdd((type, name, parameterCount), key =>
        {
            for (Type t = key.Item1; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(Flags))
                {
                    if (method.Name == key.Item2 && method.GetParameters().Length == key.Item3 && !method.IsGenericMethodDefinition) return method;
                }
            }
            return null;
        });

        internal static bool Has(object target, string name) => Find(target.GetType(), name, 0) != null;

        /// <summary>Calls a parameterless message; exceptions are logged as the engine does.</summary>
        internal static void Call(object target, string name)
        {
            MethodInfo method = Find(target.GetType(), name, 0);
            if (method != null) Run(target, method, null);
        }

        /// <summary>Calls a message with its argument, or without one when the method takes none.</summary>
        internal static bool Send(object target, string name, object argument)
        {
            MethodInfo method = Find(target.GetType(), name, 1);
            if (method != null && (argument == null ? !method.GetParameters()[0].ParameterType.IsValueType : method.GetParameters()[0].ParameterType.IsInstanceOfType(argument)))
            {
                Run(target, method, new[] { argument });
                return true;
            }
            method = Find(target.GetType(), name, 0);
            if (method == null) return false;
            Run(target, method, null);
            return true;
        }

        private static void Run(object target, MethodInfo method, object[] arguments)
        {
            try
            {
                object result = method.Invoke(target, arguments);
                if (result is IEnumerator routine && target is MonoBehaviour behaviour) behaviour.StartCoroutine(routine);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException ?? exception);
            }
        }
    }

    internal static class Coroutines
    {
        private sealed class NextFrame
        {
        }

        private static readonly object nextFrame = new NextFrame();

        /// <summary>Runs the coroutine until its next yield and records what it waits for.</summary>
        internal static void Step(Coroutine coroutine)
        {
            while (!coroutine.done)
            {
                if (coroutine.stack.Count == 0)
                {
                    Finish(coroutine);
                    return;
                }
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    Finish(coroutine);
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    continue;
                }
                object current = top.Current;
                coroutine.lastStepFrame = Time.frameCount;
                switch (current)
                {
                    case IEnumerator nested:
                        coroutine.stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        coroutine.waitUntil = Time.time + wait.seconds;
                        coroutine.waitingFor = wait;
                        return;
                    case Coroutine _:
                    case AsyncOperation _:
                    case WaitForEndOfFrame _:
                    case WaitForFixedUpdate _:
                        coroutine.waitingFor = current;
                        return;
                    default:
                        coroutine.waitingFor = nextFrame;
                        return;
                }
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.done = true;
            coroutine.owner.coroutines.Remove(coroutine);
        }

        /// <summary>Whether the coroutine may go on in this phase of the frame.</summary>
        internal static bool Ready(Coroutine coroutine, Phase phase)
        {
            if (coroutine.done || coroutine.lastStepFrame == Time.frameCount && phase == Phase.Update) return false;
            switch (coroutine.waitingFor)
            {
                case WaitForEndOfFrame _:
                    return phase == Phase.EndOfFrame;
                case WaitForFixedUpdate _:
                    return phase == Phase.FixedUpdate;
                case WaitForSeconds _:
                    return phase == Phase.Update && Time.time >= coroutine.waitUntil;
                case Coroutine other:
                    return phase == Phase.Update && other.done;
                case AsyncOperation operation:
                    return phase == Phase.Update && operation.isDone;
                default:
                    return phase == Phase.Update;
            }
        }
    }

    internal enum Phase
    {
        FixedUpdate,
        Update,
        EndOfFrame
    }
}
