// Stand-in for UniRx: Observable (Create, EveryUpdate and the operators the game calls, handed on to System.Reactive;
// Delay/Timeout on the frame-loop scheduler), TakeUntilDisable/TakeUntilDestroy and the Subscribe extensions.
extern alias rx;
using System;
using UnityEngine;
using UniRx.Triggers;
using R = rx::System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => R.Create(subscribe);

        public static IObservable<long> EveryUpdate() => R.Create<long>(o =>
        {
            long count = 0;
            Action tick = () => o.OnNext(count++);
            Engine.FrameTick += tick;
            return () => Engine.FrameTick -= tick;
        });

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => R.Where(source, predicate);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => R.Select(source, selector);
        public static IObservable<TR> SelectMany<T, TC, TR>(this IObservable<T> source, Func<T, IObservable<TC>> collectionSelector, Func<T, TC, TR> resultSelector) => R.SelectMany(source, collectionSelector, resultSelector);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => R.Take(source, count);
        public static IObservable<T> Concat<T>(this IObservable<T> first, params IObservable<T>[] seconds) => R.Concat(Prepend(first, seconds));
        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds) => R.Merge(Prepend(first, seconds));
        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => R.Select(source, _ => Unit.Default);
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => R.Delay(source, dueTime, MainThreadScheduler.Instance);
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => R.Timeout(source, dueTime, MainThreadScheduler.Instance);

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, GameObject target) =>
            TakeUntil(source, target == null ? R.Return(Unit.Default) : Trigger<ObservableDisableTrigger>(target).OnDisableAsObservable());

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target) =>
            TakeUntil(source, target == null ? R.Return(Unit.Default) : Trigger<ObservableDestroyTrigger>(target).OnDestroyAsObservable());

        // UniRx's TakeUntil passes on a value raised while the one before is still being handled (System.Reactive's drops it).
        static IObservable<T> TakeUntil<T>(IObservable<T> source, IObservable<Unit> other) => R.Create<T>(o =>
        {
            var all = new rx::System.Reactive.Disposables.CompositeDisposable();
            all.Add(rx::System.ObservableExtensions.Subscribe(other, _ => { o.OnCompleted(); all.Dispose(); }));
            if (!all.IsDisposed) all.Add(source.Subscribe(o));
            return all;
        });

        static T Trigger<T>(GameObject target) where T : Component
        {
            var trigger = target.GetComponent<T>();
            return trigger != null ? trigger : target.AddComponent<T>();
        }

        static IObservable<T>[] Prepend<T>(IObservable<T> first, IObservable<T>[] rest)
        {
            var all = new IObservable<T>[rest.Length + 1];
            all[0] = first;
            rest.CopyTo(all, 1);
            return all;
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => rx::System.ObservableExtensions.Subscribe(source, onNext);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) => rx::System.ObservableExtensions.Subscribe(source, onNext, onError);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) => rx::System.ObservableExtensions.Subscribe(source, onNext, onError, onCompleted);
    }
}
