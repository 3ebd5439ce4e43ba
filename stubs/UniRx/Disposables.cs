// Stand-in for UniRx: Unit, Disposable.Empty, CompositeDisposable (handed on to System.Reactive's) and AddTo.
extern alias rx;
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    public struct Unit
    {
        public static Unit Default => default;
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = rx::System.Reactive.Disposables.Disposable.Empty;
    }

    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        readonly rx::System.Reactive.Disposables.CompositeDisposable items = new rx::System.Reactive.Disposables.CompositeDisposable();
        public int Count => items.Count;
        public bool IsDisposed => items.IsDisposed;
        public bool IsReadOnly => false;
        public void Add(IDisposable item) => items.Add(item);
        public bool Remove(IDisposable item) => items.Remove(item);
        public void Clear() => items.Clear();
        public void Dispose() => items.Dispose();
        public bool Contains(IDisposable item) => items.Contains(item);
        public void CopyTo(IDisposable[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<IDisposable> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
    }
}
