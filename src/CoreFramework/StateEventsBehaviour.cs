/*
 * Relays Unity animator state callbacks to C# events: entering, updating in and leaving a state
 * each raise the matching event with stateInfo.shortNameHash, the hash of the state's name without
 * its layer path, so listeners can compare it against Animator.StringToHash of a state name.
 */
using System;
using UnityEngine;

namespace CoreFramework
{
    public sealed class StateEventsBehaviour : StateMachineBehaviour
    {
        // Events
        public event Action<int> OnEnterState = null;
        public event Action<int> OnUpdateState = null;
        public event Action<int> OnExitState = null;

        // StateMachineBehaviour methods
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            OnEnterState.SafeInvoke(stateInfo.shortNameHash);
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            OnUpdateState.SafeInvoke(stateInfo.shortNameHash);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            OnExitState.SafeInvoke(stateInfo.shortNameHash);
        }
    }
}
