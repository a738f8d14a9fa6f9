/*
 * Runs a pose minigame in which the player taps whichever button is highlighted. A correct tap
 * moves a progress position toward 1, a wrong tap moves it back, and reaching 1 plays a zoomed
 * pose and scores a point. A nested FSM moves between Inputting, Posing, Mistaking and Finished,
 * and Update must be called every frame to drive it. Initialise must run before the FSM starts so
 * the button pool exists, and the highlight also jumps to another button on a random timer. The
 * round ends when the training time runs out or the target number of poses is reached.
 */
using System.Collections.Generic;
using CoreFramework;
using DG.Tweening;
using FrameworkOverlay;
using UnityEngine;

namespace JaldaZa
{
	public sealed class TrainPoseController : TrainingController
	{
		/// <summary>
		/// Each transition reads as action, from-state, to-state. Finish is registered only from
		/// Inputting and Posing, so a timeout during Mistaking is acted on after it returns to
		/// Inputting.
		/// </summary>
		private sealed class TrainPoseControllerFSM : FSMData
		{
			public enum Action
			{
				Input,
				Pose,
				Mistake,
				Finish
			}

			public enum State
			{
				Inputting,
				Posing,
				Mistaking,
				Finished
			}

			public TrainPoseControllerFSM()
			{
				this.AddTransitionInfo<Action, State>(Action.Input, State.Posing, State.Inputting);
				this.AddTransitionInfo<Action, State>(Action.Input, State.Mistaking, State.Inputting);
				this.AddTransitionInfo<Action, State>(Action.Pose, State.Inputting, State.Posing);
				this.AddTransitionInfo<Action, State>(Action.Mistake, State.Inputting, State.Mistaking);
				this.AddTransitionInfo<Action, State>(Action.Finish, State.Inputting, State.Finished);
				this.AddTransitionInfo<Action, State>(Action.Finish, State.Posing, State.Finished);
			}
		}

		/// <summary>
		/// Keeps the background 0.15 units above the character holder in both the normal and the
		/// pose layout.
		/// </summary>
		private readonly Vector3 k_backgroundOffset = Vector3.up * 0.15f;

		private readonly Vector3 k_positionNormal = Vector3.down * 0.5f;
		private readonly Vector3 k_scaleNormal = Vector3.one;

		private readonly Vector3 k_characterScale = Vector3.one * 0.5f;

		/// <summary>
		/// In the pose layout the holders drop to y -2.5 while the objects holder scales to 1.4,
		/// which zooms in on the character.
		/// </summary>
		private readonly Vector3 k_positionPose = Vector3.down * 2.5f;
		private readonly Vector3 k_scalePose = Vector3.one * 1.4f;

		private FSM<TrainPoseControllerFSM> m_fsm = null;
		private TrainPoseView m_poseView = null;

		/// <summary>
		/// Starts at -1, which is not in the pool, so the first highlight may pick any button.
		/// </summary>
		private int m_correctButton = -1;
		private List<int> m_buttonIndexes = new List<int>();

		private int m_correctStreak = 0;
		/// <summary>
		/// Progress stays in [0, 1], and a pose fires once it reaches exactly 1.
		/// </summary>
		private float m_playerPosition = 0f;

		private float m_totalTime = 0f;
		/// <summary>
		/// Seconds left before the highlight moves to another button.
		/// </summary>
		private float m_changeTimer = 0f;

		private Sequence m_sequence = null;

		private float m_failTimer = 0f;
		private TrainPoseData m_difficulty = new TrainPoseData();

		private Coroutine m_coroutine = null;

		/// <summary>
		/// Places both holders in the normal layout and binds start, update and end handlers for
		/// each FSM state. The FSM only starts in StartTrainingStateInternal.
		/// </summary>
		public TrainPoseController(LocalDirector localDirector, TrainPoseView view, Transform backgroundHolder, Transform characterHolder) : base(localDirector, view, backgroundHolder, characterHolder)
		{
			m_poseView = view;

			m_poseView.SetPlayerPosition(m_playerPosition);

			m_characterHolder.transform.position = k_positionNormal;
			m_characterHolder.transform.localScale = k_characterScale;
			m_background.transform.position = k_positionNormal + k_backgroundOffset;

			m_fsm = new FSM<TrainPoseControllerFSM>();
			m_fsm.AddStateBinding(TrainPoseControllerFSM.State.Inputting, StartInputtingState, UpdateInputtingState, EndInputtingState);
			m_fsm.AddStateBinding(TrainPoseControllerFSM.State.Posing, StartPosingState, null, EndPosingState);
			m_fsm.AddStateBinding(TrainPoseControllerFSM.State.Mistaking, StartMistakingState, UpdateMistakingState, null);
			m_fsm.AddStateBinding(TrainPoseControllerFSM.State.Finished, StartFinishedState, null, null);
		}

		public override void Update()
		{
			base.Update();
			m_fsm.Update();
		}

		public override void OnDispose()
		{
			// Stops the pending time-up delay and the current camera sequence before the base
			// class disposes.
			m_coroutine.Stop();
			m_sequence.Stop(false);
			base.OnDispose();
		}

