/*
 * Drives the pose-training screen: a bar whose right anchor is tweened to show the player's
 * position, a row of progress markers spawned from a prefab, a fixed list of pose buttons, and
 * flash and time-up overlays. Button presses are turned into a list index and raised through
 * OnButtonRequested, and the listener answers through the Set and Show methods. CelebratePose
 * chains two bar transitions: it hides the bar and interaction groups, moves the bar to full, runs
 * the pose callback, then slides the bar back to zero before fading the groups in and running the
 * end callback. Every tween is kept in a field so OnDestroyInternal can stop it.
 */
using System.Collections.Generic;
using System;
using CoreFramework.Json;
using CoreFramework.UI;
using FrameworkOverlay;
using CoreFramework;
using TMPro;
using UnityEngine;
using DG.Tweening;

namespace JaldaZa
{
	public sealed class TrainPoseView : TrainingView
	{
		//--------------------------------------------------
		// Constants and variables
		//--------------------------------------------------
		
		private const string k_particleCorrect = "Prefabs/Particles/Correct";
		private const string k_particleIncorrect = "Prefabs/Particles/Incorrect";
		
		/// <summary>
		/// State name given to a progress marker once its pose is done.
		/// </summary>
		private const string k_stateComplete = "complete";

		//--------------------------------------------------
		
		[SerializeField] private RectTransform m_playerBar; 
		[SerializeField] private TextMeshProUGUI m_timerText;
		[SerializeField] private GameObject m_sparkles;
		[SerializeField] private GameObject m_cover;

		[SerializeField] private CanvasGroup m_barGroup;
		[SerializeField] private CanvasGroup m_interactionGroup;
		
		[SerializeField] private CanvasGroup m_flashGroup;
		[SerializeField] private CanvasGroup m_timeupGroup;

		[SerializeField] private RectTransform m_progressHolder;
		[SerializeField] private GameObject m_progressPrefab; 

		[SerializeField] private List<PoseButtonView> m_buttons;
		
		//--------------------------------------------------
		// Requests
		//--------------------------------------------------
		
		public event Action<int> OnButtonRequested;
		
		//--------------------------------------------------
		
		private List<StateComponent> m_progressItems = new List<StateComponent>();

		/// <summary>
		/// Reused by CelebratePose, first for the fade-out and then for the fade-in, so only the
		/// latest sequence is held here for OnDestroyInternal.
		/// </summary>
		private Sequence m_poseSequence;

		private Tweener m_playerTweener;
		/// <summary>
		/// Default duration in seconds for the TransitionToPlayerPosition overload that takes no
		/// duration.
		/// </summary>
		private float m_playerTime = 0.5f;

		private Tweener m_flashTween;
		private Tweener m_timeupTween;

		//--------------------------------------------------
		// Methods: MonoBehaviour
		//--------------------------------------------------

		private void Awake()
		{
			m_sparkles.SafeSetActive(false);
		}
		
		//--------------------------------------------------
		// Methods: View
		//--------------------------------------------------
		
		protected override void OnDestroyInternal()
		{
			m_poseSequence.Stop();
			
			m_playerTweener.Stop();
			
			m_flashTween.Stop();
			m_timeupTween.Stop();
		}

		/// <summary>
		/// The order is fixed by nested callbacks: the pose callback runs only after the bar
		/// reaches 1, and the end callback only after the bar has taken two seconds to return to 0
		/// and the groups have been told to fade back in.
		/// </summary>
		public void CelebratePose(Action poseCallback, Action endCallback)
		{
			m_poseSequence = DOTween.Sequence();
			
			m_poseSequence.Append(m_barGroup.DOFade(0f, 0.5f));
			// Inserted at time 0 so both groups fade together in half a second rather than one
			// after the other.
			m_poseSequence.Insert(0f, m_interactionGroup.DOFade(0f, 0.5f));
			
			m_poseSequence.Play();
			
			m_sparkles.SafeSetActive(true);
			
			TransitionToPlayerPosition(1f, () =>
				{
					poseCallback.SafeInvoke();
					
					// Uses the explicit two-second duration instead of m_playerTime for the return
					// slide.
					TransitionToPlayerPosition(0f, 2f, () =>
						{
							m_poseSequence = DOTween.Sequence();
							
							m_poseSequence.Append(m_barGroup.DOFade(1f, 1f));
							m_poseSequence.Insert(0f, m_interactionGroup.DOFade(1f, 1f));
							
							m_poseSequence.Play();
							
							m_sparkles.SafeSetActive(false);
							
							endCallback.SafeInvoke();
						});					
				});
		}
		
