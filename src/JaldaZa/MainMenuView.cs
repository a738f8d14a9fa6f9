/*
 * A view for the main menu that holds no logic. Each press method raises a matching event that the
 * controller subscribes to, and each Show method toggles a button's GameObject. It exposes the
 * character view and colour modifier so the controller can tint the character when the colour
 * changes.
 */
using DG.Tweening;
using CoreFramework;
using UnityEngine;
using UnityEngine.UI;
using System;
using FrameworkOverlay;

namespace JaldaZa
{
   public sealed class MainMenuView : SceneFSMView
   {
      [SerializeField]
      GameObject     m_crossPromoHolder   = null;

      [SerializeField]
      GameObject     m_trophyButton       = null;

      [SerializeField]
      GameObject     m_toyboxButton       = null;

      [SerializeField]
      GameObject     m_shopButton         = null;

      [SerializeField]
      GameObject     m_settingsButton     = null;

      [SerializeField]
      CharacterView  m_characterView      = null;

      [SerializeField]
      ColourModifier m_colourModifier     = null;

      public CharacterView    CharacterView  => m_characterView;
      public ColourModifier   ColourModifier => m_colourModifier;

      public event Action  OnCharacterRequested;
      public event Action  OnTrophiesRequested;
      public event Action  OnToyboxRequested;
      public event Action  OnShopRequested;
      public event Action  OnSettingsRequested;
      public event Action  OnSpinRequested;

      public void ShowShop(bool show)
      {
         m_shopButton.SafeSetActive(show);
      }

      public void ShowTrophies(bool show)
      {
         m_trophyButton.SafeSetActive(show);
      }

      public void ShowToybox(bool show)
      {
         m_toyboxButton.SafeSetActive(show);
      }

      public void ShowSettings(bool show)
      {
         m_settingsButton.SafeSetActive(show);
      }

      /// <summary>
      /// The controller attaches these listeners only after game progress connects, so a press
      /// before that reaches no handler.
      /// </summary>
      public void OnCharacterPressed()
      {
         OnCharacterRequested.SafeInvoke();
      }

      public void OnToyboxPressed()
      {
         OnToyboxRequested.SafeInvoke();
      }

      public void OnShopPressed()
      {
         OnShopRequested.SafeInvoke();
      }

      public void OnSettingsPressed()
      {
         OnSettingsRequested.SafeInvoke();
      }

      public void OnTrophiesPressed()
      {
         OnTrophiesRequested.SafeInvoke();
      }

      /// <summary>
      /// The controller listens for spin requests only while in its Back state.
      /// </summary>
      public void OnSpinPressed()
      {
         OnSpinRequested.SafeInvoke();
      }

      public void ShowCrossPromo(bool show)
      {
         m_crossPromoHolder.SafeSetActive(show);
      }

      public void TriggerCharacterAnimation(string trigger)
      {
         // The success flag is set before the trigger fires, in that order.
         m_characterView.SetAnimationSuccess(true);
         m_characterView.Trigger(trigger);
      }
   }
}