		public override void SetDifficultyData(TrainingDifficultyData difficultyData)
		{
			m_difficulty = difficultyData as TrainPoseData;
		}

		protected override void DeserializeDifficulty(object jsonData)
		{
			m_difficulty.Deserialize(jsonData);
		}

		protected override float GetPerformance()
		{
			// The cast to float avoids integer division, so 3 poses of a 5-pose target gives 0.6.
			return (float)m_points / m_difficulty.TargetPoints;
		}

		public override void Initialise()
		{
			m_poseView.SetButtonAmount(m_difficulty.ButtonAmount);
			m_poseView.SetPoseAmount(m_difficulty.TargetPoints);
			UpdateTimerDisplay();

			// Fills the pool with indexes 0 to ButtonAmount - 1; for example, 3 buttons gives {0,
			// 1, 2}.
			for (int i = 0; i < m_difficulty.ButtonAmount; ++i)
			{
				if (m_difficulty.ButtonAmount != i)
				{
					m_buttonIndexes.Add(i);
				}
			}
		}

		protected override void StartTrainingStateInternal()
		{
			m_fsm.Start(TrainPoseControllerFSM.State.Inputting);
		}

		protected override void UpdateTrainingStateInternal()
		{
		}

		protected override void EndTrainingStateInternal()
		{
		}

		private void StartInputtingState()
		{
			// Subscribes to taps only while inputting. EndInputtingState removes the handler, so
			// taps during Posing or Mistaking are ignored.
			ChangeButtonHighlight();
			m_poseView.OnButtonRequested += OnButtonPressed;

			m_characterController.CharacterView.Trigger(AnimationIdentifiers.k_triggerIdle);
		}

		/// <summary>
		/// A correct tap extends the streak and advances progress by ValidTouch. With the default
		/// 0.15, seven taps from 0 reach 1: six give 0.9 and the seventh clamps 1.05 to 1. A wrong
		/// tap goes straight to Mistaking.
		/// </summary>
		private void OnButtonPressed(int buttonIndex)
		{
			if (m_correctButton == buttonIndex)
			{
				++m_correctStreak;

				// Get messy to see these every score
				if (m_correctStreak % 2 == 0)
				{
					m_poseView.HideFeedbackText();
				}
				else if (m_correctStreak % 3 == 0)
				{
					// Even streaks take the first branch, so the success text shows only on odd
					// multiples of 3, such as streaks 3, 9 and 15, while a streak of 6 hides it.
					m_poseView.ShowFeedbackText("Train_PoseSuccess");
				}
				
				m_audioService.PlaySFX(AudioIdentifiers.k_sfxMinigamePoseCorrect);
				m_poseView.ShowCorrectTap(buttonIndex);
				AlterPlayerPosition(m_difficulty.ValidTouch);

				// Clamp01 returns exactly 1 once the sum reaches or passes 1, so the equality test
				// holds after the final tap.
				if (m_playerPosition == 1f)
				{
					// The streak resets on each pose, so the feedback timing starts over with the
					// next run.
					m_correctStreak = 0;
					m_fsm.ExecuteAction(TrainPoseControllerFSM.Action.Pose);
				}
				else
				{
					ChangeButtonHighlight();
				}
			}
			else
			{
				m_fsm.ExecuteAction(TrainPoseControllerFSM.Action.Mistake);
			}
		}

		private void UpdateInputtingState()
		{
			UpdateTimers(Time.deltaTime);

			// Clamping to TrainingTime keeps the display at 00.0s and lets StartFinishedState
			// recognise a timeout.
			if (m_totalTime >= m_difficulty.TrainingTime)
			{
				m_totalTime = m_difficulty.TrainingTime;
				m_fsm.ExecuteAction(TrainPoseControllerFSM.Action.Finish);
			}
			else if (m_changeTimer <= 0)
			{
				ChangeButtonHighlight();
			}

			m_poseView.SetScore(string.Format("{0}", m_points));
		}

		private void UpdateTimers(float delta)
		{
			m_changeTimer -= delta;
			// Total time is capped at TrainingTime, while the change timer may go negative until
			// ChangeButtonHighlight resets it.
			m_totalTime = Mathf.Min(m_totalTime + delta, m_difficulty.TrainingTime);
			UpdateTimerDisplay();
		}

		private void UpdateTimerDisplay()
		{
			float timeSpare = m_difficulty.TrainingTime - m_totalTime;
			// Shows the remaining seconds with two integer digits and one decimal; for example,
			// 12.34 left becomes "12.3s".
			m_poseView.SetTime(string.Format("{0:00.0}s", timeSpare));
		}

		private void ChangeButtonHighlight()
		{
			// Works on a copy so that removing the current button leaves the stored pool intact,
			// and the highlight moves to a different button whenever others exist.
			List<int> list = new List<int>(m_buttonIndexes);
			list.Remove(m_correctButton);

			m_correctButton = list.GetRandom();
			m_poseView.SetCorrectButton(m_correctButton);
			// With the default data, the next change comes after a random 0.5 to 2 seconds.
			m_changeTimer = UnityEngine.Random.Range(m_difficulty.ChangeIntervalMin, m_difficulty.ChangeIntervalMax);
		}

