/*
 * Answers league questions by combining the static league metadata with the player's progress. It
 * handles lookup by ID, walks the league chain forwards and backwards, filters by unlock state,
 * counts fights and checks outfits. Each league names its successor in m_nextLeague, and a
 * predecessor is found by scanning all items for the one whose m_nextLeague matches. The loaders
 * and the progress service are assigned in OnCompleteInitialisation, so every query needs that
 * call to have happened first. Background prefabs are loaded by resource path and instantiated.
 */
using UnityEngine;
using System;
using CoreFramework;
using System.Collections.Generic;
using FrameworkOverlay;

namespace JaldaZa
{
   public sealed class LeagueService : Service
   {
      /// <summary>
      /// {0} is replaced by the league ID, so "League02" gives "Prefabs/Backgrounds/League02Fight".
      /// </summary>
      const string k_backgroundFightFormat    = "Prefabs/Backgrounds/{0}Fight";
      const string k_backgroundTrophiesPath = "Prefabs/Backgrounds/Trophies";

      LeagueDataLoader     m_leagueDataLoader = null;
      CharacterDataLoader  m_characterLoader  = null;
      GameProgressService  m_gameProgressService = null;
      
      public LeagueService()
      {
      }
      
      public override void OnCompleteInitialisation()
      {
         m_leagueDataLoader    = GlobalDirector.Service<MetadataService>().GetLoader<LeagueData>() as LeagueDataLoader;
         m_characterLoader     = GlobalDirector.Service<MetadataService>().GetLoader<CharacterData>() as CharacterDataLoader;
         m_gameProgressService = GlobalDirector.Service<GameProgressService>();
      }

      public LeagueData GetLeague(string leagueID)
      {
         LeagueData league = null;
         // An unknown ID returns null instead of being passed to GetItem.
         if(m_leagueDataLoader.HasItem(leagueID) == true)
         {
            league = m_leagueDataLoader.GetItem(leagueID);
         }
         return league;
      }

      public GameObject GetLeagueBackgroundFight(string leagueID)
      {
         return ResourceUtils.LoadAndInstantiateGameObject(string.Format(k_backgroundFightFormat, leagueID), leagueID);
      }

      public GameObject GetLeagueBackgroundTrophies()
      {
         return ResourceUtils.LoadAndInstantiateGameObject(k_backgroundTrophiesPath);
      }

      public string GetLastUnlockedLeagueID()
      {
         return m_gameProgressService.UnlockedLeagues.GetLast();
      }

      public LeagueData GetPreviousUnlockedLeague(LeagueData leagueData)
      {
         // Find returns the first league that points at this one, or null if none does. That
         // result is dropped again if the league is still locked.
         LeagueData previousLeague = m_leagueDataLoader.GetAllItems().Find((league)=>
         {
            return league.m_nextLeague == leagueData.m_id;
         });

         if(previousLeague != null && m_gameProgressService.IsLeagueUnlocked(previousLeague.m_id) == false)
         {
            previousLeague = null;
         }
         return previousLeague;
      }

      public LeagueData GetNextUnlockedLeague(LeagueData leagueData)
      {
         LeagueData nextLeague = null;
         // Checking HasItem first makes the end of the chain, where no successor exists, return
         // null. A successor that exists but is locked also gives null.
         if(m_leagueDataLoader.HasItem(leagueData.m_nextLeague) == true && m_gameProgressService.IsLeagueUnlocked(leagueData.m_nextLeague) == true)
         {
            nextLeague = m_leagueDataLoader.GetItem(leagueData.m_nextLeague);
         }
         return nextLeague;
      }
      /// <summary>
      /// Same as GetNextUnlockedLeague but without the unlock check.
      /// </summary>
      public LeagueData GetNextLeague(LeagueData leagueData)
      {
         LeagueData nextLeague = null;
         if(m_leagueDataLoader.HasItem(leagueData.m_nextLeague) == true)
         {
            nextLeague = m_leagueDataLoader.GetItem(leagueData.m_nextLeague);
         }
         return nextLeague;
      }

      public List<LeagueData> GetUnlockedLeagues()
      {
         List<LeagueData> unlockedLeagues = new List<LeagueData>();
         List<LeagueData> leagues = m_leagueDataLoader.GetAllItems();
         foreach(var league in leagues)
         {
            // The result keeps the loader's order, not the chain order.
            if(m_gameProgressService.IsLeagueUnlocked(league.m_id) == true)
            {
               unlockedLeagues.Add(league);
            }
         }
         return unlockedLeagues;
      }
      public List<LeagueData> GetUnlockedLeagues(string startLeagueID)
      {
         List<LeagueData> unlockedLeagues = new List<LeagueData>();
         // Walks forward from the start league until it reaches a successor that is missing or
         // locked. The start league itself is added without an unlock check. For the chain A→B→C
         // with C locked, starting at A gives [A, B].
         for(LeagueData league=m_leagueDataLoader.GetItem(startLeagueID);league!=null;league=GetNextUnlockedLeague(league))
         {
            unlockedLeagues.Add(league);
            
         }
         return unlockedLeagues;
      }
 
      public bool IsOutfitAppropriate(CharacterModel model, string leagueID)
      {
         LeagueData league = m_leagueDataLoader.GetItem(leagueID);
         // An unknown league gives false. Otherwise the model's current suit index must be in the
         // league's accepted suits.
         return league != null && league.m_acceptedSuits.Contains(model.Outfit.m_suitIndex);
      }

      public List<CharacterData> GetLeagueFights(LeagueData leagueData)
      {
         return m_characterLoader.GetLeagueCharacters(leagueData.m_id).FindAll((data)=>
         {
            // Purchasable characters are excluded, so fight counts and progress cover only
            // non-purchasable opponents.
            return data.m_purchasable == false;
         });
      }
      public int GetLeagueFightsAmount(LeagueData leagueData)
      {
         return GetLeagueFights(leagueData).Count;
      }
      /// <summary>
      /// Counts the defeated opponents among those fights. For example, 5 fights with 3 defeated
      /// gives 3.
      /// </summary>
      public int GetLeagueFightsProgress(LeagueData leagueData)
      {
         int amount = 0;
         var fights = GetLeagueFights(leagueData);
         foreach(var fight in fights)
         {
            if(m_gameProgressService.IsDefeated(fight.m_id) == true)
            {
               amount ++;
            }
         }
         return amount;
      }

      public LeagueData GetBaseLeague(LeagueData leagueData)
      {
         LeagueData base_league = leagueData;
         LeagueData league = base_league;
         // Steps back through GetPreviousLeague until no predecessor is left, ignoring unlock
         // state. For A→B→C, passing C returns A. A chain that loops back on itself never ends
         // this loop.
         while(league != null)
         {
            league = GetPreviousLeague(league.m_id);  
            if(league != null)
            {
               base_league = league;
            }  
         }
         return base_league;
      }
      /// <summary>
      /// Returns the first match in loader order. Unlike GetPreviousUnlockedLeague, it does not
      /// check whether that league is unlocked.
      /// </summary>
      public LeagueData GetPreviousLeague(string leagueID)
      {
         LeagueData previousLeague = null;
         var leagues = m_leagueDataLoader.GetAllItems();
         foreach(var league in leagues)
         {
            if(league.m_nextLeague == leagueID)
            {
               previousLeague = league;
               break;
            }
         }
         return previousLeague;
      }

   }
}
