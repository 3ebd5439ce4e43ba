// Stand-in for UniRx's UnityUIComponentExtensions: OnClickAsObservable, OnValueChangedAsObservable (InputField,
// ScrollRect), OnEndEditAsObservable and SubscribeToText, as listeners on the widgets' UnityEvents.
extern alias rx;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using R = rx::System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) => R.Create<Unit>(o =>
        {
            UnityAction listener = () => o.OnNext(Unit.Default);
            button.onClick.AddListener(listener);
            return () => button.onClick.RemoveListener(listener);
        });

        public static IObservable<string> OnValueChangedAsObservable(this InputField inputField) => R.Create<string>(o =>
        {
            o.OnNext(inputField.text);
            return AsObservable(inputField.onValueChanged).Subscribe(o);
        });

        public static IObservable<string> OnEndEditAsObservable(this InputField inputField) => AsObservable(inputField.onEndEdit);
        public static IObservable<Vector2> OnValueChangedAsObservable(this ScrollRect scrollRect) => AsObservable(scrollRect.onValueChanged);
        public static IDisposable SubscribeToText(this IObservable<string> source, Text text) => source.Subscribe(x => text.text = x);

        static IObservable<T> AsObservable<T>(UnityEvent<T> unityEvent) => R.Create<T>(o =>
        {
            UnityAction<T> listener = o.OnNext;
            unityEvent.AddListener(listener);
            return () => unityEvent.RemoveListener(listener);
        });
    }
}
