/*
 * Starts the main menu by constructing a MainMenuController with this director and the serialised
 * view once initialisation completes, without storing the instance.
 */
using CoreFramework;
using FrameworkOverlay;
using UnityEngine;


namespace JaldaZa
{
   public sealed class MainMenuLocalDirector : LocalDirector
   {
      [SerializeField]
      MainMenuView m_mainMenuView = null;

      protected override void OnRegisteringLocalServices()
      {
      }

      protected override void StartInitialisedState()
      {
         new MainMenuController(this, m_mainMenuView);
      }
   }
}
