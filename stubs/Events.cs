// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent): listeners kept in order and invoked.
// Listeners count as persistent, so Instantiate repoints those on cloned objects at the clones.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        internal List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate d) { listeners.Add(d); }

        /// <summary>A copy whose listeners on Unity objects are rebuilt on the objects remap gives.</summary>
        internal UnityEventBase CloneRemapped(Func<Object, Object> remap)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate d in listeners)
            {
                Object target = d.Target as Object;
                if (!ReferenceEquals(target, null) && !d.Method.IsStatic)
                {
                    Object mapped = remap(target);
                    copy.listeners.Add(ReferenceEquals(mapped, target) ? d : Delegate.CreateDelegate(d.GetType(), mapped, d.Method));
                }
                else if (d.Target != null && d.Target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
                {
                    // a lambda: its captured Unity objects are repointed the same way
                    copy.listeners.Add(Delegate.CreateDelegate(d.GetType(), RemapClosure(d.Target, remap), d.Method));
                }
                else
                {
                    copy.listeners.Add(d);
                }
            }
            return copy;
        }

        static object RemapClosure(object closure, Func<Object, Object> remap)
        {
            Type t = closure.GetType();
            object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                object v = f.GetValue(closure);
                Object uo = v as Object;
                f.SetValue(copy, ReferenceEquals(uo, null) ? v : remap(uo));
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }

        public void Invoke()
        {
            foreach (Delegate d in listeners.ToArray()) ((UnityAction)d)();
        }
    }
}
