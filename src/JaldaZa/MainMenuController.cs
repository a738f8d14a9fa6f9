/*
 * Runs the main menu as a state machine. The constructor starts the menu music, shows the banner
 * ad and registers the state callbacks. Once game progress is connected, it wires the view's
 * buttons, shows the tutorial-gated buttons and executes the first action. That action is Back,
 * for the daily spin, when the tutorial is done and enough hours have passed since LogDate, and
 * Next otherwise. Init may show a news message before moving on, and Idle arms a 15-second timer
 * that fires the Attract action. In Back the player can spin or bypass, and both of those stamp
 * LogDate with the current time.
 */
using DG.Tweening;
using System;
using CoreFramework;
using FrameworkOverlay;
using System.Collections.Generic;
using UnityEngine;

namespace JaldaZa
{
   public sealed class MainMenuController : SceneFSMController
   {
      const string k_actionNext   = "Next";
      const string k_actionIdle   = "Idle";
      const string k_actionBack   = "Back";
      const string k_actionBypass = "Bypass";
      const string k_actionAttract = "Attract";
      
      const string k_stateInit   = "Init"; 
      const string k_stateIdle   = "Idle"; 
      const string k_stateAttract = "Attract";
      const string k_stateBack   = "Back"; 

      /// <summary>
      /// Static, so the first pass through TransitionToIdle in a run sends Next. Every later pass,
      /// including after the menu scene is reloaded, sends Idle.
      /// </summary>
      static bool s_playedIntro = false;

      UserMessageService      m_userMessageService  = null;
      GameSettingsService     m_settingsService     = null;
      GameProgressService     m_gameProgressService = null;
      TutorialService         m_tutorialService     = null;

      MainMenuView            m_mainMenuView        = null;
      Tweener                 m_revealTween         = null;
      Coroutine               m_coroutine           = null;

      public MainMenuController(LocalDirector localDirector, MainMenuView mainView) : base(localDirector, mainView, string.Empty)
      {
         m_mainMenuView = mainView;
         m_mainMenuView.ColourModifier.OnColourChanged += OnColourChanged;
         
         m_audioService.PlayMusic(AudioIdentifiers.k_musicMenu, true);

         m_userMessageService  = GlobalDirector.Service<UserMessageService>();
         m_settingsService     = GlobalDirector.Service<GameSettingsService>();
         m_gameProgressService = GlobalDirector.Service<GameProgressService>();
         m_tutorialService     = GlobalDirector.Service<TutorialService>();

         AdService adService   = GlobalDirector.Service<AdService>();
         adService.ShowBanner();


         m_fsm.RegisterStateCallback(k_stateInit, EnterStateInit); 
         m_fsm.RegisterStateCallback(k_stateIdle, EnterStateIdle, null, ExitStateIdle); 
         m_fsm.RegisterStateCallback(k_stateBack, EnterStateBack, null, ExitStateBack); 
         m_fsm.RegisterStateCallback(k_stateAttract, EnterStateAttract, null, ExitStateAttract); 

         
         // The buttons are wired and the first action is chosen only after progress data is
         // available, because both read tutorial and LogDate state.
         m_gameProgressService.CallWhenConnected(()=>
         {
            m_mainMenuView.OnCharacterRequested   += OnCharacterRequested;
            m_mainMenuView.OnTrophiesRequested    += OnTrophiesRequested;
            m_mainMenuView.OnToyboxRequested      += OnToyboxRequested;
            m_mainMenuView.OnShopRequested        += OnShopRequested;
            m_mainMenuView.OnSettingsRequested    += OnSettingsRequested;

            bool tutorialComplete = m_tutorialService.IsTutorialComplete();

            m_mainMenuView.ShowTrophies(tutorialComplete);
            m_mainMenuView.ShowToybox(tutorialComplete);
            m_mainMenuView.ShowShop(tutorialComplete);
            m_mainMenuView.ShowSettings(tutorialComplete);
            m_mainMenuView.ShowCrossPromo(tutorialComplete);

            // MinValue means LogDate was never set. Stamping it now means a new player waits a
            // full reward interval before the spin is offered.
            if(m_gameProgressService.LogDate == DateTime.MinValue)
            {
               m_gameProgressService.LogDate = DateTime.Now;
               m_gameProgressService.RequestSave();
            }
            // For example, with m_dailyRewardHours of 24 and a LogDate 25 hours old, 25h >= 24h,
            // so the spin path is taken.
            if(tutorialComplete == true && DateTime.Now - m_gameProgressService.LogDate >= TimeSpan.FromHours(m_settingsService.m_dailyRewardHours))
            {
               m_fsm.ExecuteAction(k_actionBack);
            }
            else
            {
               m_fsm.ExecuteAction(k_actionNext);
            }
         });
      }

      public override void Update()
      {
         m_fsm.Update();  
      }

      public override void OnDispose()
      {   
         m_mainMenuView.OnCharacterRequested   -= OnCharacterRequested;
         m_mainMenuView.OnTrophiesRequested    -= OnTrophiesRequested;
         m_mainMenuView.OnToyboxRequested      -= OnToyboxRequested;
         m_mainMenuView.OnShopRequested        -= OnShopRequested;
         m_mainMenuView.OnSettingsRequested    -= OnSettingsRequested;
         m_mainMenuView.ColourModifier.OnColourChanged -= OnColourChanged;

         // Stopping the timer keeps a pending Attract action from reaching the state machine after
         // disposal.
         m_coroutine.Stop();
         m_revealTween.Stop(false);
      }

