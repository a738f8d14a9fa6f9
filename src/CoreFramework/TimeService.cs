using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// The game's speed through Time.timeScale. A pause keeps the chosen motion, which Resume
	/// brings back.
	/// </summary>
	public class TimeService : Service
	{
		private const float k_fastMotionScale = 2f;

		private bool m_paused = false;
		private float m_motionScale = 1f;

		public void Pause()
		{
			m_paused = true;
			ApplyTimeScale();
		}

		public void Resume()
		{
			m_paused = false;
			ApplyTimeScale();
		}

		public void FastMotion()
		{
			m_motionScale = k_fastMotionScale;
			ApplyTimeScale();
		}

		public void RegularMotion()
		{
			m_motionScale = 1f;
			ApplyTimeScale();
		}

		private void ApplyTimeScale()
		{
			Time.timeScale = m_paused ? 0f : m_motionScale;
		}
	}
}
