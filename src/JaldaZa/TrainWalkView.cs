/*
 * Draws the walking mini-game: a safe-zone band and a player indicator positioned by RectTransform
 * anchors, a pulsing danger overlay, and a timer text. It raises OnWalkRequested when
 * OnWalkPressed is called. The controller reads the indicator's current anchor back through
 * GetPlayerPosition to decide safety, so the tweened display position is what counts. Each tween
 * is stopped before it is replaced and again when the view is destroyed.
 */
using CoreFramework;
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;

namespace JaldaZa
{
	public sealed class TrainWalkView : TrainingView
	{
		public event Action OnWalkRequested;

		[SerializeField]
		private RectTransform m_safeZone = null;

		[SerializeField]
		private CanvasGroup m_dangerZone = null;

		[SerializeField]
		private RectTransform m_playerIndicator = null;

		[SerializeField]
		private TextMeshProUGUI m_timerText = null;

		/// <summary>
		/// Each Sequence pairs the anchorMin and anchorMax tweens so both edges move together.
		/// </summary>
		private Sequence m_playerTweener = null;
		private Sequence m_safeZoneTweener = null;
		private Tweener m_dangerZoneTweener = null;
		
		/// <summary>
		/// Activate and Deactivate are called every frame, and this flag limits them to acting only
		/// on a change.
		/// </summary>
		private bool m_dangerZoneActive = false;

		private float m_playerTime = 0.5f;
		private float m_safeZoneTime = 1.0f;

		protected override void OnDestroyInternal()
		{
			TweenUtils.Stop(m_dangerZoneTweener);
			TweenUtils.Stop(m_safeZoneTweener);
			TweenUtils.Stop(m_playerTweener);
		}

		public void OnWalkPressed()
		{
			OnWalkRequested.SafeInvoke();
		}

		public void SetTime(string time)
		{
			m_timerText.SafeText(time);
		}

		public void SetSafeZone(Vector2 safeZone)
		{
			// x and y map to the band's left and right anchors. The vertical anchors are kept.
			m_safeZone.anchorMin = new Vector2(safeZone.x, m_safeZone.anchorMin.y);
			m_safeZone.anchorMax = new Vector2(safeZone.y, m_safeZone.anchorMax.y);
		}

		public void TransitionToSafeZone(Vector2 safeZone)
		{
			TweenUtils.Stop(m_safeZoneTweener);

			m_safeZoneTweener = DOTween.Sequence();

			m_safeZoneTweener.Append(m_safeZone.DOAnchorMin(
				new Vector2(safeZone.x, m_safeZone.anchorMin.y), m_safeZoneTime));
			m_safeZoneTweener.Insert(0.0f, m_safeZone.DOAnchorMax(
				new Vector2(safeZone.y, m_safeZone.anchorMax.y), m_safeZoneTime));

			m_safeZoneTweener.Play();
		}

		public float GetPlayerPosition()
		{
			// Reads the indicator's left anchor, which is mid-tween while a transition runs.
			return (m_playerIndicator.anchorMin.x);
		}

		public void SetPlayerPosition(float percent)
		{
			m_playerIndicator.anchorMin = new Vector2(percent, m_playerIndicator.anchorMin.y);
			// The right anchor sits one full width beyond the left, so the indicator keeps a
			// constant size and only its left edge marks the position: 0.3 gives anchors 0.3..1.3.
			m_playerIndicator.anchorMax = new Vector2(1.0f + percent, m_playerIndicator.anchorMax.y);
		}

		public void TransitionToPlayerPosition(float percent)
		{
			TweenUtils.Stop(m_playerTweener);

			m_playerTweener = DOTween.Sequence();

			// Starts from the current anchors, so a new tap retargets smoothly from wherever the
			// last tween left the indicator.
			m_playerTweener.Append(m_playerIndicator.DOAnchorMin(
				new Vector2(percent, m_playerIndicator.anchorMin.y), m_playerTime));
			m_playerTweener.Insert(0.0f, m_playerIndicator.DOAnchorMax(
				new Vector2(1.0f + percent, m_playerIndicator.anchorMax.y), m_playerTime));

			m_playerTweener.Play();
		}

		public void ActivateDangerZone()
		{
			if(m_dangerZoneActive == false)
			{
				m_dangerZoneActive = true;

				// Fades to 0.9 alpha over 0.5 s with a bouncing ease, looping without end until
				// Deactivate stops it.
				m_dangerZoneTweener = m_dangerZone.DOFade(0.90f, 0.5f).SetEase(Ease.InOutBounce).SetLoops(-1);
			}
		}
		
		public void DeactivateDangerZone()
		{
			if(m_dangerZoneActive == true)
			{
				m_dangerZoneActive = false;

				TweenUtils.Stop(m_dangerZoneTweener);

				// Alpha is reset so a stopped fade doesn't leave the overlay partly visible.
				m_dangerZone.alpha = 0.0f;
			}
		}
	}
}
