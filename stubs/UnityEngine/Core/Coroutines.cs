// Part of the UnityEngine stand-in (no Unity counterpart): runs coroutines for MonoBehaviour.
// A coroutine runs at once up to its first yield, then resumes from the frame loop:
// null / other values -> next frame after Update; WaitForSeconds -> when Time.time reaches it;
// nested IEnumerator (WaitUntil, WaitWhile, WaitForSecondsRealtime too) -> run in place;
// Coroutine -> when it ends; AsyncOperation -> when done; WaitForFixedUpdate -> after the next fixed step;
// WaitForEndOfFrame -> after LateUpdate. It stops when its object is deactivated or destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal enum Phase
        {
            Update,
            Fixed,
            EndOfFrame
        }

        private static readonly object s_NextFrame = new object();
        internal static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_All.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co != null)
            {
                co.m_Done = true;
                s_All.Remove(co);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_All.Where(c => ReferenceEquals(c.m_Owner, owner)).ToArray())
            {
                Stop(co);
            }
        }

        internal static void Clear() => s_All.Clear();

        internal static void Resume(Phase phase)
        {
            foreach (Coroutine co in s_All.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                if (!Object.IsAlive(co.m_Owner) || !co.m_Owner.gameObject.activeInHierarchy)
                {
                    Stop(co);
                    continue;
                }
                if (IsReady(co, phase))
                {
                    Advance(co);
                }
            }
        }

        private static bool IsReady(Coroutine co, Phase phase)
        {
            switch (phase)
            {
                case Phase.Fixed:
                    return co.m_Wait is WaitForFixedUpdate;
                case Phase.EndOfFrame:
                    return co.m_Wait is WaitForEndOfFrame;
            }
            if (co.m_LastFrame == Time.frameCount)
            {
                return co.m_Wait is Coroutine c0 && c0.m_Done || co.m_Wait is AsyncOperation a0 && a0.isDone;
            }
            switch (co.m_Wait)
            {
                case WaitForSeconds _:
                    return Time.time >= co.m_ResumeAt;
                case Coroutine c:
                    return c.m_Done;
                case AsyncOperation a:
                    return a.isDone;
                case WaitForFixedUpdate _:
                case WaitForEndOfFrame _:
                    return false;
                default:
                    return true;
            }
        }

        private static void Advance(Coroutine co)
        {
            co.m_LastFrame = Time.frameCount;
            co.m_Wait = null;
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.ReportException(e, co.m_Owner);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                switch (current)
                {
                    case IEnumerator nested:
                        co.m_Stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        co.m_ResumeAt = Time.time + w.m_Seconds;
                        co.m_Wait = w;
                        return;
                    case Coroutine other when other.m_Done:
                        continue;
                    case AsyncOperation op when op.isDone:
                        continue;
                    case null:
                        co.m_Wait = s_NextFrame;
                        return;
                    default:
                        co.m_Wait = current;
                        return;
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_All.Remove(co);
            // Whoever waits on this coroutine goes on in the same frame.
            foreach (Coroutine waiter in s_All.Where(c => c.m_Wait == co).ToArray())
            {
                if (!waiter.m_Done && Object.IsAlive(waiter.m_Owner) && waiter.m_Owner.gameObject.activeInHierarchy)
                {
                    Advance(waiter);
                }
            }
        }
    }
}
