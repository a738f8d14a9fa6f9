using System;
using System.Collections.Generic;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// An Animator driven as a state machine. The StateEventsBehaviour of its controller reports
	/// each state by hash; the callbacks registered for the state whose Animator.StringToHash
	/// matches are called. Actions are Animator triggers, and the current state's update callback
	/// runs on Update.
	/// </summary>
	public class FSMAnimator
	{
		private class StateCallbacks
		{
			public Action m_onEnter;
			public Action m_onUpdate;
			public Action m_onExit;
		}

		private Animator m_animator = null;
		private Dictionary<int, StateCallbacks> m_callbacks = new Dictionary<int, StateCallbacks>();
		private StateCallbacks m_currentState = null;

		public void Initialise(Animator animator)
		{
			m_animator = animator;

			foreach (var behaviour in m_animator.GetBehaviours<StateEventsBehaviour>())
			{
				behaviour.OnEnterState += OnEnterState;
				behaviour.OnExitState += OnExitState;
			}
		}

		public void RegisterStateCallback(string state, Action onEnter, Action onUpdate = null, Action onExit = null)
		{
			m_callbacks[Animator.StringToHash(state)] = new StateCallbacks() { m_onEnter = onEnter, m_onUpdate = onUpdate, m_onExit = onExit };
		}

		public void ExecuteAction(string action)
		{
			m_animator.SetTrigger(action);
		}

		public void SetBool(string name, bool value)
		{
			m_animator.SetBool(name, value);
		}

		public void Update()
		{
			if (m_currentState != null)
			{
				m_currentState.m_onUpdate.SafeInvoke();
			}
		}

		private void OnEnterState(int stateHash)
		{
			StateCallbacks callbacks;
			if (m_callbacks.TryGetValue(stateHash, out callbacks))
			{
				m_currentState = callbacks;
				callbacks.m_onEnter.SafeInvoke();
			}
		}

		private void OnExitState(int stateHash)
		{
			StateCallbacks callbacks;
			if (m_callbacks.TryGetValue(stateHash, out callbacks))
			{
				if (m_currentState == callbacks)
				{
					m_currentState = null;
				}
				callbacks.m_onExit.SafeInvoke();
			}
		}
	}
}
