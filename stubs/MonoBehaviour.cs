// Stand-in for Unity's MonoBehaviour and coroutines (StartCoroutine, yield null, WaitForSeconds,
// a WWW or other CustomYieldInstruction, a nested IEnumerator, a Coroutine). Stepped by Host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs the routine to its first yield now, then on each frame after Update. As in Unity, an inactive object cannot start one.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

        internal void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines) co.done = true;
            coroutines.Clear();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    /// <summary>A running coroutine: a stack of iterators (nested IEnumerators) and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly List<IEnumerator> stack = new List<IEnumerator>();
        internal bool done;
        object waitFor;
        float resumeTime;
        int steppedFrame = -1;
        readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Add(routine);
        }

        bool Waiting()
        {
            if (waitFor == null) return false;
            if (waitFor is WaitForSeconds) return Time.time < resumeTime;
            if (waitFor is CustomYieldInstruction) return ((CustomYieldInstruction)waitFor).keepWaiting;
            if (waitFor is Coroutine) return !((Coroutine)waitFor).done;
            return false;
        }

        /// <summary>Called once per frame after Update; runs the coroutine on to its next yield once its wait is over.</summary>
        internal void Tick()
        {
            if (done || steppedFrame == Host.frameCount) return;
            if (Waiting()) return;
            Step();
        }

        internal void Step()
        {
            steppedFrame = Host.frameCount;
            waitFor = null;
            while (!done)
            {
                IEnumerator top = stack[stack.Count - 1];
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (!more)
                {
                    stack.RemoveAt(stack.Count - 1);
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction))
                {
                    stack.Add((IEnumerator)y);
                    continue;
                }
                waitFor = y;
                if (y is Coroutine && !((Coroutine)y).done) ((Coroutine)y).waiters.Add(this);
                if (y is WaitForSeconds) resumeTime = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
        }

        void Finish()
        {
            done = true;
            owner.coroutines.Remove(this);
            // a coroutine that yielded this one goes on at once, as in Unity
            foreach (Coroutine w in waiters.ToArray())
                if (!w.done && w.waitFor == this && Object.IsAlive(w.owner)) w.Step();
            waiters.Clear();
        }
    }
}
