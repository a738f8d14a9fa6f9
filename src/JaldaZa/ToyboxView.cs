/*
 * Scene view whose UI button callbacks each raise one matching event. It exposes its holders and
 * canvas groups to whatever controls it, so every reaction to a press is decided by the
 * subscribers. GetScreenshotRect turns the on-screen screenshot frame into a pixel rectangle.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using FrameworkOverlay;
using CoreFramework;

namespace JaldaZa
{
    public sealed class ToyboxView : SceneFSMView
    {
        [SerializeField] Transform m_objectsHolder;
        [SerializeField] Transform m_playerHolder;
        [SerializeField] Transform m_backdropHolder;
        [SerializeField] RectTransform m_frameHolder;
        [SerializeField] Canvas m_canvas;
        [SerializeField] CanvasGroup m_swapGroup;
        [SerializeField] CanvasGroup m_farGroup;
        [SerializeField] CanvasGroup m_closeGroup;
        [SerializeField] NavigationItem m_navigationItem;
        [SerializeField] RectTransform m_screenshotHolder;

        public event Action OnShareRequested;
        public event Action OnSnapRequested;
        public event Action OnFrameRequested;
        public event Action OnFarRequested;
        public event Action OnCloseRequested;
        public event Action OnHairRequested;
        public event Action OnOutfitRequested;
        public event Action OnBackdropRequested;
        public event Action OnIdleRequested;
        public event Action OnWalkRequested;
        public event Action OnPoseRequested;
        public event Action OnSmileRequested;
        public event Action OnSillyRequested;
        public event Action OnSeriousRequested;

        /// <summary>
        /// The canvas groups are exposed rather than toggled here, so fading or locking these
        /// panels is left to the controller.
        /// </summary>
        public CanvasGroup SwapGroup { get { return m_swapGroup; } }
        public CanvasGroup FarGroup { get { return m_farGroup; } }
        public CanvasGroup CloseGroup { get { return m_closeGroup; } }
        public Transform ObjectsHolder { get { return m_objectsHolder; } }
        public Transform PlayerHolder { get { return m_playerHolder; } }
        public Transform BackdropHolder { get { return m_backdropHolder; } }
        public RectTransform FrameHolder { get { return m_frameHolder; } }
        public NavigationItem NavigationItem { get { return m_navigationItem; } }

        /// <summary>
        /// Multiplies the holder's canvas-unit size by the canvas scale factor and treats its
        /// position as the centre. It therefore relies on a centred pivot and on the position being
        /// in screen pixels. Example: a 400 by 300 holder at scale 2, centred at (540, 960), gives
        /// a size of 800 by 600 and an origin of (140, 660).
        /// </summary>
        public Rect GetScreenshotRect()
        {
            Vector2 screenshotSize = m_screenshotHolder.rect.size * m_canvas.scaleFactor;
            Vector2 screenshotPosition = m_screenshotHolder.position;
            // Subtracting half the size moves the point from the centre to the corner that the
            // Rect constructor takes as its position.
            screenshotPosition -= screenshotSize * 0.5f;
            return new Rect(screenshotPosition, screenshotSize);
        }

        /// <summary>
        /// Each On…Pressed method below is a button target with no logic of its own.
        /// </summary>
        public void OnHairPressed()
        {
            OnHairRequested.SafeInvoke();
        }

        public void OnOutfitPressed()
        {
            OnOutfitRequested.SafeInvoke();
        }

        public void OnFramePressed()
        {
            OnFrameRequested.SafeInvoke();
        }

        public void OnBackdropPressed()
        {
            OnBackdropRequested.SafeInvoke();
        }

        public void OnClosePressed()
        {
            OnCloseRequested.SafeInvoke();
        }

        public void OnFarPressed()
        {
            OnFarRequested.SafeInvoke();
        }

        public void OnIdlePressed()
        {
            OnIdleRequested.SafeInvoke();
        }

        public void OnWalkPressed()
        {
            OnWalkRequested.SafeInvoke();
        }

        public void OnPosePressed()
        {
            OnPoseRequested.SafeInvoke();
        }

        public void OnSmilePressed()
        {
            OnSmileRequested.SafeInvoke();
        }

        public void OnSeriousPressed()
        {
            OnSeriousRequested.SafeInvoke();
        }

        public void OnSillyPressed()
        {
            OnSillyRequested.SafeInvoke();
        }

        public void OnSnapPressed()
        {
            OnSnapRequested.SafeInvoke();
        }

        public void OnSharePressed()
        {
            OnShareRequested.SafeInvoke();
        }
    }
}
