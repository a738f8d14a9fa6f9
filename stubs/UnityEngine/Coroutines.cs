// Stands in for Unity's coroutine types: YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame and
// AsyncOperation. EngineLoop runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction {}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal object m_wait;
		internal int m_frame;
		internal float m_until;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {}

	public class AsyncOperation : YieldInstruction
	{
		Action<AsyncOperation> m_completed;
		public bool isDone { get; private set; }

		public event Action<AsyncOperation> completed
		{
			add { if (isDone) value(this); else m_completed += value; }
			remove { m_completed -= value; }
		}

		internal void Complete() { isDone = true; m_completed?.Invoke(this); }
	}
}
