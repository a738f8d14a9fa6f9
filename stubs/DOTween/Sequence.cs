// Small working replacement for DOTween (DG.Tweening) for this project: a timeline of tweens and
// callbacks. Each item starts at its time point; tweens inside a sequence do not play on their own.
using System.Collections.Generic;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		private sealed class Item
		{
			public float m_position;
			public Tween m_tween;
			public TweenCallback m_callback;
			public bool m_fired;
		}

		private readonly List<Item> m_items = new List<Item>();

		internal Sequence() : base(0f)
		{
		}

		internal void InsertTween(float atPosition, Tween tween)
		{
			tween.m_sequenceParent = this;
			tween.m_isPlaying = false;
			m_items.Add(new Item { m_position = atPosition, m_tween = tween });
			m_duration = System.Math.Max(m_duration, atPosition + tween.FullDuration);
		}

		internal void InsertCallback(float atPosition, TweenCallback callback)
		{
			m_items.Add(new Item { m_position = atPosition, m_callback = callback });
			m_duration = System.Math.Max(m_duration, atPosition);
		}

		protected override void Startup()
		{
		}

		/// <summary>
		/// Plays forward only. Callbacks fire when their time point is reached, but not when the
		/// sequence is completed by a jump (Complete, Kill(true)), as in DOTween.
		/// </summary>
		protected override void Apply(float position, bool inverse, bool withCallbacks)
		{
			foreach (Item item in m_items)
			{
				if (m_isKilled)
				{
					return;
				}
				if (position < item.m_position)
				{
					continue;
				}
				if (item.m_tween != null)
				{
					// At the end every tween is driven to its own end, whatever the rounding.
					item.m_tween.Goto(position >= m_duration ? float.MaxValue : position - item.m_position, withCallbacks);
				}
				else if (!item.m_fired)
				{
					item.m_fired = true;
					if (withCallbacks && item.m_callback != null)
					{
						item.m_callback();
					}
				}
			}
		}
	}
}
