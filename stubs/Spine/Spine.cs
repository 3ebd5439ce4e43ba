// Stand-in for the Spine runtime and spine-unity 3.x (namespaces Spine, Spine.Unity): the skeleton components record
// the animation set on track 0 (the only track the game uses); with no skeleton data, every animation lasts a
// placeholder second, after which Complete is raised (each cycle when looping) and the queued entry starts.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        internal string name;
        internal bool loop;
        internal float delay, time;
    }

    public class Skeleton
    {
        string skin;
        public void SetSkin(string skinName) { skin = skinName; }
    }

    public class AnimationState
    {
        const float Duration = 1f;
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public event TrackEntryDelegate Complete;
        public float TimeScale { get; set; } = 1f;
        internal TrackEntry current;
        readonly Queue<TrackEntry> queue = new Queue<TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            queue.Clear();
            return current = new TrackEntry { name = animationName, loop = loop };
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var e = new TrackEntry { name = animationName, loop = loop, delay = delay };
            if (current == null) current = e;
            else { if (queue.Count == 0) Schedule(e); queue.Enqueue(e); }
            return e;
        }

        // As Spine: a delay <= 0 counts from the end of the entry before (its current cycle when looping).
        void Schedule(TrackEntry e)
        {
            if (e.delay <= 0) e.delay += current.loop ? Duration * (1 + (int)(current.time / Duration)) : Math.Max(Duration, current.time);
        }

        internal void Update(float deltaTime)
        {
            var e = current;
            if (e == null) return;
            int before = (int)((e.time + 1e-4f) / Duration);
            e.time += deltaTime * TimeScale;
            int now = (int)((e.time + 1e-4f) / Duration);
            if (e.loop ? now > before : before == 0 && now > 0)
            {
                try { Complete?.Invoke(e); }
                catch (Exception ex) { Debug.LogError(ex.ToString()); }
            }
            if (current == e && queue.Count > 0 && e.time + 1e-4f >= queue.Peek().delay)
            {
                current = queue.Dequeue();
                if (queue.Count > 0) Schedule(queue.Peek());
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject { }

    public class SkeletonRenderer : MonoBehaviour
    {
        [NonSerialized] public Skeleton skeleton = new Skeleton();
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized] public AnimationState state = new AnimationState();
        public float timeScale = 1f;
        public AnimationState AnimationState => state;
        public string AnimationName => state.current?.name;
        void Update() { state.Update(Time.deltaTime * timeScale); }
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation;
        public float timeScale = 1f;
        [NonSerialized] AnimationState state = new AnimationState();
        public AnimationState AnimationState => state;

        public void Initialize(bool overwrite)
        {
            if (!overwrite) return;
            state = new AnimationState();
            if (!string.IsNullOrEmpty(startingAnimation)) state.SetAnimation(0, startingAnimation, true);
        }

        void Update() { state.Update(Time.deltaTime * timeScale); }
    }
}
