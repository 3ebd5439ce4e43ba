// Stand-in for UniRx: ReactiveProperty<T>, IReactiveProperty<T> and the serializable typed kinds (Int/Float/Double/Bool/String).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public interface IReactiveProperty<T> : IObservable<T>
    {
        T Value { get; set; }
    }

    [Serializable]
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        [SerializeField] T value;
        [NonSerialized] List<Subscription> observers;
        [NonSerialized] bool isDisposed;

        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                if (isDisposed || observers == null) return;
                foreach (var s in observers.ToArray()) s.observer?.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (isDisposed) { observer.OnCompleted(); return Disposable.Empty; }
            var s = new Subscription { parent = this, observer = observer };
            (observers ??= new List<Subscription>()).Add(s);
            observer.OnNext(value);
            return s;
        }

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            var list = observers;
            observers = null;
            if (list != null) foreach (var s in list) s.observer?.OnCompleted();
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();

        sealed class Subscription : IDisposable
        {
            public ReactiveProperty<T> parent;
            public IObserver<T> observer;
            public void Dispose() { observer = null; parent.observers?.Remove(this); }
        }
    }

    [Serializable] public class IntReactiveProperty : ReactiveProperty<int> { public IntReactiveProperty() { } public IntReactiveProperty(int initialValue) : base(initialValue) { } }
    [Serializable] public class FloatReactiveProperty : ReactiveProperty<float> { public FloatReactiveProperty() { } public FloatReactiveProperty(float initialValue) : base(initialValue) { } }
    [Serializable] public class DoubleReactiveProperty : ReactiveProperty<double> { public DoubleReactiveProperty() { } public DoubleReactiveProperty(double initialValue) : base(initialValue) { } }
    [Serializable] public class BoolReactiveProperty : ReactiveProperty<bool> { public BoolReactiveProperty() { } public BoolReactiveProperty(bool initialValue) : base(initialValue) { } }
    [Serializable] public class StringReactiveProperty : ReactiveProperty<string> { public StringReactiveProperty() { } public StringReactiveProperty(string initialValue) : base(initialValue) { } }
}
