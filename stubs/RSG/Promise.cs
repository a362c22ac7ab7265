// Stand-in for the RSG promise library that the SDK calls: a promise settles once, runs its
// handlers synchronously (at once when it has already settled), chains with Then/Catch/Finally
// (a throwing handler rejects the chained promise) and joins with All. Written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
    public enum PromiseState
    {
        Pending,
        Rejected,
        Resolved
    }

    public interface IPromise
    {
        IPromise Then(Action onResolved);
        IPromise Then(Func<IPromise> onResolved);
        IPromise<U> Then<U>(Func<IPromise<U>> onResolved);
        IPromise Catch(Action<Exception> onRejected);
    }

    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);
        IPromise Then(Func<T, IPromise> onResolved);
        IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved);
        IPromise<U> Then<U>(Func<T, U> transform);
        IPromise<T> Catch(Action<Exception> onRejected);
        IPromise<T> Catch(Func<Exception, IPromise<T>> onRejected);
        IPromise Finally(Action onComplete);
        void Done(Action<T> onResolved);
    }

    /// <summary>State and waiting handlers shared by both kinds of promise.</summary>
    public abstract class PromiseBase
    {
        private List<Action> _waiting = new List<Action>();
        internal Exception Error;

        public PromiseState CurState { get; private set; }

        public void Reject(Exception ex)
        {
            if (CurState == PromiseState.Pending)
                Error = ex;
            Settle(PromiseState.Rejected);
        }

        protected void Settle(PromiseState state)
        {
            // A second Resolve or Reject throws InvalidOperationException here, whereas RSG throws
            // its own PromiseStateException.
            if (CurState != PromiseState.Pending)
                throw new InvalidOperationException("Promise already " + CurState);
            CurState = state;
            List<Action> waiting = _waiting;
            _waiting = null;
            foreach (Action handler in waiting)
                handler();
        }

        /// <summary>Runs one of the handlers once this settles; a throwing handler rejects result.</summary>
        internal void Link(PromiseBase result, Action onResolved, Action<Exception> onRejected)
        {
            Action run = () =>
            {
                try
                {
                    if (CurState == PromiseState.Resolved)
                        onResolved();
                    else
                        onRejected(Error);
                }
                catch (Exception ex)
                {
                    if (result.CurState == PromiseState.Pending)
                        result.Reject(ex);
                }
            };
            if (CurState == PromiseState.Pending)
                _waiting.Add(run);
            else
                run();
        }

        internal static void Pipe(IPromise from, Promise to)
        {
            from.Then(to.Resolve).Catch(to.Reject);
        }

        internal static void Pipe<U>(IPromise<U> from, Promise<U> to)
        {
            from.Then(to.Resolve).Catch(to.Reject);
        }

        internal static void Unhandled(Exception ex)
        {
            // An unhandled rejection from Done is only written to standard error here, whereas RSG
            // raises its static Promise.UnhandledException event, which callers can subscribe to.
            Console.Error.WriteLine("Unhandled promise rejection: " + ex);
        }

        public IPromise Finally(Action onComplete)
        {
            Promise result = new Promise();
            Link(result, () => { onComplete(); result.Resolve(); }, ex => { onComplete(); result.Reject(ex); });
            return result;
        }
    }

    public class Promise : PromiseBase, IPromise
    {
        public void Resolve()
        {
            Settle(PromiseState.Resolved);
        }

        public static IPromise Resolved()
        {
            Promise promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public static IPromise Rejected(Exception ex)
        {
            Promise promise = new Promise();
            promise.Reject(ex);
            return promise;
        }

        public IPromise Then(Action onResolved)
        {
            Promise result = new Promise();
            Link(result, () => { onResolved(); result.Resolve(); }, result.Reject);
            return result;
        }

        public IPromise Then(Func<IPromise> onResolved)
        {
            Promise result = new Promise();
            Link(result, () => Pipe(onResolved(), result), result.Reject);
            return result;
        }

        public IPromise<U> Then<U>(Func<IPromise<U>> onResolved)
        {
            Promise<U> result = new Promise<U>();
            Link(result, () => Pipe(onResolved(), result), result.Reject);
            return result;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            Promise result = new Promise();
            Link(result, result.Resolve, ex => { onRejected(ex); result.Resolve(); });
            return result;
        }
    }

    public class Promise<T> : PromiseBase, IPromise<T>
    {
        private T _value;

        public void Resolve(T value)
        {
            if (CurState == PromiseState.Pending)
                _value = value;
            Settle(PromiseState.Resolved);
        }

        public static IPromise<T> Resolved(T value)
        {
            Promise<T> promise = new Promise<T>();
            promise.Resolve(value);
            return promise;
        }

        public static IPromise<T> Rejected(Exception ex)
        {
            Promise<T> promise = new Promise<T>();
            promise.Reject(ex);
            return promise;
        }

        /// <summary>Resolves with every value in order once all resolve; rejects with the first rejection.</summary>
        public static IPromise<IEnumerable<T>> All(params IPromise<T>[] promises)
        {
            return All((IEnumerable<IPromise<T>>)promises);
        }

        public static IPromise<IEnumerable<T>> All(IEnumerable<IPromise<T>> promises)
        {
            List<IPromise<T>> list = promises.ToList();
            T[] values = new T[list.Count];
            int left = list.Count;
            Promise<IEnumerable<T>> result = new Promise<IEnumerable<T>>();
            if (left == 0)
                result.Resolve(values);
            for (int i = 0; i < list.Count; i++)
            {
                int index = i;
                list[i].Then(value =>
                    {
                        values[index] = value;
                        if (--left == 0 && result.CurState == PromiseState.Pending)
                            result.Resolve(values);
                    })
                    .Catch(ex =>
                    {
                        if (result.CurState == PromiseState.Pending)
                            result.Reject(ex);
                    });
            }
            return result;
        }

        public IPromise Then(Action<T> onResolved)
        {
            Promise result = new Promise();
            Link(result, () => { onResolved(_value); result.Resolve(); }, result.Reject);
            return result;
        }

        public IPromise Then(Func<T, IPromise> onResolved)
        {
            Promise result = new Promise();
            Link(result, () => Pipe(onResolved(_value), result), result.Reject);
            return result;
        }

        public IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved)
        {
            Promise<U> result = new Promise<U>();
            Link(result, () => Pipe(onResolved(_value), result), result.Reject);
            return result;
        }

        public IPromise<U> Then<U>(Func<T, U> transform)
        {
            Promise<U> result = new Promise<U>();
            Link(result, () => result.Resolve(transform(_value)), result.Reject);
            return result;
        }

        /// <summary>Handles a rejection; the chained promise then resolves with the default value.</summary>
        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            Promise<T> result = new Promise<T>();
            Link(result, () => result.Resolve(_value), ex => { onRejected(ex); result.Resolve(default(T)); });
            return result;
        }

        public IPromise<T> Catch(Func<Exception, IPromise<T>> onRejected)
        {
            Promise<T> result = new Promise<T>();
            Link(result, () => result.Resolve(_value), ex => Pipe(onRejected(ex), result));
            return result;
        }

        public void Done(Action<T> onResolved)
        {
            Then(onResolved).Catch(Unhandled);
        }
    }
}
