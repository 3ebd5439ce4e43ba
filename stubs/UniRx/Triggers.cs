// Stand-in for UniRx.Triggers: the trigger components that TakeUntilDisable/TakeUntilDestroy add to a GameObject
// (ObservableDisableTrigger, ObservableDestroyTrigger); the engine sends them OnDisable/OnDestroy by name.
extern alias rx;
using System;
using UnityEngine;
using Subject = rx::System.Reactive.Subjects.Subject<UniRx.Unit>;

namespace UniRx.Triggers
{
    public class ObservableDisableTrigger : MonoBehaviour
    {
        Subject onDisable;
        void OnDisable() => onDisable?.OnNext(Unit.Default);
        void OnDestroy() => onDisable?.OnCompleted();
        public IObservable<Unit> OnDisableAsObservable() => onDisable ??= new Subject();
    }

    public class ObservableDestroyTrigger : MonoBehaviour
    {
        bool calledDestroy;
        Subject onDestroy;

        void OnDestroy()
        {
            if (calledDestroy) return;
            calledDestroy = true;
            onDestroy?.OnNext(Unit.Default);
            onDestroy?.OnCompleted();
        }

        public IObservable<Unit> OnDestroyAsObservable() =>
            calledDestroy ? rx::System.Reactive.Linq.Observable.Return(Unit.Default) : onDestroy ??= new Subject();
    }
}
