/*
 * Wraps RSG promises so that a handler runs through MainThreadExecutor.Execute. Each method
 * creates a result promise, returns it at once, and settles it later from the source promise or
 * from inside the handler. The Then variants forward a rejection straight to the result without
 * the main thread, and the Catch variants forward a resolution the same way. An exception thrown
 * by a handler rejects the result.
 */
using System;
using AlreNor.Tools.Unity;
using RSG;

namespace AlreNor.Tools.Extensions
{
    /// <summary>
    /// Promise handlers that touch Unity objects: they run on the main thread through the
    /// MainThreadExecutor.
    /// </summary>
    public static class PromiseExtensions
    {
        public static Promise<U> ThenInMainThread<U>(this IPromise promise, Func<IPromise<U>> onResolved)
        {
            Promise<U> result = new Promise<U>();
            promise.Then(() => MainThreadExecutor.Execute(() =>
            {
                try
                {
                    // The result settles as the promise returned by onResolved does; a throw from
                    // onResolved itself is caught below.
                    onResolved().Then(result.Resolve).Catch(result.Reject);
                }
                catch (Exception ex)
                {
                    result.Reject(ex);
                }
            })).Catch(result.Reject);
            return result;
        }

        public static IPromise ThenInMainThread<T>(this IPromise<T> promise, Action<T> onResolved)
        {
            Promise result = new Promise();
            promise.Then(value => MainThreadExecutor.Execute(() => Run(() => onResolved(value), result))).Catch(result.Reject);
            return result;
        }

        public static IPromise CatchInMainThread(this IPromise promise, Action<Exception> onRejected)
        {
            Promise result = new Promise();
            // A resolved source resolves the result directly; only onRejected moves to the main
            // thread.
            promise.Then(result.Resolve).Catch(ex => MainThreadExecutor.Execute(() => Run(() => onRejected(ex), result)));
            return result;
        }

        /// <summary>After a handled rejection the chained promise resolves with the default value.</summary>
        public static IPromise<T> CatchInMainThread<T>(this IPromise<T> promise, Action<Exception> onRejected)
        {
            Promise<T> result = new Promise<T>();
            promise.Then(result.Resolve).Catch(ex => MainThreadExecutor.Execute(() =>
            {
                try
                {
                    onRejected(ex);
                    // The handled error is swallowed and the value is default(T): null for a
                    // reference type, 0 for int.
                    result.Resolve(default);
                }
                catch (Exception error)
                {
                    result.Reject(error);
                }
            }));
            return result;
        }

        /// <summary>
        /// Shared by both non-generic variants: the result resolves once the action returns and
        /// rejects if it throws.
        /// </summary>
        private static void Run(Action action, Promise result)
        {
            try
            {
                action();
                result.Resolve();
            }
            catch (Exception ex)
            {
                result.Reject(ex);
            }
        }
    }
}