		private void EndInputtingState()
		{
			m_poseView.OnButtonRequested -= OnButtonPressed;
		}

		/// <summary>
		/// Clears the streak and applies MistakeTouch, default -0.15, with Clamp01 stopping
		/// progress at 0. ShowIncorrectTap is given the highlighted index.
		/// </summary>
		private void StartMistakingState()
		{
			m_failTimer = 0f;
			m_correctStreak = 0;

			m_audioService.PlaySFX(AudioIdentifiers.k_sfxMinigamePoseIncorrect);
			m_poseView.ShowFeedbackText("Train_PoseFail");
			m_characterController.CharacterView.SetAnimationSuccess(false);
			m_characterController.CharacterView.Trigger(AnimationIdentifiers.k_triggerSnap);
			m_poseView.ShowIncorrectTap(m_correctButton);
			AlterPlayerPosition(m_difficulty.MistakeTouch);
		}

		/// <summary>
		/// The game clock keeps running through the 0.5-second penalty. Control then returns to
		/// Inputting, where a new highlight is chosen.
		/// </summary>
		private void UpdateMistakingState()
		{
			UpdateTimers(Time.deltaTime);
			m_failTimer += Time.deltaTime;

			if (m_failTimer >= 0.5f)
			{
				m_failTimer = 0f;
				m_fsm.ExecuteAction(TrainPoseControllerFSM.Action.Input);
			}
		}

		/// <summary>
		/// Scores the pose, resets progress to 0 and zooms into the pose layout over 1 second.
		/// CelebratePose gets two callbacks: the first plays the flash, the feedback text and the
		/// success snap, and the second updates the pose counter and builds the follow-up sequence.
		/// </summary>
		private void StartPosingState()
		{
			m_poseView.ResetButtons();
			++m_points;

			m_playerPosition = 0f;
			m_sequence = DOTween.Sequence();

			m_sequence
				.Append(m_objectsHolder.DOScale(k_scalePose, 1f))
				.Insert(0f, m_characterHolder.DOMove(k_positionPose, 1f))
				.Insert(0f, m_background.DOMove(k_positionPose + k_backgroundOffset, 1f));

			m_sequence.Play();

			m_poseView.CelebratePose(() =>
			{
				m_poseView.TriggerFlash();
				m_poseView.ShowFeedbackText("Train_Pose");
				m_characterController.CharacterView.SetAnimationSuccess(true);
				m_characterController.CharacterView.Trigger(AnimationIdentifiers.k_triggerSnap);
			}, () =>
			{
				m_poseView.SetPoseProgress(m_points);
				// Replaces the zoom-in sequence reference, so OnDispose stops whichever sequence
				// is current.
				m_sequence = DOTween.Sequence();

				TrainPoseControllerFSM.Action nextAction = TrainPoseControllerFSM.Action.Input;
				// Below the target, the camera zooms back out for 1 second and input resumes. At
				// the target, a 1-second pause comes before Finish. The chosen action is captured
				// for OnComplete.
				if (m_points < m_difficulty.TargetPoints)
				{
					m_sequence
						.Append(m_objectsHolder.DOScale(k_scaleNormal, 1f))
						.Insert(0f, m_characterHolder.DOMove(k_positionNormal, 1f))
						.Insert(0f, m_background.DOMove(k_positionNormal + k_backgroundOffset, 1f));
				}
				else
				{
					nextAction = TrainPoseControllerFSM.Action.Finish;
					m_sequence.AppendInterval(1f);
				}

				m_sequence.OnComplete(() =>
				{
					m_poseView.HideFeedbackText();
					m_fsm.ExecuteAction(nextAction);
				});

				m_sequence.Play();
			});
		}

		private void EndPosingState()
		{
		}

		/// <summary>
		/// A timeout shows the time-up banner and waits 2 seconds before FinishTraining, keeping
		/// the coroutine so OnDispose can stop it. Reaching the target finishes at once.
		/// </summary>
		private void StartFinishedState()
		{
			m_poseView.ShowCover(true);
			m_characterController.CharacterView.Trigger(AnimationIdentifiers.k_triggerIdle);

			if (m_totalTime >= m_difficulty.TrainingTime)
			{
				m_poseView.ShowTimeup();
				m_coroutine = GlobalDirector.WaitFor(2f, () =>
				{
					FinishTraining();
				});
			}
			else
			{
				FinishTraining();
			}
		}

		/// <summary>
		/// Clamps into [0, 1] (for example, 0.1 plus -0.15 gives 0), then animates the view to the
		/// new value.
		/// </summary>
		private void AlterPlayerPosition(float delta)
		{
			m_playerPosition = Mathf.Clamp01(m_playerPosition + delta);
			UpdateView();
		}

		private void UpdateView()
		{
			m_poseView.TransitionToPlayerPosition(m_playerPosition);
		}
	}
}
