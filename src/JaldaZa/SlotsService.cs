/*
 * Maps slot positions to league IDs from GameSettingsService's base league list and orders slots
 * by unlock state from GameProgressService. Both services are fetched in OnCompleteInitialisation,
 * which must run before any other method.
 */
using CoreFramework;
using System.Collections.Generic;

namespace JaldaZa
{
    public sealed class SlotsService : Service
    {
        private GameSettingsService m_settingsService;
        private GameProgressService m_progressService;

        public override void OnCompleteInitialisation()
        {
            m_settingsService = GlobalDirector.Service<GameSettingsService>();
            m_progressService = GlobalDirector.Service<GameProgressService>();
        }

        public int GetSlotAmount()
        {
            return m_settingsService.m_baseLeagues.Count;
        }

        /// <summary>
        /// Unlocked slots come first, then locked ones, and each group keeps index order. For
        /// example, with four leagues where only 1 and 3 are unlocked, the result is 1, 3, 0, 2.
        /// </summary>
        public List<int> GetOrderedSlotIndexes()
        {
            var orderedSlots = new List<int>();
            var lockedSlots = new List<int>();

            int slotAmount = GetSlotAmount();

            for (int i = 0; i < slotAmount; i++)
            {
                if (m_progressService.IsLeagueUnlocked(GetSlotLeague(i)))
                {
                    orderedSlots.Add(i);
                }
                else
                {
                    lockedSlots.Add(i);
                }
            }

            orderedSlots.AddRange(lockedSlots);

            return orderedSlots;
        }

        public int GetSlotIndex(string leagueID)
        {
            // Linear search. When no league matches, the loop runs out and returns the slot
            // amount, one past the last valid index.
            int index = 0;
            for (; index < GetSlotAmount(); index++)
            {
                if (m_settingsService.m_baseLeagues[index] == leagueID)
                {
                    break;
                }
            }
            return index;
        }

        public string GetSlotLeague(int index)
        {
            var league = string.Empty;
            // An index at or past the end gives an empty string instead of throwing.
            if (index < m_settingsService.m_baseLeagues.Count)
            {
                league = m_settingsService.m_baseLeagues[index];
            }
            return league;
        }
    }
}