		/// <summary>
		/// If buttonView is not found in m_buttons, index stays 0 and the press is reported as the
		/// first button.
		/// </summary>
		public void OnButtonPressed(PoseButtonView buttonView)
		{			
			var index = 0;
			
			for(var i = 0; i < m_buttons.Count; i++)
			{
				if(buttonView == m_buttons[i])
				{
					index = i;
					break;
				}
			}
			
			OnButtonRequested.SafeInvoke(index);
		}

		/// <summary>
		/// Markers are appended to m_progressItems, so calling this twice adds more markers instead
		/// of replacing them.
		/// </summary>
		public void SetPoseAmount(int amount)
		{
			for(var i = 0; i < amount; i++)
			{
				var gameObj = Instantiate(m_progressPrefab, m_progressHolder, false);
				var state = gameObj.GetComponent<StateComponent>();
				
				m_progressItems.Add(state);
			}
		}
		
		/// <summary>
		/// Marks markers 0 to progress-1 as complete and leaves the rest unchanged; progress larger
		/// than the number of markers created by SetPoseAmount indexes past the list and throws.
		/// </summary>
		public void SetPoseProgress(int progress)
		{
			for(var i = 0; i < progress; i++)
			{
				m_progressItems[i].SetState(k_stateComplete);
			}
		}

		/// <summary>
		/// Example: amount 3 with five buttons activates buttons 0 to 2 and hides 3 and 4.
		/// </summary>
		public void SetButtonAmount(int amount)
		{
			for(var i = 0; i < m_buttons.Count; i++)
			{
				m_buttons[i].gameObject.SetActive(i < amount);
			}
		}
		
		public void ResetButtons()
		{
			foreach(var button in m_buttons)
			{
				button.SetStateNone();
			}
		}
		
		/// <summary>
		/// Every button is cleared first, so at most one ends highlighted; an index outside the
		/// list leaves all of them cleared.
		/// </summary>
		public void SetCorrectButton(int index)
		{
			for(var i = 0; i < m_buttons.Count; i++)
			{
				m_buttons[i].SetStateNone();

				if(index == i)
				{
					m_buttons[i].SetStateHighlighted();
				}				
			}
		}
		
		public void TriggerFlash()
		{
			// The old fade is stopped and alpha forced to one before fading, so a flash restarted
			// mid-fade begins from full again.
			m_flashTween.Stop();
			// The old fade is stopped and alpha forced to one before fading, so a flash restarted
			// mid-fade begins from full again.
			m_flashGroup.alpha = 1f;
			
			m_flashTween = m_flashGroup.DOFade(0f, 1f);
		}

		public void ShowTimeup()
		{			
			// Fades the time-up group to fully visible over one second.
			m_timeupTween = m_timeupGroup.DOFade(1f, 1f);
		}

		public void ShowCorrectTap(int index)
		{
			// The particle object is created under the button's transform, so it appears at that
			// button.
			ResourceUtils.LoadAndInstantiateGameObject(k_particleCorrect, m_buttons[index].transform);
		}

		public void ShowIncorrectTap(int index)
		{
			ResourceUtils.LoadAndInstantiateGameObject(k_particleIncorrect, m_buttons[index].transform);
			
			// After a wrong tap every button is set to the wrong state, including the one tapped.
			for(var i = 0; i < m_buttons.Count; i++)
			{
				m_buttons[i].SetStateWrong();
			}
		}
		
		public void ShowCover(bool show)
		{
			m_cover.SafeSetActive(show);
		}

		public void SetTime(string time)
		{
			m_timerText.SafeText(time);
		}

		/// <summary>
		/// Only the x of anchorMax changes, so the bar's right edge jumps to percent of its parent
		/// while y is kept.
		/// </summary>
		public void SetPlayerPosition(float percent)
		{
			m_playerBar.anchorMax = new Vector2(percent, m_playerBar.anchorMax.y);
		}
		
		public void TransitionToPlayerPosition(float percent, TweenCallback callback = null)
		{
			TransitionToPlayerPosition(percent, m_playerTime, callback);
		}

		public void TransitionToPlayerPosition(float percent, float duration, TweenCallback callback = null)
		{
			m_playerTweener.Stop();
			
			// Stopping the previous tweener first keeps two tweens from driving anchorMax at once;
			// the callback is attached with OnComplete.
			m_playerTweener = m_playerBar.DOAnchorMax(new Vector2(percent, m_playerBar.anchorMax.y), duration).OnComplete(callback);
		}
	}
}
