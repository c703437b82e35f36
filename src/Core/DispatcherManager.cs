using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// ScriptableObject asset that owns the lookup of the scene's Dispatcher and forwards every
    /// RegisterMainThread overload to it, so callers need only a reference to this asset.
    /// </summary>
    [CreateAssetMenu(fileName = "DispatcherManager", menuName = "Ultraverse/Core/DispatcherManager")]
    public class DispatcherManager : BaseScriptableObject
    {
        /// <summary>
        /// Cached reference; Unity's overloaded null check makes it read as null again once the
        /// Dispatcher object is destroyed, which triggers a fresh lookup.
        /// </summary>
        private Dispatcher currentDispatcherBehavior;

        /// <summary>
        /// Every access goes through the lazy lookup, so a forwarded call works even if OnEnable
        /// ran before a scene existed or the Dispatcher was destroyed since.
        /// </summary>
        public Dispatcher DispatcherBehavior => CreateDispatcherObject();
        private static readonly object lockObject = new object();


        /// <summary>
        /// Resolves the Dispatcher as soon as the asset loads in play mode so the first forwarded
        /// call does not pay for the scene search; in the editor outside play mode it creates none.
        /// </summary>
        private void OnEnable()
        {
            if (Application.isPlaying)
            {
                CreateDispatcherObject();
            }
        }

        /// <summary>
        /// Returns the cached Dispatcher, else an existing one found in loaded scenes, else a new
        /// one; at most one is created per lookup because the search runs first.
        /// </summary>
        private Dispatcher CreateDispatcherObject()
        {
            if (currentDispatcherBehavior == null)
            {
                // The lock is static, so all DispatcherManager assets share it; the cache check
                // above happens outside the lock.
                lock (lockObject)
                {
                    // FindObjectsByType and AddComponent are Unity API calls that must run on the
                    // main thread, so this lookup relies on the first access coming from there.
                    currentDispatcherBehavior = FindObjectsByType<Dispatcher>(FindObjectsSortMode.None).FirstOrDefault();
                    if (currentDispatcherBehavior == null)
                    {
                        var go = new GameObject("Dispatcher");
                        currentDispatcherBehavior = go.AddComponent<Dispatcher>();
                        // Keeps the created Dispatcher alive across scene loads so wrapped
                        // callbacks registered earlier can still run.
                        DontDestroyOnLoad(go);
                    }
                }
            }

            return currentDispatcherBehavior;
        }

        #region RegisterMainThreadAction

        /// <summary>
        /// Each overload returns a wrapper delegate built by the Dispatcher; the caller keeps and
        /// invokes the wrapper, not the original callback.
        /// </summary>
        public Action RegisterMainThread(Action callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Action<T1> RegisterMainThread<T1>(Action<T1> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Action<T1, T2> RegisterMainThread<T1, T2>(Action<T1, T2> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Action<T1, T2, T3> RegisterMainThread<T1, T2, T3>(Action<T1, T2, T3> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Action<T1, T2, T3, T4> RegisterMainThread<T1, T2, T3, T4>(Action<T1, T2, T3, T4> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Action<T1, T2, T3, T4, T5> RegisterMainThread<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Action<T1, T2, T3, T4, T5, T6> RegisterMainThread<T1, T2, T3, T4, T5, T6>(
            Action<T1, T2, T3, T4, T5, T6> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Action<T1, T2, T3, T4, T5, T6, T7> RegisterMainThread<T1, T2, T3, T4, T5, T6, T7>(
            Action<T1, T2, T3, T4, T5, T6, T7> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Action<T1, T2, T3, T4, T5, T6, T7, T8> RegisterMainThread<T1, T2, T3, T4, T5, T6, T7, T8>(
            Action<T1, T2, T3, T4, T5, T6, T7, T8> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        #endregion

        #region RegisterMainThread Function

        /// <summary>
        /// Func overloads hand back the Dispatcher's wrapper with the same signature, so the caller
        /// receives a TResult directly.
        /// </summary>
        public Func<TResult> RegisterMainThread<TResult>(Func<TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, TResult> RegisterMainThread<T1, TResult>(Func<T1, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, T2, TResult> RegisterMainThread<T1, T2, TResult>(Func<T1, T2, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, T2, T3, TResult> RegisterMainThread<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, T2, T3, T4, TResult> RegisterMainThread<T1, T2, T3, T4, TResult>(
            Func<T1, T2, T3, T4, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, T2, T3, T4, T5, TResult> RegisterMainThread<T1, T2, T3, T4, T5, TResult>(
            Func<T1, T2, T3, T4, T5, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, T2, T3, T4, T5, T6, TResult> RegisterMainThread<T1, T2, T3, T4, T5, T6, TResult>(
            Func<T1, T2, T3, T4, T5, T6, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, T2, T3, T4, T5, T6, T7, TResult> RegisterMainThread<T1, T2, T3, T4, T5, T6, T7, TResult>(
            Func<T1, T2, T3, T4, T5, T6, T7, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, T2, T3, T4, T5, T6, T7, T8, TResult>
            RegisterMainThread<T1, T2, T3, T4, T5, T6, T7, T8, TResult>(
                Func<T1, T2, T3, T4, T5, T6, T7, T8, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThread(callback); // Call the method on the Dispatcher instance
        }

        #endregion

        #region RegisterMainThreadAsync

        /// <summary>
        /// Async overloads return a Task-producing wrapper, letting a caller on any thread await
        /// the callback's result.
        /// </summary>
        public Func<Task<TResult>> RegisterMainThreadAsync<TResult>(Func<TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThreadAsync(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, Task<TResult>> RegisterMainThreadAsync<T1, TResult>(Func<T1, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThreadAsync(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, T2, Task<TResult>> RegisterMainThreadAsync<T1, T2, TResult>(Func<T1, T2, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThreadAsync(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, T2, T3, Task<TResult>> RegisterMainThreadAsync<T1, T2, T3, TResult>(
            Func<T1, T2, T3, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThreadAsync(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, T2, T3, T4, Task<TResult>> RegisterMainThreadAsync<T1, T2, T3, T4, TResult>(
            Func<T1, T2, T3, T4, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThreadAsync(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, T2, T3, T4, T5, Task<TResult>> RegisterMainThreadAsync<T1, T2, T3, T4, T5, TResult>(
            Func<T1, T2, T3, T4, T5, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThreadAsync(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, T2, T3, T4, T5, T6, Task<TResult>> RegisterMainThreadAsync<T1, T2, T3, T4, T5, T6, TResult>(
            Func<T1, T2, T3, T4, T5, T6, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThreadAsync(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, T2, T3, T4, T5, T6, T7, Task<TResult>> RegisterMainThreadAsync<T1, T2, T3, T4, T5, T6, T7,
            TResult>(
            Func<T1, T2, T3, T4, T5, T6, T7, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThreadAsync(callback); // Call the method on the Dispatcher instance
        }

        public Func<T1, T2, T3, T4, T5, T6, T7, T8, Task<TResult>>
            RegisterMainThreadAsync<T1, T2, T3, T4, T5, T6, T7, T8, TResult>(
                Func<T1, T2, T3, T4, T5, T6, T7, T8, TResult> callback)
        {
            return DispatcherBehavior.RegisterMainThreadAsync(callback); // Call the method on the Dispatcher instance
        }

        #endregion
    }
}
