// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction): a plain replacement for this project's tests, not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase : IEngineCloneable
    {
        List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) listeners.Add(d); }
        protected void Remove(Delegate d) => listeners.RemoveAll(l => l.Equals(d));
        public void RemoveAllListeners() => listeners.Clear();

        // A listener whose target object was destroyed is skipped, as in Unity.
        protected IEnumerable<T> Calls<T>() where T : Delegate
        {
            foreach (Delegate d in listeners.ToArray())
                if (!(d.Target is Object o) || o != null) yield return (T)d;
        }

        object IEngineCloneable.CloneFor(Func<object, object> remap)
        {
            // Listeners added by AddListener are copied onto the clone, rebound to the cloned
            // target where one maps; Unity does not serialize runtime listeners, so its clones
            // start without them.
            var clone = (UnityEventBase)MemberwiseClone();
            clone.listeners = listeners.ConvertAll(d =>
            {
                object mapped = d.Target is Object ? remap(d.Target) : null;
                return mapped != null && !ReferenceEquals(mapped, d.Target) ? Delegate.CreateDelegate(d.GetType(), mapped, d.Method) : d;
            });
            return clone;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (var c in Calls<UnityAction>()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (var c in Calls<UnityAction<T0>>()) c(arg0); }
    }
}
