// Stand-in for More Effective Coroutines (old free MEC, namespace MovementEffects): Timing runs IEnumerator<float>
// coroutines on the engine's frame loop (Engine.FrameTick). A coroutine yields the simulated time at which to resume.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public static class Timing
    {
        sealed class Routine { public IEnumerator<float> co; public string tag; public bool dead; }
        static readonly List<Routine> running = new List<Routine>();
        static Timing() { Engine.FrameTick += Tick; }

        public static float WaitForOneFrame => 0f;
        public static float WaitForSeconds(float waitTime) => Time.time + waitTime;

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine) => RunCoroutine(coroutine, null);

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine, string tag)
        {
            if (coroutine == null) return null;
            var r = new Routine { co = coroutine, tag = tag };
            if (Step(r)) running.Add(r);
            return coroutine;
        }

        public static int KillCoroutines(string tag)
        {
            int n = 0;
            foreach (var r in running)
                if (!r.dead && r.tag == tag) { r.dead = true; n++; }
            running.RemoveAll(r => r.dead);
            return n;
        }

        static bool Step(Routine r)
        {
            try { return r.co.MoveNext() && !r.dead; }
            catch (Exception e) { Debug.LogError(e.ToString()); return false; }
        }

        static void Tick()
        {
            foreach (var r in running.ToArray())
                if (!r.dead && Time.time + 1e-4f >= r.co.Current && !Step(r)) r.dead = true;
            running.RemoveAll(r => r.dead);
        }
    }
}
