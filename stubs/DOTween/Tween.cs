// Small working replacement for DOTween (DG.Tweening) for this project: the tween base class, the
// value tweener and the delegates. Timing follows DOTween: start values are read when a tween
// starts (after its delay), loops wrap, Yoyo plays odd loops backwards, and a finished tween
// calls OnComplete and is then killed.
using System;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);

	public abstract class Tween
	{
		internal float m_duration;
		internal float m_delay = 0f;
		internal int m_loops = 1;
		internal LoopType m_loopType = LoopType.Restart;
		internal Ease m_ease = Ease.OutQuad;
		internal TweenCallback m_onComplete = null;
		internal Sequence m_sequenceParent = null;
		internal bool m_isPlaying = true;
		internal bool m_isComplete = false;
		internal bool m_isKilled = false;

		private bool m_startupDone = false;
		private float m_elapsed = 0f;
		private int m_completedLoops = 0;

		internal Tween(float duration)
		{
			m_duration = duration;
			DOTween.Add(this);
		}

		/// <summary>Time the tween takes inside a sequence: its delay and every loop.</summary>
		internal float FullDuration
		{
			get { return m_delay + m_duration * Math.Max(m_loops, 1); }
		}

		/// <summary>A tween inside a sequence lives as long as its sequence.</summary>
		internal bool IsActiveInternal
		{
			get { return !m_isKilled && (m_sequenceParent == null || m_sequenceParent.IsActiveInternal); }
		}

		protected abstract void Startup();

		protected abstract void Apply(float position, bool inverse, bool withCallbacks);

		/// <summary>Advances a tween that is not in a sequence by one frame.</summary>
		internal void Update(float deltaTime)
		{
			if (!m_isPlaying || deltaTime <= 0f)
			{
				return;
			}
			m_elapsed += deltaTime;
			Goto(m_elapsed, true);
		}

		/// <summary>
		/// Moves to the given time since the tween began, delay included. A tween of zero duration
		/// runs one loop per call.
		/// </summary>
		internal void Goto(float elapsed, bool withCallbacks)
		{
			if (m_isComplete || elapsed < m_delay)
			{
				return;
			}
			if (!m_startupDone)
			{
				m_startupDone = true;
				Startup();
			}

			float time = elapsed - m_delay;
			float position;
			if (m_duration <= 0f)
			{
				m_completedLoops = m_loops < 0 ? m_completedLoops + 1 : m_loops;
				position = 0f;
			}
			else if (m_loops >= 0 && time >= m_duration * m_loops)
			{
				m_completedLoops = m_loops;
				position = m_duration;
			}
			else
			{
				m_completedLoops = (int)(time / m_duration);
				position = time - m_completedLoops * m_duration;
			}

			bool inverse = m_loopType == LoopType.Yoyo && (position < m_duration ? m_completedLoops % 2 == 1 : m_completedLoops % 2 == 0);
			Apply(position, inverse, withCallbacks);
			// A callback inside a sequence may have killed it.
			if (m_isKilled)
			{
				return;
			}

			if (m_loops >= 0 && m_completedLoops >= m_loops)
			{
				m_isComplete = true;
				m_isPlaying = false;
				if (m_onComplete != null)
				{
					m_onComplete();
				}
				// Auto-kill; a tween in a sequence goes with its sequence.
				if (m_sequenceParent == null)
				{
					m_isKilled = true;
				}
			}
		}

		/// <summary>Jumps to the end of the last loop. Infinite loops cannot be completed.</summary>
		internal void DoComplete()
		{
			if (m_isKilled || m_isComplete || m_loops < 0 || m_sequenceParent != null)
			{
				return;
			}
			Goto(float.MaxValue, false);
		}
	}

	public abstract class Tweener : Tween
	{
		internal Tweener(float duration) : base(duration)
		{
		}
	}

	/// <summary>Tweens one value through a getter and a setter.</summary>
	internal sealed class TweenerCore<T> : Tweener
	{
		private readonly DOGetter<T> m_getter;
		private readonly DOSetter<T> m_setter;
		private readonly T m_endValue;
		private readonly Func<T, T, float, T> m_lerp;
		private T m_startValue;

		public TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp) : base(duration)
		{
			m_getter = getter;
			m_setter = setter;
			m_endValue = endValue;
			m_lerp = lerp;
		}

		protected override void Startup()
		{
			m_startValue = m_getter();
		}

		protected override void Apply(float position, bool inverse, bool withCallbacks)
		{
			float time = m_duration > 0f ? position / m_duration : 1f;
			float eased = EaseManager.Evaluate(m_ease, inverse ? 1f - time : time);
			m_setter(eased == 1f ? m_endValue : m_lerp(m_startValue, m_endValue, eased));
		}
	}
}
