// Stand-in for Unity's Animator, AnimatorStateInfo, StateMachineBehaviour and RuntimeAnimatorController (UnityEngine); the host builds the controller.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // A script attached to a controller state; the engine calls it when the state is entered and left.
    public abstract class StateMachineBehaviour
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public bool IsName(string n) { return name != null && (n == name || n == "Base Layer." + name); }
    }

    // The controller asset (missing from the project), built by the host:
    //   var c = new RuntimeAnimatorController().AddState("idle", 1f).AddState("success", 2f, new successAnimEnd()).AddTrigger("success", "success");
    // The first state added is the default one; the default state loops, any other returns to it after its length.
    // Triggers move from any state (itself included) to their target. Shared by every animator that uses it.
    public class RuntimeAnimatorController : Object
    {
        public class State { public string name; public float length; public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>(); }
        public readonly List<State> states = new List<State>();
        public readonly Dictionary<string, string> triggers = new Dictionary<string, string>();
        public string defaultState;

        public RuntimeAnimatorController AddState(string stateName, float length, params StateMachineBehaviour[] behaviours)
        {
            states.Add(new State { name = stateName, length = length, behaviours = new List<StateMachineBehaviour>(behaviours) });
            if (defaultState == null) defaultState = stateName;
            return this;
        }
        public RuntimeAnimatorController AddTrigger(string trigger, string targetState) { triggers[trigger] = targetState; return this; }
        internal State Find(string n) { return states.Find(s => s.name == n); }
    }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; current = null; pending.Clear(); } }

        RuntimeAnimatorController.State current;
        float time;
        readonly List<string> pending = new List<string>();

        static Animator() { Host.Tick += () => { foreach (var a in Triggers.Live<Animator>()) if (a.enabled && !a.m_Destroyed) a.Step(); }; }

        // Unity keeps a trigger set until a transition uses it; one with no transition does nothing here.
        public void SetTrigger(string name)
        {
            if (m_Controller != null && m_Controller.triggers.ContainsKey(name) && !pending.Contains(name)) pending.Add(name);
        }
        void OnDisable() { current = null; pending.Clear(); } // as in Unity 5: re-enabled, it starts over in the default state

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var s = current ?? m_Controller?.Find(m_Controller.defaultState);
            if (s == null) return new AnimatorStateInfo();
            return new AnimatorStateInfo { name = s.name };
        }

        void Step()
        {
            if (m_Controller == null) return;
            if (current == null) Enter(m_Controller.defaultState);
            else
            {
                time += Time.deltaTime;
                if (current.name != m_Controller.defaultState && time >= current.length - 1e-5f) { Exit(); Enter(m_Controller.defaultState); }
            }
            if (pending.Count > 0)
            {
                string target = m_Controller.triggers[pending[0]];
                pending.RemoveAt(0);
                Exit();
                Enter(target);
            }
        }

        void Enter(string stateName)
        {
            current = m_Controller.Find(stateName);
            time = 0;
            if (current == null) return;
            var info = GetCurrentAnimatorStateInfo(0);
            foreach (var b in current.behaviours.ToArray()) Host.Guard(() => b.OnStateEnter(this, info, 0));
        }

        void Exit()
        {
            if (current == null) return;
            var info = GetCurrentAnimatorStateInfo(0);
            var s = current;
            foreach (var b in s.behaviours.ToArray()) Host.Guard(() => b.OnStateExit(this, info, 0));
        }
    }
}
