/*
 * Builds IDisposable objects: one shared instance that does nothing, and wrappers that run a given
 * action, optionally with a stored state argument. The isDisposed flag makes later Dispose calls
 * on the same wrapper do nothing.
 */
using System;

namespace UniRx
{
    public static class Disposable
    {
        /// <summary>
        /// Use this where a disposable is required but there is nothing to clean up.
        /// </summary>
        public static readonly IDisposable Empty = EmptyDisposable.Singleton;

        public static IDisposable Create(Action disposeAction)
        {
            return new AnonymousDisposable(disposeAction);
        }

        public static IDisposable CreateWithState<TState>(TState state, Action<TState> disposeAction)
        {
            return new AnonymousDisposable<TState>(state, disposeAction);
        }

        class EmptyDisposable : IDisposable
        {
            /// <summary>
            /// The constructor is private, so Singleton is the only instance.
            /// </summary>
            EmptyDisposable()
            { }

            public void Dispose()
            { }

            public static EmptyDisposable Singleton = new EmptyDisposable();
        }

        class AnonymousDisposable : IDisposable
        {
            private volatile bool isDisposed;
            private readonly Action dispose;

            public AnonymousDisposable(Action dispose)
            {
                this.dispose = dispose;
            }

            public void Dispose()
            {
                // Once the flag is set, repeat calls skip the action, so calling Dispose one time
                // after another runs it once.
                if (!isDisposed)
                {
                    isDisposed = true;
                    dispose();
                }
            }
        }

        class AnonymousDisposable<T> : IDisposable
        {
            private volatile bool isDisposed;
            private readonly T state;
            private readonly Action<T> dispose;

            public AnonymousDisposable(T state, Action<T> dispose)
            {
                this.state = state;
                this.dispose = dispose;
            }

            public void Dispose()
            {
                if (!isDisposed)
                {
                    isDisposed = true;
                    // The stored state is passed to the action, so the action does not need to
                    // capture it in a closure.
                    dispose(state);
                }
            }
        }
    }
}
