// Stand-in for the MEC (More Effective Coroutines) plug-in: Timing.RunCoroutine over float-yielding iterators,
// one clock per segment, WaitForSeconds as a time on the running segment's clock. Written for this project;
// no rendering/audio/physics engine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    public enum Segment { Update, FixedUpdate, LateUpdate, RealtimeUpdate }
    public struct CoroutineHandle { }

    public static class Timing
    {
        sealed class Routine { public IEnumerator<float> it; public float due; }
        static readonly double[] s_Local = new double[4];
        static readonly List<Routine>[] s_Lists = { new(), new(), new(), new() };
        static int s_Current;

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine) => RunCoroutine(coroutine, Segment.Update);
        // The first step runs at once, inside the call, on the given segment's clock.
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment)
        {
            var r = new Routine { it = coroutine };
            int prev = s_Current;
            s_Current = (int)segment;
            bool alive = Step(r);
            s_Current = prev;
            if (alive) s_Lists[(int)segment].Add(r);
            // The handle is always default and names no routine, whereas a MEC handle identifies
            // the coroutine it started and can be used to stop it.
            return default;
        }
        public static float WaitForSeconds(float waitTime) => (float)(s_Local[s_Current] + waitTime);

        static bool Step(Routine r)
        {
            try
            {
                if (!r.it.MoveNext()) return false;
                r.due = r.it.Current;
                return true;
            }
            catch (Exception e) { Debug.LogException(e); return false; }
        }

        // Advances the segment's clock and runs the steps that are due; a step yielded in this run waits for the next.
        internal static void RunSegment(Segment segment, float dt)
        {
            int s = (int)segment, prev = s_Current;
            double now = s_Local[s] += dt;
            s_Current = s;
            List<Routine> list = s_Lists[s];
            foreach (Routine r in list.ToArray())
                if (now + Math.Max(1e-5, Math.Abs(now) * 1e-6) >= r.due && !Step(r)) list.Remove(r);
            s_Current = prev;
        }

        // Runs the coroutine while the object is alive and active in the hierarchy; it ends with the first step after that.
        public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
        {
            while (gameObject && gameObject.activeInHierarchy && coroutine.MoveNext()) yield return coroutine.Current;
        }
    }
}
