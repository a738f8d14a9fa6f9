/*
 * Unity state machine behaviour that reports entry to and exit from the sub-state machine it is
 * attached to, passing its Inspector-set name to OnEnterSubState and OnExitSubState listeners such
 * as CharacterView.
 */
using CoreFramework;
using System;
using UnityEngine;

namespace JaldaZa
{
	public sealed class SubStateEventsBehaviour : StateMachineBehaviour
	{
		[SerializeField]
		private string m_stateName = string.Empty;

		public string StateName
		{
			get
			{
				return m_stateName;
			}
		}

		public event Action<string> OnEnterSubState;
		public event Action<string> OnExitSubState;

		public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
		{
			OnEnterSubState.SafeInvoke(m_stateName);
		}

		public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
		{
			OnExitSubState.SafeInvoke(m_stateName);
		}
	}
}
