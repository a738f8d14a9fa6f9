/*
 * Runs a walking mini-game. The player's position on a 0..1 bar drifts down over time and goes up
 * with each tap. Every few seconds a randomly placed safe zone slides to a new spot, and time
 * spent inside it is scored. Tuning comes from a TrainWalkData record. The base class drives the
 * calls in this order: Initialise, StartTrainingStateInternal, UpdateTrainingStateInternal once
 * per frame, then EndTrainingStateInternal. The start and end methods subscribe and unsubscribe
 * the walk and stumble events as a pair. Text feedback, stumble animations and the danger overlay
 * are driven by a signed timer that rises while the player is safe and falls while unsafe.
 */
using CoreFramework;
using FrameworkOverlay;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JaldaZa
{
	public sealed class TrainWalkController : TrainingController
	{
		/// <summary>
		/// Once the feedback timer has dropped this far (0.25 s spent outside the zone), the
		/// stumble animation fires. The timer then resets to zero, so the stumble keeps firing
		/// about every 0.25 s while the player stays out.
		/// </summary>
		private const float	k_stumbleTrigger = -0.25f;
		/// <summary>
		/// Used two ways: seconds spent safe before the "Train_Walk" text shows, and the cooldown
		/// of unsafe seconds between repeated stumble texts and sounds.
		/// </summary>
		private const float k_feedbackTrigger = 4.5f;
		private const float	k_feedbackTime = 1.5f;

		private TrainWalkView m_walkView = null;

		/// <summary>
		/// Logical position on the bar, kept in 0..1. The view's indicator tweens toward it.
		/// </summary>
		private float m_playerPosition = 0.5f;
		/// <summary>
		/// The x component is the lower edge and y the upper edge of the zone. It starts at 0..1 so
		/// the whole bar counts as safe until the first zone change.
		/// </summary>
		private Vector2 m_safeZone = new Vector2(0.0f, 1.0f);
		private float m_playerSafeTime = 0.0f;
		private float m_totalTime = 0.0f;

		private DG.Tweening.Tweener	m_safeZoneTweener = null;

		private bool m_success = true;

		private float m_changeTimer = 0.0f;
		private float m_stumbleTimer = 0.0f;
		private float m_feedbackTimer = 0.0f;

		private bool m_walking = false;

		private TrainWalkData m_difficulty = new TrainWalkData();

		private Coroutine m_coroutine = null;

		private List<ParallaxView> m_parallaxView = new List<ParallaxView>();

		public TrainWalkController(LocalDirector localDirector, TrainWalkView view,
			Transform backgroundHolder, Transform characterHolder) :
			base(localDirector, view, backgroundHolder, characterHolder)
		{
			m_walkView = view;

			m_walkView.SetSafeZone(m_safeZone);
			m_walkView.SetPlayerPosition(m_playerPosition);

			m_background.localPosition = Vector3.up * 0.3f;

			m_parallaxView = m_background.GetComponents<ParallaxView>().ToList();
		}

		public override void Update()
		{
			base.Update();
		}
			
		public override void OnDispose()
		{
			base.OnDispose();

			// Stops the pending hide-text callback and the zone tween so neither fires after
			// disposal.
			CoroutineExtension.Stop(m_coroutine);

			TweenUtils.Stop(m_safeZoneTweener);
		}

		public override void SetDifficultyData(TrainingDifficultyData difficultyData)
		{
			m_difficulty = difficultyData as TrainWalkData;
		}

		protected override void DeserializeDifficulty(object jsonData)
		{
			m_difficulty = new TrainWalkData();

			m_difficulty.Deserialize(jsonData);
		}

		/// <summary>
		/// Fraction of the session spent in the zone. For example, 15 safe seconds out of 20
		/// returns 0.75.
		/// </summary>
		protected override float GetPerformance()
		{
			return (m_playerSafeTime / m_totalTime);
		}

		public override void Initialise()
		{
			// Before the start, m_totalTime is zero, so this shows the full training time, e.g.
			// "20.0s".
			UpdateTimerDisplay();

			m_characterController.CharacterView.Trigger(AnimationIdentifiers.k_triggerIdle);
		}

		protected override void StartTrainingStateInternal()
		{
			SetParallaxSpeed(m_difficulty.ParallaxSpeed);

			// The walk animation is triggered again after each stumble, through OnStumbleFinished.
			m_characterController.CharacterView.Trigger(AnimationIdentifiers.k_triggerWalk, m_difficulty.WalkVariant);
			m_characterController.CharacterView.OnStumbleFinished += OnStumbleFinished;

			m_walkView.OnWalkRequested += OnWalkRequested;
		}

		private void OnWalkRequested()
		{
			m_walking = true;

			m_audioService.PlaySFX(AudioIdentifiers.k_sfxMinigameWalkTap);

			AlterPlayerPosition(m_difficulty.WalkSpeed);
		}

		protected override void UpdateTrainingStateInternal()
		{
			// A tap sets m_walking, so the frame after a tap skips the drift. Otherwise the
			// position sinks by IdleSpeed per second: with the default 0.4, an untouched player at
			// 0.5 reaches 0.1 after one second.
			if(m_walking != true)
			{
				AlterPlayerPosition(-(m_difficulty.IdleSpeed * Time.deltaTime));
			}

			m_walking = false;

			if (m_totalTime >= m_difficulty.TrainingTime)
			{
				// TrainingTime minus total time is zero or negative here, so this takes the
				// overshoot of the last frame off the safe time before total time is clamped.
				m_playerSafeTime += (m_difficulty.TrainingTime - m_totalTime);
				m_totalTime = m_difficulty.TrainingTime;

				FinishTraining();
			}
			else
			{
				// Once ChangeIntervals seconds have passed, a new random zone starts tweening in.
				// The timer restarts at zero, so the next change is a full interval later, not
				// counted from the end of the tween.
				if (m_changeTimer >= m_difficulty.ChangeIntervals)
				{
					m_changeTimer = 0.0f;

					TransitionToSafeZone(GetRandomSafeZone());
				}

				UpdateTimers(Time.deltaTime);

				// The stumble text and sound play only when the stumble cooldown has run out.
				// Setting the cooldown to 4.5 limits them to once per 4.5 unsafe seconds, while
				// the stumble animation itself repeats. Stopping m_coroutine cancels a pending
				// hide of the walk text, so it cannot hide the stumble text.
				if (m_feedbackTimer <= k_stumbleTrigger)
				{
					if (m_stumbleTimer <= 0.0f)
					{
						m_coroutine.Stop();

						m_stumbleTimer = k_feedbackTrigger;

						m_walkView.ShowFeedbackText("Train_Stumble");
						m_audioService.PlaySFX(AudioIdentifiers.k_sfxMinigameWalkStumble);
					}

					m_feedbackTimer = 0.0f;

					m_characterController.CharacterView.Trigger(AnimationIdentifiers.k_triggerStumble);
				}
				else if (m_feedbackTimer >= k_feedbackTrigger)
				{
					m_feedbackTimer = 0.0f;

					m_walkView.ShowFeedbackText("Train_Walk");

					m_coroutine = GlobalDirector.WaitFor(k_feedbackTime, delegate
					{
						m_walkView.HideFeedbackText();
					});
				}
			
				// The display counts tenths of a second: 12.34 s safe out of 15 s shows "123 /
				// 150".
				m_points = Mathf.RoundToInt(m_playerSafeTime * 10.0f);

				int target = Mathf.RoundToInt(m_totalTime * 10.0f);

				m_walkView.SetScore(string.Format("{0} / {1}", m_points, target));
			}
		}

		/// <summary>
		/// Adds the frame time to the safe or unsafe side. When the player crosses the zone edge,
		/// m_success flips, the text is hidden and the feedback timer restarts from zero, so the
		/// count starts afresh for the new side. Re-entering the zone also clears the stumble
		/// cooldown and cancels a queued stumble animation.
		/// </summary>
		private void UpdateTimers(float delta)
		{
			if (IsPlayerSafe() == true)
			{
				if (m_success != true)
				{
					m_success = true;

					m_walkView.HideFeedbackText();

					m_feedbackTimer = 0.0f;
					m_stumbleTimer = 0.0f;

					m_characterController.CharacterView.CancelTrigger(AnimationIdentifiers.k_triggerStumble);
				}
				
				m_playerSafeTime += delta;
				m_feedbackTimer += delta;

				m_walkView.DeactivateDangerZone();
			}
			else
			{
				if(m_success == true)
				{
					m_success = false;

					m_walkView.HideFeedbackText();

					m_feedbackTimer = 0.0f;
				}

				m_feedbackTimer -= delta;
				m_stumbleTimer -= delta;

				m_walkView.ActivateDangerZone();
			}

			m_changeTimer += delta;
			m_totalTime += delta;

			UpdateTimerDisplay();
		}

		private void UpdateTimerDisplay()
		{
			// Remaining time, formatted with at least two integer digits: 7.5 s left shows
			// "07.5s".
			float time = m_difficulty.TrainingTime - m_totalTime;

			m_walkView.SetTime(string.Format("{0:00.0}s", time));
		}

		private void TransitionToSafeZone(Vector2 safeZone)
		{
			// Stops any running zone tween so two tweens never write m_safeZone at once.
			TweenUtils.Stop(m_safeZoneTweener);

			// Tweens the stored zone from its current value to the target over ChangeDuration
			// seconds. Each step goes through SetSafeZone, so the view follows the zone directly
			// with no tween of its own.
			m_safeZoneTweener = DG.Tweening.DOTween.To(delegate
			{
				return m_safeZone;
			},
			SetSafeZone, safeZone, m_difficulty.ChangeDuration);
		}

		private void SetSafeZone(Vector2 safeZone)
		{
			m_safeZone = safeZone;

			m_walkView.SetSafeZone(safeZone);
		}

		private Vector2 GetRandomSafeZone()
		{
			// The lower edge is random within SafePosMin..SafePosMax, and a random width is added
			// for the upper edge, clamped to 1. With the defaults, a lower edge of 0.6 and width
			// 0.45 give 0.6..1.0.
			float min = UnityEngine.Random.Range(m_difficulty.SafePosMin, m_difficulty.SafePosMax);
			float max = Mathf.Clamp01(min + UnityEngine.Random.Range(m_difficulty.SafeSizeMin, m_difficulty.SafeSizeMax));

			return new Vector2(min, max);
		}

		private void OnStumbleFinished()
		{
			m_characterController.CharacterView.Trigger(AnimationIdentifiers.k_triggerWalk, m_difficulty.WalkVariant);
		}

		protected override void EndTrainingStateInternal()
		{
			m_walkView.OnWalkRequested -= OnWalkRequested;

			m_characterController.CharacterView.OnStumbleFinished -= OnStumbleFinished;
			m_characterController.CharacterView.Trigger(AnimationIdentifiers.k_triggerIdle);

			SetParallaxSpeed(0.0f);

			m_walkView.DeactivateDangerZone();
		}

		private void AlterPlayerPosition(float delta)
		{
			// Clamping keeps the position on the bar. Taps at 1 and drift at 0 have no further
			// effect.
			m_playerPosition = Mathf.Clamp01(m_playerPosition + delta);

			UpdateView();
		}

		private bool IsPlayerSafe()
		{
			// Safety uses the indicator position the view is showing, which trails
			// m_playerPosition while its 0.5 s tween runs.
			return m_safeZone.Contains(m_walkView.GetPlayerPosition());
		}

		private void UpdateView()
		{
			m_walkView.TransitionToPlayerPosition(m_playerPosition);
		}

		private void SetParallaxSpeed(float speed)
		{
			foreach(var parallax in m_parallaxView)
			{
				parallax.SetSpeed(speed);
			}
		}
	}
}
