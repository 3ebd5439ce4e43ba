// Stand-in for UniRx's Scheduler.MainThread: runs the time operators' work from the engine's frame loop
// (Engine.FrameTick) once the simulated Time.time reaches it; work due now runs on the next frame.
extern alias rx;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using rx::System.Reactive.Concurrency;
using rx::System.Reactive.Disposables;

namespace UniRx
{
    sealed class MainThreadScheduler : IScheduler
    {
        public static readonly MainThreadScheduler Instance = new MainThreadScheduler();
        static readonly DateTimeOffset start = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        readonly List<(DateTimeOffset due, Action run)> items = new List<(DateTimeOffset, Action)>();

        MainThreadScheduler() { Engine.FrameTick += Tick; }

        public DateTimeOffset Now => start + TimeSpan.FromSeconds(Time.time);

        public IDisposable Schedule<S>(S state, Func<IScheduler, S, IDisposable> action) => Schedule(state, TimeSpan.Zero, action);
        public IDisposable Schedule<S>(S state, DateTimeOffset dueTime, Func<IScheduler, S, IDisposable> action) => Schedule(state, dueTime - Now, action);
        public IDisposable Schedule<S>(S state, TimeSpan dueTime, Func<IScheduler, S, IDisposable> action)
        {
            var d = new SingleAssignmentDisposable();
            items.Add((Now + dueTime, () => { if (!d.IsDisposed) d.Disposable = action(this, state); }));
            return d;
        }

        void Tick()
        {
            var now = Now;
            var due = items.Where(i => i.due <= now).OrderBy(i => i.due).ToList();
            foreach (var i in due) { items.Remove(i); i.run(); }
        }
    }
}
