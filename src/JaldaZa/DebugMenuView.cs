/*
 * A debug panel whose handlers change player state through the game services. It can add or zero
 * currencies, unlock every outfit or the next league, reset tutorial and progress data, and open
 * the AI review scene. Awake resolves the services inside the GlobalDirector ready callback and
 * then sets m_ready. Only OnDebugPressed checks m_ready, so every other handler assumes that
 * callback has already run. The label always shows the last unlocked league ID and is refreshed on
 * toggle, after league skips and after a full clear.
 */
using UnityEngine;
using CoreFramework;
using FrameworkOverlay;
using System.Collections.Generic;
using TMPro;

namespace JaldaZa
{
   public sealed class DebugMenuView : MonoBehaviour
   {
      [SerializeField]
      TextMeshProUGUI m_leagueText = null;

      BankService             m_bankService        = null;
      SceneService            m_sceneService       = null;
      AchievementService      m_achievementService = null;
      FirstEncounterService   m_firstEncounterService = null;
      GameProgressService     m_gameProgressService = null;
      OutfitDataLoader        m_outfitLoader = null;
      DropEnergyService       m_energyService = null;

      bool m_ready = false;
      bool m_requested = false;

      void Awake()
      {
         // Awake only runs when the object is first activated. If OnDebugPressed caused that
         // activation, m_requested is already true, and hiding here would immediately undo the
         // press.
         if(m_requested == false)
         {
            gameObject.SetActive(false);
         }
         GlobalDirector.CallWhenReady(()=>
         {
            m_bankService           = GlobalDirector.Service<BankService>();
            m_sceneService          = GlobalDirector.Service<SceneService>();
            m_achievementService    = GlobalDirector.Service<AchievementService>();
            m_firstEncounterService = GlobalDirector.Service<FirstEncounterService>();
            m_gameProgressService   = GlobalDirector.Service<GameProgressService>();
            m_outfitLoader          = GlobalDirector.Service<MetadataService>().GetLoader<OutfitData>() as OutfitDataLoader;
            m_energyService         = GlobalDirector.Service<DropEnergyService>();
            m_ready = true;
            UpdateText();
         });
      }

      public void OnDebugPressed()
      {
         // UpdateText reads m_gameProgressService, which stays null until the ready callback has
         // assigned it.
         if(m_ready == true)
         {
            UpdateText();
         }
         m_requested = true;
         // Toggles visibility: a visible panel is hidden and a hidden one is shown.
         bool show = gameObject.activeSelf == false;
         gameObject.SetActive(show);
      }
      public void OnSkipTutorial()
      {
         m_gameProgressService.SetTutorialCompleted();
      }
      public void OnResetTutorial()
      {
         m_gameProgressService.ResetTutorial();
         m_firstEncounterService.ClearEncounters();
      }
      public void OnReviewAI()
      {
         m_sceneService.SwitchToScene(SceneIdentifiers.k_reviewAI);
      }
      public void OnAddCredits()
      {
         m_bankService.Deposit("credits", 100);
      }


      public void OnAddPremium()
      {
         m_bankService.Deposit("premium", 10);
      }

      public void OnAddTokens()
      {
         m_bankService.Deposit("trainingToken", 10);
      }

      public void OnSkipLeague()
      {
         string leagueID = string.Empty;
         if(m_gameProgressService.UnlockedLeagues.Count > 0)
         {
            string latestID = m_gameProgressService.UnlockedLeagues.GetLast();
            // Only the last character of the ID is read, as a digit. For example, "League03" gives
            // 3 + 1 = 4 and unlocks "League04". int.Parse throws if that character is not a digit.
            int number = int.Parse(latestID.Substring(latestID.Length - 1, 1)) + 1;
            // From "League09" the number becomes 10, so leagueID stays empty and that empty string
            // is what gets unlocked.
            if(number < 10)
            {
               leagueID = "League0" + number;
            }
         }
         else
         {
            // With nothing unlocked yet, the first league in the sequence is unlocked.
            leagueID = "League00"; 
         }

         m_gameProgressService.SetLeagueUnlocked(leagueID);
         UpdateText();
      }

      public void OnUnlockAll()
      {
         List<OutfitData> outfits = m_outfitLoader.GetAllItems();
         foreach(var outfit in outfits)
         {
            // The type match is exact and case-sensitive, and items of any other type are skipped.
            if(outfit.m_type == "Body")
            {
               m_gameProgressService.SetBodyUnlocked(outfit.m_index);
            }
            else if(outfit.m_type == "Hair")
            {
               m_gameProgressService.SetHairUnlocked(outfit.m_index);
            }
            else if(outfit.m_type == "Suit")
            {
               m_gameProgressService.SetSuitUnlocked(outfit.m_index);
            }
         }
      }

      public void OnClearCurrencies()
      {
         // These are the same three currency keys the deposit handlers use. Setting the balance to
         // 0 gives the same result whatever the current balance is.
         m_bankService.SetBalance("credits"        , 0);
         m_bankService.SetBalance("premium"        , 0);
         m_bankService.SetBalance("trainingToken"  , 0);
      }
      public void OnClearDataPressed()
      {
         // Every service is cleared before UpdateText runs. If no league is left unlocked, the
         // label keeps its previous text.
         OnClearCurrencies();
         m_gameProgressService.Clear();
         m_energyService.Clear();
         m_firstEncounterService.ClearEncounters();
         m_achievementService.ClearAchievements();
         UpdateText();
      }
      void UpdateText()
      {
         // With an empty unlocked list the label is not touched, so it may still show an older
         // league.
         if(m_gameProgressService.UnlockedLeagues.Count > 0)
         {
            m_leagueText.SafeText(m_gameProgressService.UnlockedLeagues.GetLast());
         }
      }
   }
}
