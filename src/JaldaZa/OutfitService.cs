/*
 * Answers lock, reveal and newness questions about outfits, using outfit metadata, saved game
 * progress, leagues and fightable characters. It also runs the unlock purchase flow. Most queries
 * first pass the index through GetBaseIndex, so a variant shares the unlock and reveal state of
 * its base outfit. OnCompleteInitialisation must run before any other method, because it fills
 * every service and loader field they read. RequestUnlock either reports success at once or shows
 * a popup through the transaction service; after payment it logs metrics, records the spend, marks
 * the outfit unlocked and then invokes the callback.
 */
using System;
using System.Collections.Generic;

using CoreFramework;
using FrameworkOverlay;


namespace JaldaZa
{
	public sealed class OutfitService : Service
	{
        private GameProgressService m_gameProgressService;
        private GameTransactionService m_transactionService;
        private LocalisationService m_localisationService;
        private MetricsService m_metricsService;
        private CharacterDataLoader m_characterLoader;
        private OutfitDataLoader m_outfitLoader;
        private LeagueDataLoader m_leagueLoader;
        private LeagueService m_leagueService;


        public OutfitService()
        {
        }

        #region Service

        public override void OnCompleteInitialisation()
		{
            m_gameProgressService = GlobalDirector.Service<GameProgressService>();
            m_transactionService = GlobalDirector.Service<GameTransactionService>();
            m_localisationService = GlobalDirector.Service<LocalisationService>();
            m_metricsService = GlobalDirector.Service<MetricsService>();
            m_leagueService = GlobalDirector.Service<LeagueService>();

            m_outfitLoader = GlobalDirector.Service<MetadataService>().GetLoader<OutfitData>() as OutfitDataLoader;
            m_characterLoader = GlobalDirector.Service<MetadataService>().GetLoader<CharacterData>() as CharacterDataLoader;
            m_leagueLoader = GlobalDirector.Service<MetadataService>().GetLoader<LeagueData>() as LeagueDataLoader;
        }

        #endregion Service

        public bool IsUnlocked(string type, int index)
        {
            // Variants are unlocked together with their base outfit, so only the base index is
            // checked.
            int outfitIndex = GetBaseIndex(type, index);

            bool isUnlocked = GetUnlockData(type, outfitIndex).IsFree();
            if(!isUnlocked)
            {
                // Any type other than Hair or Suit is looked up in the unlocked-bodies list.
                isUnlocked = type == OutfitIdentifiers.k_typeHair ? m_gameProgressService.UnlockedHairs.Contains(outfitIndex) :
                                type == OutfitIdentifiers.k_typeSuit ? m_gameProgressService.UnlockedSuits.Contains(outfitIndex) : m_gameProgressService.UnlockedBodies.Contains(outfitIndex);
            }
            return isUnlocked;
        }

        public OutfitData GetOutfitData(string type, int index)
        {
            return m_outfitLoader.GetItem(type, index);
        }

        public bool IsRevealed(string type, int index)
        {
            int outfitIndex = GetBaseIndex(type, index);

            // An unlocked outfit always counts as revealed, whatever its saved reveal flag says.
            bool isRevealed = IsUnlocked(type, outfitIndex);
            if(!isRevealed)
            {                
               isRevealed = m_gameProgressService.IsRevealed(type, outfitIndex);
            }

            return isRevealed;
        }

        public bool IsNew(string type, int slotIndex, int index)
        {
            int outfitIndex = GetBaseIndex(type, index);
            return m_gameProgressService.IsNew(type, slotIndex, outfitIndex);
        }

        public bool IsWornByOpponent(string type, int index)
        {
            List<int> opponentOutfits = GetOpponentOutfit(type);
            // The index is compared as given. For hair, the opponent list holds base indexes, so a
            // hair variant index will not match. Body and suit entries are the characters' stored
            // indexes.
            return opponentOutfits.Contains(index);
        }

        public LeagueData GetSuitLeague(int index)
        {
            // Returns the first league whose accepted suits include the index, or null when none
            // do.
            return m_leagueLoader.GetAllItems().Find(data => { return data.m_acceptedSuits.Contains(index); });
        }

        public int GetSuitBoost(int index)
        {
            // The suit is looked up by this exact index, with no mapping from a variant to its
            // base.
            return m_outfitLoader.GetItem(OutfitIdentifiers.k_typeSuit, index).m_confidence;
        }

