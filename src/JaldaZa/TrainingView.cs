/*
 * Base view for training scenes: a score label that can count up through a tween, a rank label,
 * feedback text played through an Animator on the same object, and a state component that switches
 * between training and trained. Initialise must run before the feedback methods, since it fetches
 * the animator and the localisation service.
 */
using System;
using CoreFramework;
using DG.Tweening;
using FrameworkOverlay;
using TMPro;
using UnityEngine;

namespace JaldaZa
{
	public abstract class TrainingView : SceneView
	{
		public event Action OnInfoRequested = null;

		private const string k_stateTraining = "training";
		private const string k_stateTrained = "trained";

		private const string k_triggerShow = "Show";
		private const string k_triggerHide = "Hide";

		[SerializeField]
		protected TextMeshProUGUI m_scoreText = null;
		[SerializeField]
		protected TextMeshProUGUI m_rankingText = null;
		[SerializeField]
		protected TextMeshProUGUI m_feedbackText = null;
		[SerializeField]
		protected StateComponent m_stateComponent = null;

		private int m_score = 0;
		private Tweener m_scoreTween = null;

		private Animator m_feedbackAnimator = null;

		private LocalisationService m_localisationService = null;

		protected abstract void OnDestroyInternal();

		/// <summary>
		/// Stops the score tween before subclass cleanup so it no longer updates the label.
		/// </summary>
		protected void OnDestroy()
		{
			m_scoreTween.Stop(false);
			OnDestroyInternal();
		}

		public void Initialise()
		{
			// Without an Animator on the feedback text, show and hide do nothing.
			if (m_feedbackText != null)
			{
				m_feedbackAnimator = m_feedbackText.GetComponent<Animator>();
			}

			m_localisationService = GlobalDirector.Service<LocalisationService>();
		}

		public void SetFeedbackText(string textID)
		{
			// Picks a random localised line for the ID, so repeated calls may show different text.
			string text = m_localisationService.GetRandomGameText(textID);
			m_feedbackText.SafeText(text);
		}

		/// <summary>
		/// An empty argument keeps the current text and only fires Show again.
		/// </summary>
		public void ShowFeedbackText(string text = "")
		{
			if (text != string.Empty)
			{
				SetFeedbackText(text);
			}

			if (m_feedbackAnimator != null)
			{
				m_feedbackAnimator.SetTrigger(k_triggerShow);
			}
		}

		public void HideFeedbackText()
		{
			if (m_feedbackAnimator != null)
			{
				m_feedbackAnimator.SetTrigger(k_triggerHide);
			}
		}

		public void SetStateTraining()
		{
			m_stateComponent.SafeState(k_stateTraining);
		}

		public void SetStateTrained()
		{
			m_stateComponent.SafeState(k_stateTrained);
		}

		public void SetScore(int score)
		{
			m_score = score;
			SetScore(TextUtils.GetNumberString(score));
		}

		/// <summary>
		/// Stops any running count, then tweens from the current m_score to the target. Each step
		/// goes through SetScore(int), which stores the value and formats the text, so counting
		/// from 100 to 250 over 1 second shows the values in between.
		/// </summary>
		public void SetScore(int score, float duration)
		{
			m_scoreTween.Stop(true);
			m_scoreTween = DOTween.To(() => m_score, SetScore, score, duration);
		}

		public void SetScore(string score)
		{
			m_scoreText.SafeText(score);
		}

		public void SetRank(string rank)
		{
			m_rankingText.SafeText(rank);
		}

		public void OnInfoPressed()
		{
			OnInfoRequested.SafeInvoke();
		}
	}	
}
