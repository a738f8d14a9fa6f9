/*
 * Presents the selfie training screen: a track with perfect and middle bands and a player
 * indicator placed by anchors in 0 to 1, an attempts counter, a camera animator, a flash overlay
 * and a closing framed photo with a likes counter. OnSelfiePressed raises OnSelfieRequested for
 * the controller. StartSelfie builds the closing sequence: it flashes, tilts and fades in the
 * frame, counts likes up to the score, waits, and then invokes the caller's callback.
 * OnDestroyInternal stops the tweens and the coroutine field.
 */
using System.Collections.Generic;
using CoreFramework;
using FrameworkOverlay;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;
using DG.Tweening;
using System;

namespace JaldaZa
{
	public sealed class TrainSelfieView : TrainingView
	{
		//--------------------------------------------------
		// Constants and variables
		//--------------------------------------------------

		private const string k_triggerIdle = "Idle";
		private const string k_triggerMove = "Move";
		
		private const string k_stateSelfie = "selfie";
		
		//--------------------------------------------------
		
		[SerializeField] protected PostProcessingBehaviour m_postProcessingBehaviour;
		
		[Space]
		[SerializeField] private RectTransform m_perfectZone;
		[SerializeField] private RectTransform m_middleZone;
		[SerializeField] private RectTransform m_playerIndicator;
		[SerializeField] private TextMeshProUGUI m_attemptsText;
		
		[Space]
		[SerializeField] private CanvasGroup m_frameHolder;
		[SerializeField] private RectTransform m_frame;
		[SerializeField] private TextMeshProUGUI m_likesText;
		
		[Space] 
		[SerializeField] private CanvasGroup m_flashGroup;

		[SerializeField] private Animator m_cameraAnimator;

		/// <summary>
		/// Tilt angles in degrees for the closing frame, one picked at random; none is zero, so the
		/// frame always ends tilted.
		/// </summary>
		private readonly List<float> k_frameRotations = new List<float>
		{
			-15f, -10f, 10f, 15f
		};
		
		//--------------------------------------------------
		
		private Sequence m_selfieTween;
		
		private Tweener m_flashTween;
		
		private Coroutine m_coroutine;

		//--------------------------------------------------
		// Requests
		//--------------------------------------------------
		
		public event Action OnSelfieRequested; 
		
		//--------------------------------------------------
		// Properties
		//--------------------------------------------------
		
		public PostProcessingBehaviour PostProcessingBehaviour
		{
			get
			{
				return m_postProcessingBehaviour;
			}
		}

		//--------------------------------------------------
		// Methods: MonoBehaviour
		//--------------------------------------------------
		
		private void Awake()
		{
			// Flash and frame start invisible, and the frame holder stays inactive until
			// StartSelfie.
			m_flashGroup.alpha = 0f;

			m_frameHolder.alpha = 0f;
			m_frameHolder.gameObject.SetActive(false);
		}
			
		//--------------------------------------------------
		// Methods: Views
		//--------------------------------------------------
		
		protected override void OnDestroyInternal()
		{
			m_flashTween.Stop();
			m_selfieTween.Stop();
			
			m_coroutine.Stop();
		}

		public void OnSelfiePressed()
		{
			OnSelfieRequested.SafeInvoke();
		}

		public void SetStateSelfie()
		{
			m_stateComponent.SafeState(k_stateSelfie);
		}

		public void CameraMove()
		{
			m_cameraAnimator.SetTrigger(k_triggerMove);
		}

		public void CameraIdle()
		{
			m_cameraAnimator.SetTrigger(k_triggerIdle);
		}

		public void TriggerFlash(TweenCallback callback = null)
		{
			m_flashGroup.alpha = 1f;
			
			// Alpha is forced to one, then faded to zero over one second; the callback runs when
			// the fade completes.
			m_flashTween = m_flashGroup.DOFade(0f, 1f).OnComplete(callback);
		}

		public void StartSelfie(int likes, TweenCallback callback)
		{
			m_frameHolder.alpha = 0f;
			m_frameHolder.gameObject.SetActive(true);

			// The rotation is reset so the tilt always starts from upright.
			m_frame.rotation = Quaternion.identity;
			
			m_likesText.SafeText("0");
			
			m_selfieTween.Stop();
			
			m_selfieTween = DOTween.Sequence();
			
			// Timeline: the flash starts at 0 s, the tilt and fade-in run from 1 s to 2 s, the
			// likes count runs from 2 s to 3 s, and the interval holds until 4 s before the
			// callback.
			m_selfieTween.AppendCallback(() => TriggerFlash());
			
			m_selfieTween.Insert(1f, m_frame.DORotate(Vector3.forward * k_frameRotations.GetRandom(), 1f));
			m_selfieTween.Insert(1f, m_frameHolder.DOFade(1f, 1f));
			
			m_selfieTween.Append(m_likesText.DOCount(likes, 1f));
			
			m_selfieTween.AppendInterval(1f);
			
			m_selfieTween.OnComplete(callback);
			
			m_selfieTween.Play();
		}
		
		public void SetAttempts(int attempt, int maxAttempts)
		{
			// Example: attempt 3 of 10 shows "3 / 10".
			m_attemptsText.SafeText("{0} / {1}", attempt, maxAttempts);
		}
		
		public void SetPerfectZone(Vector2 perfectZone)
		{
			// x of the zone vector becomes the left anchor and y the right one, so the band spans
			// exactly that stretch of the track.
			m_perfectZone.anchorMin = new Vector2(perfectZone.x, m_perfectZone.anchorMin.y);
			m_perfectZone.anchorMax = new Vector2(perfectZone.y, m_perfectZone.anchorMax.y);
		}
		
		public void SetMiddleZone(Vector2 middleZone)
		{
			m_middleZone.anchorMin = new Vector2(middleZone.x, m_middleZone.anchorMin.y);
			m_middleZone.anchorMax = new Vector2(middleZone.y, m_middleZone.anchorMax.y);
		}

		public void SetPlayerPosition(float percent)
		{
			m_playerIndicator.anchorMin = new Vector2(percent, m_playerIndicator.anchorMin.y);
			// Left and right anchors move together, so the indicator marks the one point at percent.
			m_playerIndicator.anchorMax = new Vector2(percent, m_playerIndicator.anchorMax.y);
		}
		
	} // class TrainSelfieView
} // namespace JaldaZa