        public void RequestUnlock(string type, int index, Action<bool> callback)
        {
            int outfitIndex = GetBaseIndex(type, index);

            if (!IsUnlocked(type, outfitIndex))
            {
                // The popup flow completes later, so the callback runs after the player responds,
                // not before this method returns.
                OnUnlockRequested(type, outfitIndex, callback);
            }
            else
            {
                callback.SafeInvoke(true);
            }
        }

        public List<OutfitData> GetUnlockedSuits(string leagueID)
        {
            List<OutfitData> unlocked = new List<OutfitData>();
            LeagueData league = m_leagueLoader.GetItem(leagueID);

            // Only suits that the league accepts are considered, in ascending index order.
            List<OutfitData> suits = m_outfitLoader.GetItems(OutfitIdentifiers.k_typeSuit, league.m_acceptedSuits);
            foreach (OutfitData suit in suits)
            {
                if (IsUnlocked(OutfitIdentifiers.k_typeSuit, suit.m_index))
                {
                    unlocked.Add(suit);
                }
            }

            return unlocked;
        }

        public List<OutfitData> GetUnlockedSuits()
        {
            List<OutfitData> unlocked = new List<OutfitData>();
            List<LeagueData> leagues = m_leagueService.GetUnlockedLeagues();
            foreach (LeagueData league in leagues)
            {
                // Results are joined in the order the leagues are returned, so a suit accepted by
                // two unlocked leagues appears twice.
                unlocked.AddRange(GetUnlockedSuits(league.m_id));
            }
            return unlocked;
        }

        public List<OutfitData> GetUnlockedOutfitsFromStartLeague(string startLeagueID)
        {
            List<OutfitData> unlocked = new List<OutfitData>();

            List<LeagueData> leagues = m_leagueService.GetUnlockedLeagues(startLeagueID);
            foreach (LeagueData league in leagues)
            {
                unlocked.AddRange(GetUnlockedSuits(league.m_id));
            }
            return unlocked;
        }

        public List<OutfitData> GetRevealedOutfits(string type)
        {
            List<OutfitData> revealed = new List<OutfitData>();

            List<int> opponentOutfit = GetOpponentOutfit(type);
            List<OutfitData> items = m_outfitLoader.GetItems(type);

            // An outfit is left out only when it is both unrevealed and worn by default by some
            // fightable opponent. For example, an unrevealed Suit5 stays listed unless an
            // opponent's default outfit uses suit 5.
            foreach (OutfitData item in items)
            {
                if (IsRevealed(type, item.m_index))
                {
                    revealed.Add(item);
                }
                else if(!opponentOutfit.Contains(item.m_index))
                {
                    revealed.Add(item);
                }
            }

            return revealed;
        }

        public string GetDisplayUnlockAction(string type, int index)
        {
            UnlockData unlockData = GetUnlockData(type, GetBaseIndex(type, index));
            // The text keys are chosen by unlock type: free, ad, or currency with the cost filled
            // in.
            return GetDisplayText(unlockData, "UnlockFree", "UnlockAd", "UnlockCurrency");
        }

        public void ApplyOutfit(CharacterModel model, OutfitModel outfit)
        {
            ApplyOutfitPart(model, OutfitIdentifiers.k_typeBody, outfit.m_bodyIndex);
            ApplyOutfitPart(model, OutfitIdentifiers.k_typeHair, outfit.m_hairIndex);
            ApplyOutfitPart(model, OutfitIdentifiers.k_typeSuit, outfit.m_suitIndex);
        }

        public void ApplyOutfitPart(CharacterModel model, string type, int index)
        {
            if (type == OutfitIdentifiers.k_typeBody)
            {
                // Body and hair only store the index. A suit also changes the character's boost.
                model.Outfit.m_bodyIndex = index;
            }
            else if (type == OutfitIdentifiers.k_typeHair)
            {
                model.Outfit.m_hairIndex = index;
            }
            else if (type == OutfitIdentifiers.k_typeSuit)
            {
                // The boost is reset before the new suit's confidence is applied, so boosts from
                // earlier suits do not stack. A suit with confidence 0 leaves the model unboosted.
                model.ResetBoost();
                int boost = GetSuitBoost(index);
                if (boost != 0)
                {
                    model.BoostHP(boost);
                }

                model.Outfit.m_suitIndex = index;
            }
        }

        #region Private Functions

        private UnlockData GetUnlockData(string type, int index)
        {
            return m_outfitLoader.GetItem(type, index).m_unlockData;
        }

