// Stand-in for Unity's events (UnityEngine.Events): UnityAction and UnityEvent with listeners added at run time.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        // Not serialized: Instantiate leaves a copy with its own (empty) listener list.
        readonly List<Delegate> m_Calls = new List<Delegate>();
        internal void Add(Delegate call) { if (call != null) m_Calls.Add(call); }
        internal Delegate[] Calls() { return m_Calls.ToArray(); } // a snapshot: listeners may change the list
        public void RemoveAllListeners() { m_Calls.Clear(); }
    }

    // Invoke calls every listener in order; an exception is reported like the engine does and the rest still run.
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke()
        {
            foreach (UnityAction call in Calls()) Host.Guard(() => call());
        }
    }
}
