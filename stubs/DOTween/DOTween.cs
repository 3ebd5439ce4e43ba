// Stand-in for DOTween (DG.Tweening): tweens, sequences and the shortcut extensions the game calls. Tweens move their
// target's value over their duration on the engine's frame loop (Engine.FrameTick), with ease, loops and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, InOutSine, OutBack, OutBounce, OutQuad, OutSine }
    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        static readonly List<Tween> active = new List<Tween>();
        static Tween() { Engine.FrameTick += Tick; }

        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete, onStepComplete;
        internal bool started, killed, paused;
        internal Func<Action<float>> startup;
        Action<float> apply;

        internal Tween() { active.Add(this); }
        const float Eps = 1e-4f; // frame times add up in float: a 1 s tween ends on the 20th frame of 0.05 s
        internal float FullDuration => duration * Math.Max(loops, 1);
        int Loops() => duration > 0 ? (int)((elapsed + Eps) / duration) : 0;
        internal void Detach() { active.Remove(this); }
        internal static List<Tween> Of(Component target) => active.FindAll(t => t.target == target && !t.killed);

        static void Tick()
        {
            foreach (var t in active.ToArray())
            {
                if ((object)t.target != null && t.target == null) t.Stop(false);
                if (t.killed || t.paused) continue;
                int done = t.Loops();
                t.elapsed += Time.deltaTime;
                if (t.loops > 0 && t.elapsed > t.FullDuration - Eps) t.elapsed = t.FullDuration;
                try { t.Evaluate(t.elapsed); }
                catch (Exception) { t.Stop(false); continue; } // safe mode: a tween whose target is missing is killed
                int now = t.duration > 0 ? t.Loops() : t.loops;
                if (t.loops > 0) now = Math.Min(now, t.loops);
                for (; done < now && !t.killed; done++) Call(t.onStepComplete);
                if (t.loops > 0 && t.elapsed >= t.FullDuration && !t.killed) t.Finish();
            }
        }

        internal static void Call(TweenCallback c)
        {
            try { c?.Invoke(); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }

        internal void Evaluate(float time)
        {
            if (!started) { started = true; apply = startup?.Invoke(); }
            float t = duration;
            int loop = Math.Max(loops, 1) - 1;
            if (duration > 0 && (loops < 0 || time < FullDuration)) { loop = (int)(time / duration); t = time - loop * duration; }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = duration - t;
            float p = duration > 0 ? t / duration : 1;
            Apply(Eval(ease, p));
        }

        internal virtual void Apply(float p) { apply?.Invoke(p); }

        internal void Finish()
        {
            killed = true;
            active.Remove(this);
            Call(onComplete);
        }

        internal void Stop(bool complete)
        {
            if (killed) return;
            if (complete) { Evaluate(FullDuration > 0 ? FullDuration : duration); Finish(); }
            else { killed = true; active.Remove(this); }
        }

        static float Eval(Ease e, float p)
        {
            switch (e)
            {
                case Ease.InOutSine: return (float)(-0.5 * (Math.Cos(Math.PI * p) - 1));
                case Ease.OutSine: return (float)Math.Sin(p * Math.PI / 2);
                case Ease.OutQuad: return -p * (p - 2);
                case Ease.OutBack: { const float s = 1.70158f; p -= 1; return p * p * ((s + 1) * p + s) + 1; }
                case Ease.OutBounce:
                    if (p < 1 / 2.75f) return 7.5625f * p * p;
                    if (p < 2 / 2.75f) { p -= 1.5f / 2.75f; return 7.5625f * p * p + 0.75f; }
                    if (p < 2.5f / 2.75f) { p -= 2.25f / 2.75f; return 7.5625f * p * p + 0.9375f; }
                    p -= 2.625f / 2.75f; return 7.5625f * p * p + 0.984375f;
                default: return p;
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        { this.target = target; this.duration = duration; this.startup = startup; }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween t)> items = new List<(float, Tween)>();
        internal Sequence() { ease = Ease.Linear; }

        internal override void Apply(float p)
        {
            float time = p * duration;
            foreach (var (at, t) in items)
                if (time >= at) t.Evaluate(Math.Min(time - at, t.FullDuration));
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            new Tweener(null, delay, null) { onComplete = callback, ease = Ease.Linear };
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) { t?.Stop(complete); }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }

        public static Sequence Append(this Sequence s, Tween t)
        {
            t.Detach();
            s.items.Add((s.duration, t));
            s.duration += t.FullDuration;
            return s;
        }
    }

    public static class ShortcutExtensions
    {
        static float L(float a, float b, float p) => a + (b - a) * p;
        static Vector3 L(Vector3 a, Vector3 b, float p) => new Vector3(L(a.x, b.x, p), L(a.y, b.y, p), L(a.z, b.z, p));
        internal static float Jump(float power, int jumps, float p) { float f = p * jumps % 1; if (p >= 1) f = 1; return power * 4 * f * (1 - f); }

        internal static Tweener To<V>(UnityEngine.Object target, Func<V> get, Action<V> set, Func<V, float, V> lerp, float d) =>
            new Tweener(target, d, () => { V s = get(); return p => set(lerp(s, p)); });

        public static Tweener DOScale(this Transform t, Vector3 end, float d) =>
            To(t, () => t.localScale, v => t.localScale = v, (s, p) => L(s, end, p), d);
        public static Tweener DOScale(this Transform t, float end, float d) => t.DOScale(new Vector3(end, end, end), d);
        public static Tweener DOScaleX(this Transform t, float end, float d) =>
            To(t, () => t.localScale.x, x => { var v = t.localScale; v.x = x; t.localScale = v; }, (s, p) => L(s, end, p), d);
        public static Tweener DOScaleY(this Transform t, float end, float d) =>
            To(t, () => t.localScale.y, y => { var v = t.localScale; v.y = y; t.localScale = v; }, (s, p) => L(s, end, p), d);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d, bool snapping = false) =>
            To(t, () => t.localPosition, v => t.localPosition = v, (s, p) => L(s, end, p), d);
        public static Tweener DOLocalMoveX(this Transform t, float end, float d, bool snapping = false) =>
            To(t, () => t.localPosition.x, x => { var v = t.localPosition; v.x = x; t.localPosition = v; }, (s, p) => L(s, end, p), d);
        public static Tweener DOLocalMoveY(this Transform t, float end, float d, bool snapping = false) =>
            To(t, () => t.localPosition.y, y => { var v = t.localPosition; v.y = y; t.localPosition = v; }, (s, p) => L(s, end, p), d);
        public static Tweener DOMoveX(this Transform t, float end, float d, bool snapping = false) =>
            To(t, () => t.position.x, x => { var v = t.position; v.x = x; t.position = v; }, (s, p) => L(s, end, p), d);
        public static Tweener DOMoveY(this Transform t, float end, float d, bool snapping = false) =>
            To(t, () => t.position.y, y => { var v = t.position; v.y = y; t.position = v; }, (s, p) => L(s, end, p), d);

        public static Tweener DORotate(this Transform t, Vector3 end, float d)
        {
            var e = Quaternion.Euler(end.x, end.y, end.z);
            return To(t, () => t.localRotation, q => t.localRotation = q, (s, p) =>
            {
                float k = s.x * e.x + s.y * e.y + s.z * e.z + s.w * e.w < 0 ? -1 : 1;
                var q = new Quaternion { x = L(s.x, k * e.x, p), y = L(s.y, k * e.y, p), z = L(s.z, k * e.z, p), w = L(s.w, k * e.w, p) };
                float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
                return new Quaternion { x = q.x / n, y = q.y / n, z = q.z / n, w = q.w / n };
            }, d);
        }

        public static Tweener DOLocalJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float d, bool snapping = false) =>
            To(t, () => t.localPosition, v => t.localPosition = v, (s, p) => L(s, end, p) + new Vector3(0, Jump(jumpPower, numJumps, p), 0), d);

        public static int DORewind(this Component target, bool includeDelay = true) =>
            Of(target, t => { t.elapsed = 0; t.Evaluate(0); t.paused = true; });
        public static int DORestart(this Component target, bool includeDelay = true) =>
            Of(target, t => { t.elapsed = 0; t.Evaluate(0); t.paused = false; });

        static int Of(Component target, Action<Tween> act)
        {
            var list = Tween.Of(target);
            list.ForEach(act);
            return list.Count;
        }

        public static Tweener DOFade(this SpriteRenderer r, float end, float d) =>
            To(r, () => r.color.a, a => { var c = r.color; c.a = a; r.color = c; }, (s, p) => L(s, end, p), d);
    }

    public static class DOTweenModuleUI
    {
        static float L(float a, float b, float p) => a + (b - a) * p;

        public static Tweener DOAnchorPosX(this RectTransform r, float end, float d, bool snapping = false) =>
            ShortcutExtensions.To(r, () => r.anchoredPosition.x, x => { var v = r.anchoredPosition; v.x = x; r.anchoredPosition = v; }, (s, p) => L(s, end, p), d);
        public static Tweener DOAnchorPosY(this RectTransform r, float end, float d, bool snapping = false) =>
            ShortcutExtensions.To(r, () => r.anchoredPosition.y, y => { var v = r.anchoredPosition; v.y = y; r.anchoredPosition = v; }, (s, p) => L(s, end, p), d);
        public static Tweener DOSizeDelta(this RectTransform r, Vector2 end, float d, bool snapping = false) =>
            ShortcutExtensions.To(r, () => r.sizeDelta, v => r.sizeDelta = v, (s, p) => new Vector2(L(s.x, end.x, p), L(s.y, end.y, p)), d);
        public static Tweener DOJumpAnchorPos(this RectTransform r, Vector2 end, float jumpPower, int numJumps, float d, bool snapping = false) =>
            ShortcutExtensions.To(r, () => r.anchoredPosition, v => r.anchoredPosition = v,
                (s, p) => new Vector2(L(s.x, end.x, p), L(s.y, end.y, p) + ShortcutExtensions.Jump(jumpPower, numJumps, p)), d);
        public static Tweener DOFade(this Image i, float end, float d) =>
            ShortcutExtensions.To(i, () => i.color.a, a => { var c = i.color; c.a = a; i.color = c; }, (s, p) => L(s, end, p), d);
        public static Tweener DOFillAmount(this Image i, float end, float d) =>
            ShortcutExtensions.To(i, () => i.fillAmount, f => i.fillAmount = f, (s, p) => L(s, end, p), d);

        // Writes the new text over the old one, character by character (rich-text tags are not treated apart).
        public static Tweener DOText(this Text t, string end, float d, bool richTextEnabled = true) =>
            ShortcutExtensions.To(t, () => t.text ?? "", v => t.text = v, (s, p) =>
            {
                int n = (int)Math.Round(end.Length * Math.Clamp(p, 0, 1));
                return end.Substring(0, n) + (s.Length > n ? s.Substring(n) : "");
            }, d);
    }
}