      void EnterStateInit()
      {
         // News is only shown once the tutorial is done. The menu moves on after the message is
         // dismissed.
         if(m_tutorialService.IsTutorialComplete() == true && m_userMessageService.HasNews() == true)
         {
            m_userMessageService.DisplayFirstMessage((amount)=>
            {
               TransitionToIdle();
            });
         }
         else
         {
            TransitionToIdle();
         }
      }

      void TransitionToIdle()
      {
         // Re-applies the current colour so the character's tint matches the view before it goes
         // idle.
         OnColourChanged(m_mainMenuView.ColourModifier.GetCurrentColour());
      
         if(s_playedIntro == false)
         {
            s_playedIntro = true;
            m_fsm.ExecuteAction(k_actionNext);
         }
         else
         {
            m_fsm.ExecuteAction(k_actionIdle);
         }
      }

      void EnterStateIdle()
      {
         if(m_tutorialService.IsTutorialComplete() == true)
         {
            // The attract timer starts only after the menu tutorial callback returns, so it cannot
            // interrupt that tutorial.
            m_tutorialService.ShowMenuTutorial(()=>
            {
               StartAttractTimer();
            });
         }
         else
         {
            StartAttractTimer();
         }
      }

      void StartAttractTimer()
      {
         // Each entry to Idle starts a new 15-second timer, and m_coroutine holds only the latest
         // one.
         m_coroutine = GlobalDirector.WaitFor(15f, ()=>
         {
            m_fsm.ExecuteAction(k_actionAttract); 
         });
      }

      void ExitStateIdle()
      {
      }

      void EnterStateAttract()
      {
         // While in Attract, the back button executes the Idle action. ExitStateAttract removes
         // this handler again.
         RegisterBackButton(OnInterruptAttract);
      }

      void OnInterruptAttract()
      {
         m_fsm.ExecuteAction(k_actionIdle); 
      }

      void ExitStateAttract()
      {
         UnregisterBackButton(OnInterruptAttract);
      }



      void EnterStateBack()
      {
         // The back-button and spin subscriptions made here are removed in ExitStateBack, so both
         // respond only while in Back.
         RegisterBackButton(OnBypassRequested);

         m_mainMenuView.OnSpinRequested += OnSpinRequested;
      }

      void OnBypassRequested()
      {
         // Bypassing also stamps LogDate, so the spin is not offered again until a full interval
         // has passed.
         m_gameProgressService.LogDate = DateTime.Now;
         m_gameProgressService.RequestSave();
         m_fsm.ExecuteAction(k_actionBypass);
      }

      void OnSpinRequested()
      {
         m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
         m_gameProgressService.LogDate = DateTime.Now;
         m_gameProgressService.RequestSave();

         // The listener is attached before the spin scene loads. The reward list is copied from
         // settings before shuffling, so the settings' own order is left unchanged.
         m_sceneService.OnSceneActive += OnSceneActive;
         SpinLocalDirector.s_rewards = new List<CurrencyItem>(m_settingsService.m_dailyRewards);
         SpinLocalDirector.s_rewards.Shuffle();
         m_sceneService.LoadSceneAdditively(SceneIdentifiers.k_spin);
         // Next runs immediately. A second Next runs when the scene service reports the main menu
         // active again, and the handler removes itself at that point.
         m_fsm.ExecuteAction(k_actionNext);
      }

      void OnSceneActive(string sceneName)
      {
         if(sceneName == SceneIdentifiers.k_mainMenu)
         {
            m_sceneService.OnSceneActive -= OnSceneActive;
            m_fsm.ExecuteAction(k_actionNext);
         }
      }

      void ExitStateBack()
      {
         UnregisterBackButton(OnBypassRequested);

         m_mainMenuView.OnSpinRequested -= OnSpinRequested;
      }


      void OnCharacterRequested()
      {
         m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
         // The shown flag is ignored, so the scene switch happens whether or not the message
         // appeared.
         m_tutorialService.ShowGameStarted((shown)=>
         {
            m_sceneService.SwitchToScene(SceneIdentifiers.k_characterDetails);
         });
      }
      void OnTrophiesRequested()
      {
         m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
         m_sceneService.SwitchToScene(SceneIdentifiers.k_trophies);
      }
      void OnToyboxRequested()
      {
         m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
         m_sceneService.SwitchToScene(SceneIdentifiers.k_toybox);
      }
      void OnShopRequested()
      {
         m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
         // Shop and settings load additively over the menu, while the character, trophies and
         // toybox buttons replace the scene.
         m_sceneService.LoadSceneAdditively(SceneIdentifiers.k_shop);
      }
      void OnSettingsRequested()
      {
         m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
         m_sceneService.LoadSceneAdditively(SceneIdentifiers.k_settings);
      }

      void OnColourChanged(Color colour)
      {
         // Multiplying a Color by a float also scales alpha, so alpha is reset afterwards. For
         // example, (1, 0.6, 0.2, 0.8) becomes (0.5, 0.3, 0.1, 1).
         Color modulatedColour = colour * 0.5f;
         modulatedColour.a = 1f;
         m_mainMenuView.CharacterView.ColourAllSprites(modulatedColour);
      }
  }
}
