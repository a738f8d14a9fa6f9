/*
 * Runs the selfie training round as a three-state machine: Inputting, Snapping and Finished. In
 * Inputting a marker sweeps back and forth along a 0 to 1 track beside randomly placed perfect and
 * middle zones, and the view's selfie request fires the Snap action. Snapping stops the marker,
 * scores its position against the zones, counts the attempt and plays the flash, then after a
 * delay returns to Inputting or, once attempts are used up, moves to Finished. Finished shows the
 * closing selfie with the points as likes and then ends training. Difficulty values come from
 * TrainSelfieData, either passed in or deserialized into the default instance.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.PostProcessing;
using CoreFramework;
using CoreFramework.Json;
using FrameworkOverlay;


namespace JaldaZa
{
	public sealed class TrainSelfieController : TrainingController
	{
		//--------------------------------------------------
		// Constants and variables
		//--------------------------------------------------

		private const float k_timeScore = 1f;
		private const float k_timeZoom = 1.5f;

		private const float k_scaleZoomed = 1.1f;
		private const float k_positionZoomed = -4.5f;

		private const float k_timeUnzoom = 1f;
		private const float k_scaleRegular = 0.5f;
		private const float k_positionRegular = -2f;
		
		//--------------------------------------------------
		
		private TrainSelfieView m_selfieView;

		//--------------------------------------------------

		private Vector2 m_perfectZone = Vector2.zero;
		/// <summary>
		/// Zones are stored as Vector2 with x as the left edge and y as the right edge on the 0 to
		/// 1 track.
		/// </summary>
		private Vector2 m_middleZone = Vector2.zero;
		
		private FSM<TrainSelfieControllerFSM> m_fsm;
		
		/// <summary>
		/// Number of snaps taken so far, whatever their result; compared with Attempts to decide
		/// when to finish.
		/// </summary>
		private int m_currentAttempt;
		
		/// <summary>
		/// Mirrors the indicator's position; it is the tween's start value and the value scored in
		/// Snapping.
		/// </summary>
		private float m_playerPosition;
		private Tweener m_positionTween;
		
		private Coroutine m_coroutine;
		
		/// <summary>
		/// A default instance, so DeserializeDifficulty has an object to fill; SetDifficultyData
		/// replaces it.
		/// </summary>
		private TrainSelfieData m_difficulty = new TrainSelfieData();

		//--------------------------------------------------
		// Methods: constructor
		//--------------------------------------------------

		public TrainSelfieController(LocalDirector localDirector, TrainSelfieView view, Transform backgroundHolder, 
			Transform characterHolder)
			: base(localDirector, view, backgroundHolder, characterHolder)
		{
			m_selfieView = view; 
			
			// Position and zones are still zero here, so the view starts with the marker at the
			// left and both zones empty.
			m_selfieView.SetPlayerPosition(m_playerPosition);
			
			m_selfieView.SetPerfectZone(m_perfectZone);
			m_selfieView.SetMiddleZone(m_middleZone);
			
			m_allowCelebration = false;

			m_background.localScale = Vector3.one * k_scaleZoomed;
			m_background.position = Vector3.zero;
			
			m_characterHolder.localScale = Vector3.one * k_scaleZoomed;
			// The vertical offset scales with the character model, e.g. scale 2 puts the holder at
			// y = -4.5 * 2 = -9.
			m_characterHolder.localPosition = Vector3.up * k_positionZoomed * m_characterModel.m_scale;
			
			m_fsm = new FSM<TrainSelfieControllerFSM>();
			
			// Inputting and Snapping get start and end handlers, Finished only a start handler.
			m_fsm.AddStateBinding(TrainSelfieControllerFSM.State.Inputting, StartInputtingState, null, EndInputtingState);
			m_fsm.AddStateBinding(TrainSelfieControllerFSM.State.Snapping, StartSnappingState, null, EndSnappingState);
			m_fsm.AddStateBinding(TrainSelfieControllerFSM.State.Finished, StartFinishedState);
		}	
		
		public override void Update()
		{
			base.Update();
			
			m_fsm.Update();
		}
		
		//--------------------------------------------------
		// Methods: TrainingController
		//--------------------------------------------------

		public override void OnDispose()
		{
			m_coroutine.Stop();
			
			m_positionTween.Stop();
			
			base.OnDispose();
		}
		
		public override void SetDifficultyData(TrainingDifficultyData difficultyData)
		{
			// If difficultyData is not a TrainSelfieData, the as cast stores null here.
			m_difficulty = difficultyData as TrainSelfieData;
		}

		protected override void DeserializeDifficulty(object jsonData)
		{
			m_difficulty.Deserialize(jsonData);
		}
		
		protected override float GetPerformance()
		{
			// The float cast avoids integer division: 70 points against a target of 100 gives 0.7
			// rather than 0.
			return (float)m_points / m_difficulty.TargetPoints; 
		}
		
		public override void Initialise()
		{
			// m_currentAttempt starts at 0, so this shows, e.g., "0 / 10" before play begins.
			m_selfieView.SetAttempts(m_currentAttempt, m_difficulty.Attempts);
		}
				
		//--------------------------------------------------
		// Methods: TrainingModeState (internal)
		//--------------------------------------------------

		protected override void StartTrainingStateInternal()
		{
			// Post-processing is on only during play; StartFinishedState turns it off again.
			m_selfieView.PostProcessingBehaviour.enabled = true;
			
			m_fsm.Start(TrainSelfieControllerFSM.State.Inputting);
		}

		protected override void UpdateTrainingStateInternal()
		{
			// do nothing
		}
		
		protected override void EndTrainingStateInternal()
		{
			// do nothing
		}
		
		//--------------------------------------------------
		// Methods: FSM
		//--------------------------------------------------
		
		private void StartInputtingState()
		{
			// Fresh zones are rolled at the start of every attempt, before the marker is launched.
			ChangeZones();
			
			LaunchPlayer();
			
			m_selfieView.CameraMove();
			
			// Paired with the unsubscribe in EndInputtingState, so selfie taps reach the state
			// machine only while inputting.
			m_selfieView.OnSelfieRequested += OnSelfieRequested;
			
			m_characterController.CharacterView.Trigger(AnimationIdentifiers.k_triggerIdle);
		}

		private void LaunchPlayer()
		{
			StopPlayer(true);
			
			// Tweens from the reset position 0 to 1 in TravelTime seconds; loops of -1 with Yoyo
			// repeat forever, so the marker keeps sweeping right and back until stopped.
			m_positionTween = DOTween.To(() => m_playerPosition, SetPlayerPosition, 1f, m_difficulty.TravelTime)
				.SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
		}

		private void StopPlayer(bool reset = false)
		{
			if(reset)
			{
				SetPlayerPosition(0f);
			}
			
			m_positionTween.Stop();
		}
		
		/// <summary>
		/// Writes both the field and the view so the scored position always matches what the player
		/// sees.
		/// </summary>
		private void SetPlayerPosition(float position)
		{
			m_playerPosition = position;
			m_selfieView.SetPlayerPosition(position);
		}

		private void OnSelfieRequested()
		{
			m_fsm.ExecuteAction(TrainSelfieControllerFSM.Action.Snap);
		}

		/// <summary>
		/// Example: size 0.08 and start 0.5 give a perfect zone of 0.5 to 0.58; with MiddleScale 3
		/// the offset is (0.24 - 0.08) * 0.5 = 0.08, so the middle zone is 0.42 to 0.66, three
		/// times as wide and centred on the perfect one. Clamp01 keeps both zones on the track and
		/// can shorten them near the ends.
		/// </summary>
		private void ChangeZones()
		{
			var zoneSize = Random.Range(m_difficulty.SizeMin, m_difficulty.SizeMax);
			
			m_perfectZone.x = Random.Range(m_difficulty.PosMin, m_difficulty.PosMax);
			m_perfectZone.y = Mathf.Clamp01(m_perfectZone.x + zoneSize);
			
			m_selfieView.SetPerfectZone(m_perfectZone);
		
			var middleOffsetPercent = (zoneSize * m_difficulty.MiddleScale - zoneSize) * 0.5f;
			
			m_middleZone.x = Mathf.Clamp01(m_perfectZone.x - middleOffsetPercent);
			m_middleZone.y = Mathf.Clamp01(m_perfectZone.y + middleOffsetPercent);

			m_selfieView.SetMiddleZone(m_middleZone);
		}

		private void EndInputtingState()
		{
			m_selfieView.OnSelfieRequested -= OnSelfieRequested;
		}

		private void StartSnappingState()
		{
			StopPlayer();
			
			m_selfieView.CameraIdle();
			
			var success = false;
			
			// Perfect is checked first, so a position inside both zones earns only the perfect
			// points.
			if(m_perfectZone.Contains(m_playerPosition))
			{
				m_points += m_difficulty.PerfectPoints;
				
				m_selfieView.SetFeedbackText("Train_SelfiePerfect");
				
				success = true;
			}
			else if(m_middleZone.Contains(m_playerPosition))
			{
				m_points += m_difficulty.MiddlePoints;
					
				m_selfieView.SetFeedbackText("Train_SelfieMiddle");
				
				success = true;
			}
			else
			{
				m_selfieView.SetFeedbackText("Train_SelfieFail");
			}

			// The attempt counts whether or not it scored.
			m_currentAttempt++;
			
			m_selfieView.SetAttempts(m_currentAttempt, m_difficulty.Attempts);

			m_characterController.CharacterView.SetAnimationSuccess(success);
			m_characterController.CharacterView.Trigger(AnimationIdentifiers.k_triggerSnap);
			
			m_audioService.PlaySFX(AudioIdentifiers.k_sfxCameraFlash);
			
			m_selfieView.ShowFeedbackText(string.Empty);
			
			// The score display updates only when the flash fade finishes, and the next state is
			// chosen k_timeScore seconds after that.
			m_selfieView.TriggerFlash(() =>
				{
					UpdateScore();
					
					m_coroutine = GlobalDirector.WaitFor(k_timeScore, () =>
						{
							m_selfieView.HideFeedbackText();
							
							// Example: with 10 attempts, after the tenth snap m_currentAttempt is
							// 10, which is not below 10, so Finish is chosen.
							m_fsm.ExecuteAction(m_currentAttempt < m_difficulty.Attempts ?
								TrainSelfieControllerFSM.Action.Input :
								TrainSelfieControllerFSM.Action.Finish);
						});
				});
		}

		private void UpdateScore()
		{
			m_selfieView.SetScore(m_points, k_timeScore);
		}
		
		private void EndSnappingState()
		{
			// do nothing
		}
		
		private void StartFinishedState()
		{
			m_selfieView.PostProcessingBehaviour.enabled = false;
			
			m_selfieView.CameraIdle();
			m_selfieView.SetStateSelfie();
			
			// Success means at least 60 percent of the target, e.g. 60 of 100 points.
			var success = GetPerformance() >= 0.6f;
			
			m_characterController.CharacterView.SetAnimationSuccess(success);
			m_characterController.CharacterView.Trigger(AnimationIdentifiers.k_triggerSnap);
			
			// The head's height is divided by the model scale, floored at 1 so small models do not
			// enlarge it: head y 3 with scale 2 gives 1.5, with scale 0.5 it stays 3.
			var offset = 
				m_characterController.CharacterView.CharacterHead.localPosition.y / 
					Mathf.Max(m_characterController.CharacterModel.m_scale, 1f);
			
		    m_characterHolder.localPosition = m_characterHolder.localPosition + Vector3.up * offset;
			
			// Training finishes only when the view's closing selfie sequence completes.
			m_selfieView.StartSelfie(m_points, () => FinishTraining());
		}
		
		//--------------------------------------------------
		// Classes: FSM
		//--------------------------------------------------
		
		private sealed class TrainSelfieControllerFSM : FSMData
		{
			public enum State
			{
				Inputting = 0,
				Snapping = 1,
				Finished = 2
			}

			public enum Action
			{
				Input = 0,
				Snap = 1,
				Finish = 2
			}

			/// <summary>
			/// Snap is used only while Inputting, Input and Finish only while Snapping, so the two
			/// states alternate and Finished is entered from Snapping.
			/// </summary>
			public TrainSelfieControllerFSM()
			{
				this.AddTransitionInfo(Action.Input, State.Snapping, State.Inputting);
				this.AddTransitionInfo(Action.Snap, State.Inputting, State.Snapping);
				this.AddTransitionInfo(Action.Finish, State.Snapping, State.Finished);
			}

		} // class TrainSelfieControllerFSM
	} // class TrainSelfieController
} // namespace JaldaZa