        private void OnUnlockRequested(string type, int index, Action<bool> callback)
        {
            var unlockData = GetUnlockData(type, index);

            // The popup body uses the UnlockBody text keys for every outfit type.
            var popupData = new PopupData { m_header = m_localisationService.GetGameText("UnlockHeader"), m_body = GetDisplayCosts(unlockData) };
            m_transactionService.TryToUnlock(popupData, unlockData,
            (paid) =>
            {
                if (paid)
                {
                    // Only credits and premium unlocks are logged as sink events. Other paid
                    // types, such as ad, are still recorded as spend on the next line.
                    if (unlockData.m_unlockType == "credits" || unlockData.m_unlockType == "premium")
                    {
                        m_metricsService.LogSinkEvent(unlockData.m_unlockType, unlockData.m_amount, MetricsIdentifiers.k_outfits, type + index);
                    }

                    m_gameProgressService.Stats.AddSpendCustom(unlockData.m_unlockType, unlockData.m_amount);

                    // Progress is marked before the callback runs, so the callback already sees
                    // the outfit as unlocked.
                    SetUnlocked(type, index);
                }

                // The callback receives false when the player did not pay, and nothing is changed
                // in that case.
                callback.SafeInvoke(paid);
            });
        }

        private void SetUnlocked(string type, int index)
        {
            // An unrecognised type marks nothing as unlocked.
            if (type == OutfitIdentifiers.k_typeHair)
            {
                m_gameProgressService.SetHairUnlocked(index);
            }
            else if (type == OutfitIdentifiers.k_typeSuit)
            {
                m_gameProgressService.SetSuitUnlocked(index);
            }
            else if (type == OutfitIdentifiers.k_typeBody)
            {
                m_gameProgressService.SetBodyUnlocked(index);
            }
        }

        private string GetDisplayCosts(UnlockData unlockData)
        {
            return GetDisplayText(unlockData, "UnlockBodyFree", "UnlockBodyAd", "UnlockBodyCurrency");
        }

        private string GetDisplayText(UnlockData unlockData, string noCost, string ad, string currency)
        {
            string text = string.Empty;

            // Any unlock type other than free or ad is treated as a currency. Its localised cost
            // is inserted into the currency text.
            switch (unlockData.m_unlockType)
            {
                case "free":
                    text = m_localisationService.GetGameText(noCost);
                    break;

                case "ad":
                    text = m_localisationService.GetGameText(ad);
                    break;

                default:
                    string cost = GameTextIdentifiers.GetLocalisedCost(unlockData.m_unlockType, unlockData.m_amount);
                    text = string.Format(m_localisationService.GetGameText(currency), cost);
                    break;
            }

            return text;
        }

        private List<int> GetOpponentOutfit(string type)
        {
            List<int> outfits = new List<int>();
            List<CharacterData> characters = m_characterLoader.GetFightableCharacters();
            foreach(CharacterData character in characters)
            {
                if(type == OutfitIdentifiers.k_typeBody)
                {
                    // Body and suit lists may repeat an index that several characters share. Hair
                    // uses AddUnique and stores base indexes.
                    outfits.Add(character.m_defaultOutfit.m_bodyIndex);
                }
                else if (type == OutfitIdentifiers.k_typeHair)
                {
                    outfits.AddUnique(GetBaseIndex(OutfitIdentifiers.k_typeHair, character.m_defaultOutfit.m_hairIndex));
                }
                else if (type == OutfitIdentifiers.k_typeSuit)
                {
                    outfits.Add(character.m_defaultOutfit.m_suitIndex);
                }
            }
            return outfits;
        }

        /// <summary>
        /// An index with its own metadata entry is returned unchanged. Otherwise each outfit of the
        /// type is searched for the index among its variants, and the first owner's index is
        /// returned. If none is found, the input comes back as is. For example, if Hair3 has
        /// variants [3,7,8], then 7 maps to 3.
        /// </summary>
        private int GetBaseIndex(string type, int index)
        {
            int outfitIndex = index;
            if (!m_outfitLoader.HasItem(type, index))
            {
                List<OutfitData> datas = m_outfitLoader.GetItems(type);
                foreach(OutfitData data in datas)
                {
                    if(data.m_variants.Contains(index))
                    {
                        outfitIndex = data.m_index;
                        break;
                    }
                }
            }
            return outfitIndex;
        }

        #endregion Private Functions
    }
}
