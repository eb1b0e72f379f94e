// Stand-in for Unity's own coroutines (MonoBehaviour.StartCoroutine, WaitForSeconds in game time, Coroutine),
// written for this project; no rendering/audio/physics engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal double m_Due;
        internal Coroutine m_WaitFor;
        internal bool m_Done;
        internal int m_Frame;
    }

    // The first step runs inside StartCoroutine; later steps in the Update phase. A WaitForSeconds waits game time,
    // a yielded Coroutine waits for its end, anything else waits one frame; no step runs twice in a frame. Ends when the owner's GameObject is
    // deactivated or destroyed.
    internal static class UnityCoroutines
    {
        static readonly List<Coroutine> s_List = new();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.m_Done = true;
                return c;
            }
            Step(c);
            if (!c.m_Done) s_List.Add(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            try
            {
                c.m_Frame = Engine.s_FrameCount;
                if (!c.m_Routine.MoveNext()) { c.m_Done = true; return; }
                object y = c.m_Routine.Current;
                c.m_WaitFor = y as Coroutine;
                c.m_Due = y is WaitForSeconds w ? Engine.s_Time + w.m_Seconds : double.NegativeInfinity;
            }
            catch (Exception e) { c.m_Done = true; Debug.LogException(e); }
        }

        internal static void Run()
        {
            foreach (Coroutine c in s_List.ToArray())
            {
                if (c.m_Done || c.m_Frame == Engine.s_FrameCount) continue;
                if (!c.m_Owner || !c.m_Owner.m_GameObject.activeInHierarchy) { c.m_Done = true; continue; }
                if (c.m_WaitFor != null && !c.m_WaitFor.m_Done) continue;
                if (c.m_Due <= Engine.s_Time + 1e-5) Step(c);
            }
            s_List.RemoveAll(c => c.m_Done);
        }

        internal static void StopInactive()
        {
            foreach (Coroutine c in s_List)
                if (!c.m_Owner || !c.m_Owner.m_GameObject.activeInHierarchy) c.m_Done = true;
        }
        internal static void StopOwner(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_List) if (c.m_Owner == (object)owner) c.m_Done = true;
        }
    }
}
