// Stand-in for Unity's Animator, plain: the named state that Play or SetTrigger makes current, its time,
// and animation events (AddEvent is the stand-in's own, standing for events placed on clips).
// "Stand", "Run" and "Walk" loop; every other state ends after a 1 s clip and the animator returns to "Stand".
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string stateName;

        /// <summary>True for the state's name, or the name with its layer in front ("Base Layer.Run").</summary>
        public bool IsName(string name)
        {
            return name == stateName || name == "Base Layer." + stateName;
        }
    }

    public class Animator : Behaviour
    {
        internal const string DefaultState = "Stand";
        const float ClipLength = 1f;

        [Serializable]
        internal sealed class AnimEvent
        {
            public string stateName;
            public float time;
            public string methodName;
        }

        public Avatar avatar;
        List<AnimEvent> events = new List<AnimEvent>();
        [NonSerialized] string m_State = DefaultState;
        [NonSerialized] float m_StateTime;

        static bool Loops(string state) { return state == "Stand" || state == "Run" || state == "Walk"; }

        /// <summary>Stand-in's own: calls methodName on this object's scripts when stateName passes time (seconds), as Unity's AnimationEvent does.</summary>
        public void AddEvent(string stateName, float time, string methodName)
        {
            events.Add(new AnimEvent { stateName = stateName, time = time, methodName = methodName });
        }

        /// <summary>Makes the state current; the state already playing goes on.</summary>
        public void Play(string stateName, int layer = -1)
        {
            if (m_State == stateName) return;
            m_State = stateName;
            m_StateTime = 0f;
        }

        /// <summary>Makes the state of that name current at once (the trigger is consumed by the transition).</summary>
        public void SetTrigger(string name) { Play(name); }

        // parameters drive no transition in this plain animator: they are taken and not kept
        public void ResetTrigger(string name) { }
        public void SetBool(string name, bool value) { }
        public void SetInteger(string name, int value) { }

        /// <summary>Back to the default state.</summary>
        public void Rebind()
        {
            m_State = DefaultState;
            m_StateTime = 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { stateName = m_State };
        }

        internal void Step(float dt)
        {
            float before = m_StateTime;
            float after = before + dt;
            string state = m_State;
            m_StateTime = after;
            foreach (AnimEvent e in events.ToArray())
            {
                if (e.stateName != state) continue;
                if (Loops(state))
                {
                    // looping clip: the event fires each time the loop passes it
                    float t0 = before % ClipLength, span = after - before;
                    float d = e.time - t0;
                    if (d < 0) d += ClipLength;
                    if (d < span) FireEvent(e);
                }
                else if (e.time >= before && e.time < after)
                {
                    FireEvent(e);
                }
                if (destroyed || m_State != state) return;
            }
            if (!Loops(m_State) && m_StateTime >= ClipLength)
            {
                m_State = DefaultState;
                m_StateTime = 0f;
            }
        }

        void FireEvent(AnimEvent e)
        {
            bool received = false;
            foreach (Component c in gameObject.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && mb.awoken && Host.Call(mb, e.methodName)) received = true;
            }
            if (!received) Debug.LogError("AnimationEvent '" + e.methodName + "' on animation '" + e.stateName + "' has no receiver! Are you missing a component?");
        }

        /// <summary>Advances every enabled animator on an active object.</summary>
        internal static void StepAll(float dt)
        {
            foreach (Animator a in Host.animators.ToArray())
                if (!a.destroyed && a.enabled && a.gameObject.activeInHierarchy) a.Step(dt);
        }
    }
}
