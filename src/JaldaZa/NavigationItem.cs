/*
 * A previous/next arrow pair with a text label. Pressing an arrow plays the button sound and
 * raises the matching event, and owners show or hide each arrow by toggling its GameObject.
 */
using System;
using DG.Tweening;
using CoreFramework;
using UnityEngine;
using FrameworkOverlay;
using TMPro;

namespace JaldaZa
{
   public sealed class NavigationItem : GameBehaviour
   {
      AudioService m_audioService = null;

      [SerializeField]
      GameObject  m_previousButton = null;

      [SerializeField]
      GameObject  m_nextButton     = null;

      [SerializeField]
      TextMeshProUGUI m_text       = null;

      public event Action OnPreviousRequested;
      public event Action OnNextRequested;

      protected override void Initialise()
      {
         // Every press plays a sound through this service, so presses depend on Initialise having
         // run.
         m_audioService = GlobalDirector.Service<AudioService>();
      }

      public void SafeText(string text)
      {
         m_text.SafeText(text);
      }

      /// <summary>
      /// All show and hide variants end up in ShowPrevious(bool) or ShowNext(bool).
      /// </summary>
      public void HidePrevious()
      {
         ShowPrevious(false);
      }
      public void ShowPrevious()
      {
         ShowPrevious(true);
      }
      public void ShowPrevious(bool show)
      {
         m_previousButton.SafeSetActive(show);       
      }

      public void HideNext()
      {
         ShowNext(false);
      }
      public void ShowNext()
      {
         ShowNext(true);
      }
      public void ShowNext(bool show)
      {
         m_nextButton.SafeSetActive(show);
      }

      public void OnPreviousPressed()
      {
         // The sound plays before listeners run, so it is heard even if a handler switches scenes.
         m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
         OnPreviousRequested.SafeInvoke();
      }

      public void OnNextPressed()
      {
         m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
         OnNextRequested.SafeInvoke();
      }
   }
}
