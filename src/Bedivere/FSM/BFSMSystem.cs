global using Bedivere.FSM;
using System.Collections.Generic;
using UnityEngine;

namespace Bedivere.FSM
{
    public enum TransitionCause { Push, Pop }

    // Normal, Direct and Additive are older names of Building, still tested for by the tables that are pushed with Building.
    public enum TransitionType { Building, PopUp, SidePanel, Normal = Building, Direct = Building, Additive = Building }

    public interface IBFSMState
    {
        void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type);
        void OnExit(TransitionCause cause, TransitionType type);
    }

    // A stack of UI states: the top one is current. A push leaves the current state (it stays below), a pop leaves the top
    // and enters the one below again; GoToClearState leaves every state, top first, and starts a new stack.
    // The stack changes before the states are told, so a state may push or pop from its OnEnter/OnExit.
    public class BFSMSystem : MonoBehaviour
    {
        readonly List<IBFSMState> states = new List<IBFSMState>();
        readonly List<IBFSMState> stack = new List<IBFSMState>();

        public IBFSMState current { get { return stack.Count > 0 ? stack[stack.Count - 1] : null; } }

        public void RegisterState(IBFSMState state)
        {
            if (!states.Contains(state)) states.Add(state);
        }

        public void PushState(IBFSMState state, TransitionType type, object customData = null)
        {
            var previous = current;
            stack.Add(state);
            if (previous != null) previous.OnExit(TransitionCause.Push, type);
            if (current == state) state.OnEnter(previous, customData, TransitionCause.Push, type);
        }

        public void PopState(TransitionType type, object customData = null)
        {
            var popped = current;
            if (popped == null) return;
            stack.RemoveAt(stack.Count - 1);
            var below = current;
            popped.OnExit(TransitionCause.Pop, type);
            if (below != null && current == below) below.OnEnter(popped, customData, TransitionCause.Pop, type);
        }

        public void GoToClearState(IBFSMState state, TransitionType type, object customData = null)
        {
            var left = stack.ToArray();
            stack.Clear();
            stack.Add(state);
            for (int i = left.Length - 1; i >= 0; i--) left[i].OnExit(TransitionCause.Pop, type);
            if (current == state) state.OnEnter(left.Length > 0 ? left[left.Length - 1] : null, customData, TransitionCause.Push, type);
        }
    }
}

namespace Syralia.FSM
{
    // The FSM's older namespace: its users import it, the types are Bedivere.FSM's (global using above).
    internal static class Anchor { }
}
