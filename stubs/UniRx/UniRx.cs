// Stand-in for the part of UniRx that the game does not hold itself: Subject, Unit, Observable.Create,
// Observable.FromAsyncPattern, ObserveOnMainThread and AddTo. The work is handed on to System.Reactive;
// ObserveOnMainThread delivers on the stand-in player loop and AddTo disposes with the component.
using System;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    public sealed class Subject<T> : IObserver<T>, IObservable<T>
    {
        private readonly System.Reactive.Subjects.Subject<T> _subject = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) => _subject.OnNext(value);
        public void OnError(Exception error) => _subject.OnError(error);
        public void OnCompleted() => _subject.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);
    }

    public static class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);

        public static Func<IObservable<TResult>> FromAsyncPattern<TResult>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, TResult> end) =>
            Rx.FromAsyncPattern(begin, end);

        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) => Rx.Create<T>(observer => source.Subscribe(
            value => Post(() => observer.OnNext(value)),
            error => Post(() => observer.OnError(error)),
            () => Post(observer.OnCompleted)));

        private static void Post(Action action)
        {
            lock (PlayerLoop.MainThreadQueue) PlayerLoop.MainThreadQueue.Enqueue(action);
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            component.gameObject.DestroyedEvent += disposable.Dispose;
            return disposable;
        }
    }
}
