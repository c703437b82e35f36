/*
 * Lets code on any thread hand work to Unity's main thread. Each RegisterMainThread overload wraps
 * a callback in a delegate of the same shape; calling that delegate queues a closure over its
 * arguments, and Update drains the queue each frame. Action overloads return at once, Func
 * overloads block until the main thread has run the callback, and the Async overloads return a
 * task to await instead. Complete runs each queued Func and settles its task, and ConvertTo turns
 * the boxed object result back into TResult.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

using UnityEngine;

namespace Core
{
    /// <summary>
    /// Provides functionality to dynamically register methods with varying arguments to be invoked on the main thread.
    /// </summary>
    public class Dispatcher : MonoBehaviour
    {
        /// <summary>
        /// Shared between any thread that calls a wrapper, which enqueues, and the main thread in
        /// Update, the only place that dequeues; ConcurrentQueue lets both sides work without an
        /// explicit lock.
        /// </summary>
        private ConcurrentQueue<Action> invokeActions;

        /// <summary>
        /// Created here rather than at declaration, so enqueuing before the first enable throws
        /// NullReferenceException; re-enabling keeps any pending work.
        /// </summary>
        private void OnEnable()
        {
            invokeActions ??= new ConcurrentQueue<Action>();
        }

        /// <summary>
        /// Runs on the main thread each frame and dequeues until the queue is empty, so work
        /// enqueued while the loop runs, even by a callback itself, still runs in the same frame.
        /// If a plain Action callback throws, the exception leaves Update and the remaining items
        /// wait for the next frame; Func callbacks do not throw here because Complete catches for
        /// them.
        /// </summary>
        private void Update()
        {
            while (invokeActions.TryDequeue(out var action))
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// The returned Action may be called from any thread. Each call only enqueues callback and
        /// returns, so the caller neither waits for the callback nor sees its exceptions, which
        /// surface in Update instead.
        /// </summary>
        public Action RegisterMainThread(Action callback)
        {
            return () =>
            {
                invokeActions.Enqueue(callback);
            };
        }
        
        public Action<T1> RegisterMainThread<T1>(Action<T1> callback)
        {
            return (arg1) =>
            {
                // Arguments are captured when the wrapper is called, not when the callback runs.
                // wrapper(5) followed by wrapper(6) queues two closures that run callback(5) and
                // then callback(6), since the queue is first in, first out.
                invokeActions.Enqueue(() =>
                {
                    callback(arg1);
                });
            };
        }
        
        /// <summary>
        /// The two- to eight-argument Action forms repeat the one-argument pattern and differ only
        /// in how many arguments the closure captures.
        /// </summary>
        public Action<T1, T2> RegisterMainThread<T1, T2>(Action<T1, T2> callback)
        {
            return (arg1, arg2) =>
            {
                invokeActions.Enqueue(() =>
                {
                    callback(arg1, arg2);
                });
            };
        }
        
        public Action<T1, T2, T3> RegisterMainThread<T1, T2, T3>(Action<T1, T2, T3> callback)
        {
            return (arg1, arg2, arg3) =>
            {
                invokeActions.Enqueue(() =>
                {
                    callback(arg1, arg2, arg3);
                });
            };
        }
        
        public Action<T1, T2, T3, T4> RegisterMainThread<T1, T2, T3, T4>(Action<T1, T2, T3, T4> callback)
        {
            return (arg1, arg2, arg3, arg4) =>
            {
                invokeActions.Enqueue(() =>
                {
                    callback(arg1, arg2, arg3, arg4);
                });
            };
        }
        
        public Action<T1, T2, T3, T4, T5> RegisterMainThread<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> callback)
        {
            return (arg1, arg2, arg3, arg4, arg5) =>
            {
                invokeActions.Enqueue(() =>
                {
                    callback(arg1, arg2, arg3, arg4, arg5);
                });
            };
        }

        public Action<T1, T2, T3, T4, T5, T6> RegisterMainThread<T1, T2, T3, T4, T5, T6>(Action<T1, T2, T3, T4, T5, T6> callback)
        {
            return (arg1, arg2, arg3, arg4, arg5, arg6) =>
            {
                invokeActions.Enqueue(() =>
                {
                    callback(arg1, arg2, arg3, arg4, arg5, arg6);
                });
            };
        }

        public Action<T1, T2, T3, T4, T5, T6, T7> RegisterMainThread<T1, T2, T3, T4, T5, T6, T7>(Action<T1, T2, T3, T4, T5, T6, T7> callback)
        {
            return (arg1, arg2, arg3, arg4, arg5, arg6, arg7) =>
            {
                invokeActions.Enqueue(() =>
                {
                    callback(arg1, arg2, arg3, arg4, arg5, arg6, arg7);
                });
            };
        }
        
        public Action<T1, T2, T3, T4, T5, T6, T7, T8> RegisterMainThread<T1, T2, T3, T4, T5, T6, T7, T8>(Action<T1, T2, T3, T4, T5, T6, T7, T8> callback)
        {
            return (arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8) =>
            {
                invokeActions.Enqueue(() =>
                {
                    callback(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8);
                });
            };
        }
        
        /// <summary>
        /// Synchronous form: the returned Func enqueues the call, then holds the calling thread
        /// until the main thread has produced the result.
        /// </summary>
        public Func<TResult> RegisterMainThread<TResult>(Func<TResult> callback)
        {
            return () =>
            {
                // A fresh completion source is made per call and typed object, so one Complete
                // helper serves every overload. The result travels boxed, and ConvertTo restores
                // TResult.
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                
                invokeActions.Enqueue(() =>
                {
                    // A throwing callback faults the task, so the waiting caller gets the exception
                    // instead of blocking.
                    Complete(resultTaskCompletionSource, () => callback());
                });

                // Task.Result blocks the calling thread until Update has run the queued closure.
                // Called on the main thread, Update cannot run during the wait, so it never ends;
                // these wrappers are for other threads. A faulted task makes Result throw an
                // AggregateException that wraps the callback's exception.
                return ConvertTo<TResult>(resultTaskCompletionSource.Task.Result);
            };

        }

        /// <summary>
        /// The argument overloads block the same way. For example, a wrapper over (int x) =&gt; x *
        /// 2 called as wrapper(21) on a worker thread returns 42 once the next Update has run it.
        /// </summary>
        public Func<T1, TResult> RegisterMainThread<T1, TResult>(Func<T1, TResult> callback)
        {
            return (arg1) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1));
                });

                return ConvertTo<TResult>(resultTaskCompletionSource.Task.Result);
            };
        }   
        
        public Func<T1, T2, TResult> RegisterMainThread<T1, T2, TResult>(Func<T1, T2, TResult> callback)
        {
            return (arg1, arg2) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1, arg2));
                });


                return ConvertTo<TResult>(resultTaskCompletionSource.Task.Result);
            };
        }
        
        public Func<T1, T2, T3, TResult> RegisterMainThread<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> callback)
        {
            return (arg1, arg2, arg3) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1, arg2, arg3));
                });


                return ConvertTo<TResult>(resultTaskCompletionSource.Task.Result);
            };
        }
        
        public Func<T1, T2, T3, T4, TResult> RegisterMainThread<T1, T2, T3, T4, TResult>(Func<T1, T2, T3, T4, TResult> callback)
        {
            return (arg1, arg2, arg3, arg4) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1, arg2, arg3, arg4));
                });

                return ConvertTo<TResult>(resultTaskCompletionSource.Task.Result);
            };
        }
        
        public Func<T1, T2, T3, T4, T5, TResult> RegisterMainThread<T1, T2, T3, T4, T5, TResult>(Func<T1, T2, T3, T4, T5, TResult> callback)
        {
            return (arg1, arg2, arg3, arg4, arg5) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1, arg2, arg3, arg4, arg5));
                });


                return ConvertTo<TResult>(resultTaskCompletionSource.Task.Result);
            };
        }

        public Func<T1, T2, T3, T4, T5, T6, TResult> RegisterMainThread<T1, T2, T3, T4, T5, T6, TResult>(Func<T1, T2, T3, T4, T5, T6, TResult> callback)
        {
            return (arg1, arg2, arg3, arg4, arg5, arg6) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1, arg2, arg3, arg4, arg5, arg6));
                });


                return ConvertTo<TResult>(resultTaskCompletionSource.Task.Result);
            };
        }
        
        public Func<T1, T2, T3, T4, T5, T6, T7, TResult> RegisterMainThread<T1, T2, T3, T4, T5, T6, T7, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, TResult> callback)
        {
            return (arg1, arg2, arg3, arg4, arg5, arg6, arg7) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1, arg2, arg3, arg4, arg5, arg6, arg7));
                });


                return ConvertTo<TResult>(resultTaskCompletionSource.Task.Result);
            };
        }
        
        /// <summary>
        /// The widest synchronous form; as with the others, every call makes its own completion
        /// source, so concurrent callers never share a result.
        /// </summary>
        public Func<T1, T2, T3, T4, T5, T6, T7, T8, TResult> RegisterMainThread<T1, T2, T3, T4, T5, T6, T7, T8, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, T8, TResult> callback)
        {
            return (arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8));
                });


                return ConvertTo<TResult>(resultTaskCompletionSource.Task.Result);
            };
        }
        
        /// <summary>
        /// Asynchronous form: instead of blocking, the returned Func hands back a task that
        /// completes after the main thread has run the callback.
        /// </summary>
        public Func<Task<TResult>> RegisterMainThreadAsync<TResult>(Func<TResult> callback)
        {
            return async () =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    // A throwing callback faults the task, so the await resumes with the exception.
                    Complete(resultTaskCompletionSource, () => callback());
                });

                // await suspends without holding the thread, so even a main-thread caller lets
                // Update run and complete the task. Unlike Task.Result, await rethrows the
                // callback's own exception rather than an AggregateException.
                return ConvertTo<TResult>(await resultTaskCompletionSource.Task);
            };
        }

        /// <summary>
        /// The argument overloads follow the same pattern, capturing their arguments when called
        /// just as the Action forms do.
        /// </summary>
        public Func<T1, Task<TResult>> RegisterMainThreadAsync<T1, TResult>(Func<T1, TResult> callback)
        {
            return async (arg1) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1));
                });

                return ConvertTo<TResult>(await resultTaskCompletionSource.Task);
            };
        }
        
        public Func<T1, T2, Task<TResult>> RegisterMainThreadAsync<T1, T2, TResult>(Func<T1, T2, TResult> callback)
        {
            return async (arg1, arg2) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1, arg2));
                });

                return ConvertTo<TResult>(await resultTaskCompletionSource.Task);
            };
        }
        
        public Func<T1, T2, T3, Task<TResult>> RegisterMainThreadAsync<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> callback)
        {
            return async (arg1, arg2, arg3) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1, arg2, arg3));
                });

                return ConvertTo<TResult>(await resultTaskCompletionSource.Task);
            };
        }
        
        public Func<T1, T2, T3, T4, Task<TResult>> RegisterMainThreadAsync<T1, T2, T3, T4, TResult>(Func<T1, T2, T3, T4, TResult> callback)
        {
            return async (arg1, arg2, arg3, arg4) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1, arg2, arg3, arg4));
                });

                return ConvertTo<TResult>(await resultTaskCompletionSource.Task);
            };
        }
        
        public Func<T1, T2, T3, T4, T5, Task<TResult>> RegisterMainThreadAsync<T1, T2, T3, T4, T5, TResult>(Func<T1, T2, T3, T4, T5, TResult> callback)
        {
            return async (arg1, arg2, arg3, arg4, arg5) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1, arg2, arg3, arg4, arg5));
                });


                return ConvertTo<TResult>(await resultTaskCompletionSource.Task);
            };
        }

        public Func<T1, T2, T3, T4, T5, T6, Task<TResult>> RegisterMainThreadAsync<T1, T2, T3, T4, T5, T6, TResult>(Func<T1, T2, T3, T4, T5, T6, TResult> callback)
        {
            return async (arg1, arg2, arg3, arg4, arg5, arg6) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1, arg2, arg3, arg4, arg5, arg6));
                });


                return ConvertTo<TResult>(await resultTaskCompletionSource.Task);
            };
        }
        
        public Func<T1, T2, T3, T4, T5, T6, T7, Task<TResult>> RegisterMainThreadAsync<T1, T2, T3, T4, T5, T6, T7, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, TResult> callback)
        {
            return async (arg1, arg2, arg3, arg4, arg5, arg6, arg7) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1, arg2, arg3, arg4, arg5, arg6, arg7));
                });


                return ConvertTo<TResult>(await resultTaskCompletionSource.Task);
            };
        }
        
        /// <summary>
        /// Each call enqueues exactly one closure and returns one task, and nothing is cached
        /// between calls, so invoking the wrapper twice runs the callback twice.
        /// </summary>
        public Func<T1, T2, T3, T4, T5, T6, T7, T8, Task<TResult>> RegisterMainThreadAsync<T1, T2, T3, T4, T5, T6, T7, T8, TResult>(Func<T1, T2, T3, T4, T5, T6, T7, T8, TResult> callback)
        {
            return async (arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8) =>
            {
                var resultTaskCompletionSource = new TaskCompletionSource<object>();
                invokeActions.Enqueue(() =>
                {
                    Complete(resultTaskCompletionSource, () => callback(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8));
                });


                return ConvertTo<TResult>(await resultTaskCompletionSource.Task);
            };
        }

        /// <summary>
        /// Runs the callback and completes the task with its result, or faults it when the callback
        /// throws, so the waiting or awaiting caller always resumes.
        /// </summary>
        private static void Complete(TaskCompletionSource<object> resultTaskCompletionSource, Func<object> callback)
        {
            try
            {
                // callback is the caller's typed Func adapted to Func<object>, so a value-type
                // result such as an int arrives boxed.
                var result = callback();

                resultTaskCompletionSource.SetResult(result);
            }
            catch (Exception exception)
            {
                resultTaskCompletionSource.SetException(exception);
            }
        }

        /// <summary>
        /// Unboxes or casts the result back to TResult; only the null case needs more than the
        /// first check.
        /// </summary>
        private TResult ConvertTo<TResult>(object input)
        {
            // Any non-null result the callback returned passes this test: a boxed 42 with TResult
            // int returns 42, and a boxed int also matches TResult int?.
            if (input is TResult castResult)
            {
                return castResult;
            }

            try
            {
                // Only a null result gets here. ChangeType returns null for a reference type and
                // throws InvalidCastException for a value type, including Nullable. Other
                // exceptions it may throw, such as FormatException or OverflowException, are not
                // caught.
                return (TResult)Convert.ChangeType(input, typeof(TResult));
            }
            catch (InvalidCastException)
            {
                // default is 0 for int, false for bool, and null for reference and Nullable types,
                // so a null int? result still comes back as null.
                return default;
            }
        }
    }
}
