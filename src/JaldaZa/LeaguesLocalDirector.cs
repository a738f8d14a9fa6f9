/*
 * Starts the league selection scene. Once connected and with localisation loaded, it builds a
 * LeaguesController from the static slot index and outfit-check settings. The first league chosen
 * is then relayed through the static OnLeagueChosen callback.
 */
using CoreFramework;
using FrameworkOverlay;
using UnityEngine;
using System;


namespace JaldaZa
{
   public sealed class LeaguesLocalDirector : LocalDirector
   {
      /// <summary>
      /// These statics are read when the controller is created, so any value must be set before
      /// this scene starts.
      /// </summary>
      public static Action<string>  OnLeagueChosen    = null;
      public static int              s_slotIndex   = 0;
      public static bool             s_allowTouch  = true;
      public static bool             s_checkOutfit = false;

      [SerializeField]
      LeaguesView m_view = null;
      
      LocalisationService      m_localisationService   = null;
      LeaguesController        m_leaguesController     = null;

      protected override void OnRegisteringLocalServices()
      {
         m_localisationService = GlobalDirector.Service<LocalisationService>();
      }

      protected override void StartInitialisedState()
      {
         GlobalDirector.Service<ConnectionService>().CallWhenConnected(()=>
         {
            if(m_localisationService.m_loaded == false)
            {
               // If the language has not loaded yet, the scene start waits for the first
               // OnLanguageChanged.
               m_localisationService.OnLanguageChanged += StartScene;
            }
            else
            {
               StartScene();
            }
         });
      }
      
      void StartScene()
      {
         // Unsubscribing first stops later language changes from building a second controller.
         m_localisationService.OnLanguageChanged -= StartScene; 

         m_leaguesController = new LeaguesController(this, m_view, s_slotIndex, s_checkOutfit);
         m_leaguesController.OnLeagueChosen += OnLeagueSelected;
      }

      void OnLeagueSelected(string leagueID)
      {
         // Only the first choice is relayed, because the handler removes itself before forwarding
         // the ID.
         m_leaguesController.OnLeagueChosen -= OnLeagueSelected; 
         OnLeagueChosen.SafeInvoke(leagueID);
      }
   }
}
