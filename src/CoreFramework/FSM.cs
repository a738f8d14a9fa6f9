using System;
using System.Collections.Generic;

namespace CoreFramework
{
	/// <summary>
	/// Transition table of an enum-driven state machine: an action taken in a state leads to
	/// another state. Subclasses fill it in their constructor.
	/// </summary>
	public abstract class FSMData
	{
		private Dictionary<KeyValuePair<object, object>, object> m_transitions = new Dictionary<KeyValuePair<object, object>, object>();

		protected void AddTransitionInfo<TAction, TState>(TAction action, TState from, TState to)
		{
			m_transitions[new KeyValuePair<object, object>(action, from)] = to;
		}

		internal bool TryGetTransition(object action, object from, out object to)
		{
			return m_transitions.TryGetValue(new KeyValuePair<object, object>(action, from), out to);
		}
	}

	/// <summary>
	/// Enum-driven state machine. Each state has start, update and end callbacks; an action
	/// with no transition from the current state is ignored.
	/// </summary>
	public class FSM<TData> where TData : FSMData, new()
	{
		private class StateBinding
		{
			public Action m_onStart;
			public Action m_onUpdate;
			public Action m_onEnd;
		}

		private TData m_data = new TData();
		private Dictionary<object, StateBinding> m_bindings = new Dictionary<object, StateBinding>();
		private object m_currentState = null;

		public void AddStateBinding<TState>(TState state, Action onStart, Action onUpdate = null, Action onEnd = null)
		{
			m_bindings[state] = new StateBinding() { m_onStart = onStart, m_onUpdate = onUpdate, m_onEnd = onEnd };
		}

		public void Start<TState>(TState state)
		{
			m_currentState = state;
			GetBinding(state, binding => binding.m_onStart.SafeInvoke());
		}

		public void ExecuteAction<TAction>(TAction action)
		{
			object nextState;
			if (m_currentState != null && m_data.TryGetTransition(action, m_currentState, out nextState))
			{
				GetBinding(m_currentState, binding => binding.m_onEnd.SafeInvoke());
				m_currentState = nextState;
				GetBinding(m_currentState, binding => binding.m_onStart.SafeInvoke());
			}
		}

		public void Update()
		{
			if (m_currentState != null)
			{
				GetBinding(m_currentState, binding => binding.m_onUpdate.SafeInvoke());
			}
		}

		private void GetBinding(object state, Action<StateBinding> callback)
		{
			StateBinding binding;
			if (m_bindings.TryGetValue(state, out binding))
			{
				callback(binding);
			}
		}
	}
}
