// Stands in for Unity's Animator, AnimatorStateInfo, StateMachineBehaviour, RuntimeAnimatorController and
// AnimationClip. No controller asset: no transitions; parameters are recorded, Play enters a state at once and
// its blank clip reaches normalizedTime 1 on the next frame.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Keeps animator parameters and triggers in dictionaries and switches states by name:
	/// StringToHash records each name so that Play can turn a hash back into one, Play calls the
	/// exit, sub-machine and enter callbacks of the behaviours that GetBehaviours has created, and
	/// Tick runs their OnStateUpdate.
	/// </summary>
	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; } = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		internal int m_hash;
		internal float m_normalizedTime;
		public int shortNameHash { get { return m_hash; } }
		public float normalizedTime { get { return m_normalizedTime; } }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {}
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {}
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) {}
	}

	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();

		Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
		Dictionary<string, int> m_ints = new Dictionary<string, int>();
		HashSet<string> m_triggers = new HashSet<string>();
		List<StateMachineBehaviour> m_behaviours = new List<StateMachineBehaviour>();
		AnimatorStateInfo m_state;

		internal override void ResetClone()
		{
			base.ResetClone();
			m_bools = new Dictionary<string, bool>(); m_ints = new Dictionary<string, int>();
			m_triggers = new HashSet<string>(); m_behaviours = new List<StateMachineBehaviour>();
			TriggerHistory = new List<string>();
			m_state = default(AnimatorStateInfo);
			CurrentStateName = null;
		}

		/// <summary>Deterministic (CRC32 of the UTF-8 name).</summary>
		public static int StringToHash(string name)
		{
			int hash = (int)Crc32.Compute(Encoding.UTF8.GetBytes(name ?? ""));
			lock (s_names) s_names[hash] = name;
			return hash;
		}

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
		/// <summary>Every SetTrigger in order (for hosts and tests).</summary>
		public List<string> TriggerHistory { get; private set; } = new List<string>();
		/// <summary>The name of the state entered last with Play, or null.</summary>
		public string CurrentStateName { get; private set; }
		/// <summary>True when the trigger was set and not reset (for hosts and tests).</summary>
		public bool IsTriggerSet(string name) { return m_triggers.Contains(name); }

		public void SetTrigger(string name) { m_triggers.Add(name); TriggerHistory.Add(name); }
		public void ResetTrigger(string name) { m_triggers.Remove(name); }
		public void SetBool(string name, bool value) { m_bools[name] = value; }
		public bool GetBool(string name) { return m_bools.TryGetValue(name, out bool v) && v; }
		public void SetInteger(string name, int value) { m_ints[name] = value; }
		public int GetInteger(string name) { return m_ints.TryGetValue(name, out int v) ? v : 0; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return m_state; }

		/// <summary>
		/// Unlike Unity, which gives null when the controller holds no such behaviour, this creates
		/// one; for an abstract type with none it throws on the empty array.
		/// </summary>
		public T GetBehaviour<T>() where T : StateMachineBehaviour { return GetBehaviours<T>()[0]; }

		/// <summary>The blank controller's behaviours: one of each type asked for, kept for the animator's life.</summary>
		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			var list = new List<T>();
			foreach (StateMachineBehaviour b in m_behaviours)
				if (b is T t) list.Add(t);
			if (list.Count == 0 && !typeof(T).IsAbstract)
			{
				T b = ScriptableObject.CreateInstance<T>();
				m_behaviours.Add(b);
				list.Add(b);
			}
			return list.ToArray();
		}

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }

		/// <summary>Enters the state at once (hash 0 = the current state, which only moves its normalizedTime).</summary>
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			float t = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			if (stateNameHash == 0 || (CurrentStateName != null && stateNameHash == m_state.m_hash))
			{
				m_state.m_normalizedTime = t;
				return;
			}
			string name;
			lock (s_names) s_names.TryGetValue(stateNameHash, out name);
			name = name ?? stateNameHash.ToString();
			string oldMachine = Machine(CurrentStateName), newMachine = Machine(name);
			if (CurrentStateName != null)
			{
				// These callbacks run inside Play itself, whereas Unity runs state callbacks
				// during its next animator update.
				foreach (StateMachineBehaviour b in m_behaviours.ToArray()) b.OnStateExit(this, m_state, 0);
				if (oldMachine != null && oldMachine != newMachine)
					foreach (StateMachineBehaviour b in m_behaviours.ToArray()) b.OnStateMachineExit(this, StringToHash(oldMachine));
			}
			CurrentStateName = name;
			m_state = new AnimatorStateInfo { m_hash = stateNameHash, m_normalizedTime = t };
			if (newMachine != null && oldMachine != newMachine)
				foreach (StateMachineBehaviour b in m_behaviours.ToArray()) b.OnStateMachineEnter(this, StringToHash(newMachine));
			foreach (StateMachineBehaviour b in m_behaviours.ToArray()) b.OnStateEnter(this, m_state, 0);
		}

		// "Attack.Swing" lies in the sub-state machine "Attack".
		static string Machine(string state)
		{
			int dot = state == null ? -1 : state.LastIndexOf('.');
			return dot < 0 ? null : state.Substring(0, dot);
		}

		internal void Tick()
		{
			if (CurrentStateName == null) return;
			if (speed != 0f && m_state.m_normalizedTime < 1f) m_state.m_normalizedTime = 1f;
			foreach (StateMachineBehaviour b in m_behaviours.ToArray()) b.OnStateUpdate(this, m_state, 0);
		}
	}
}
