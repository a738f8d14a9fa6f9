/*
 * Keeps the player's saved progress on top of PlayerProgressionService: owned characters keyed by
 * league, defeated progression opponents, unlocked leagues and trainings, player stats, and outfit
 * parts for bodies, hairs and suits in three tiers (unlocked, revealed, new). SetDefeated is the
 * main way in: it counts the win, records a first defeat and reveals and flags the opponent's
 * outfit parts, after which callers query IsNew or AreNew and clear flags with SetSeen. New suits
 * are tracked per character slot, while new bodies and hairs are shared by all slots. Each public
 * method that changes state calls RequestSave, though the LogDate setter does not, and
 * SerializeInternal and DeserializeInternal turn the whole state into and out of a dictionary
 * under short keys. OnCompleteInitialisation must run before anything that consults the outfit
 * service, because m_outfitService is only fetched there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using CoreFramework.Json;
using FrameworkOverlay;
using CoreFramework;

namespace JaldaZa
{
    public sealed class GameProgressService : PlayerProgressionService
    {
        /// <summary>
        /// These short strings are the keys in the saved dictionary. DeserializeInternal only reads
        /// the keys it finds, so renaming one makes data saved under the old key be ignored on the
        /// next load.
        /// </summary>
        private const string k_keyLogDate = "Logged";
        private const string k_keyCharacters = "Char";
        private const string k_keyDefeated = "Beat";
        private const string k_keyLeagues = "Leagues";
        private const string k_keyTrainings = "Train";
        private const string k_keyStats = "Stats";
        private const string k_keyBodies = "Bodies";
        private const string k_keyBodiesRevealed = "BodiesR";
        private const string k_keyBodiesNew = "BodiesN";
        private const string k_keyHairs = "Hairs";
        private const string k_keyHairsRevealed = "HairsR";
        private const string k_keyHairsNew = "HairsN";
        private const string k_keySuits = "Suits";
        private const string k_keySuitsRevealed = "SuitsR";
        private const string k_keySuitsNew = "SuitsN";

        /// <summary>
        /// Null until OnCompleteInitialisation assigns it.
        /// </summary>
        private OutfitService m_outfitService;

        /// <summary>
        /// Keyed by league ID (m_characterData.m_league), so at most one character is owned per
        /// league. Dictionary.Add throws ArgumentException when a second character with an
        /// already-used league is added.
        /// </summary>
        private Dictionary<string, CharacterModel> m_characters = new Dictionary<string, CharacterModel>();
        /// <summary>
        /// Holds the m_characterData.m_id of each progression opponent beaten at least once. Random
        /// opponents are never added, so they can be beaten any number of times.
        /// </summary>
        private List<string> m_defeated = new List<string>();
        private List<string> m_unlockedLeagues = new List<string>();
        private List<string> m_unlockedTrainings = new List<string>();
        /// <summary>
        /// Each part type has an unlocked, a revealed and a new list of outfit indices. SetDefeated
        /// fills revealed and new. Unlocking a hair or suit removes its index from the revealed
        /// list.
        /// </summary>
        private CompactListInt m_unlockedBodies = new CompactListInt();
        private CompactListInt m_revealedBodies = new CompactListInt();
        private CompactListInt m_newBodies = new CompactListInt();
        private CompactListInt m_unlockedHairs = new CompactListInt();
        private CompactListInt m_revealedHairs = new CompactListInt();
        private CompactListInt m_newHairs = new CompactListInt();
        private CompactListInt m_unlockedSuits = new CompactListInt();
        private CompactListInt m_revealedSuits = new CompactListInt();
        /// <summary>
        /// Maps a character slot (the player's m_index) to the suits flagged new for that slot
        /// only. SetSeen removes a slot's entry once its list empties, so an existing key normally
        /// means at least one new suit.
        /// </summary>
        private Dictionary<int, CompactListInt> m_newSuits = new Dictionary<int, CompactListInt>();
        private PlayerStatsModel m_playerStats = new PlayerStatsModel();
        /// <summary>
        /// DateTime.MinValue means no date has been set, and SerializeInternal then writes no
        /// log-date key.
        /// </summary>
        private DateTime m_logDate = DateTime.MinValue;

        //Properties
        public List<string> Defeated { get { return m_defeated; } }
        public List<string> UnlockedLeagues { get { return m_unlockedLeagues; } }
        public List<string> UnlockedTrainings { get { return m_unlockedTrainings; } }
        public CompactListInt UnlockedBodies { get { return m_unlockedBodies; } }
        public CompactListInt UnlockedHairs { get { return m_unlockedHairs; } }
        public CompactListInt UnlockedSuits { get { return m_unlockedSuits; } }
        public PlayerStatsModel Stats { get { return m_playerStats; } }
        public DateTime LogDate { get { return m_logDate; } set { m_logDate = value; } }

        public override void OnCompleteInitialisation()
        {
            base.OnCompleteInitialisation();

            // SetDefeated, AreNewSuits, AreNew with a league, and SetSuitUnlocked all call this
            // service, so they depend on initialisation having completed first.
            m_outfitService = GlobalDirector.Service<OutfitService>();
        }

        public void AddCharacter(CharacterModel characterModel)
        {
            // The league is unlocked before the character is stored. If Dictionary.Add then throws
            // on a duplicate league, the league stays unlocked.
            SetLeagueUnlocked(characterModel.m_characterData.m_league);
            m_characters.Add(characterModel.m_characterData.m_league, characterModel);

            RequestSave();
        }

        /// <summary>
        /// Takes a league ID, not a character ID, because characters are keyed by league. An
        /// unknown ID is ignored and nothing is saved.
        /// </summary>
        public void RemoveCharacter(string leagueID)
        {
            if (m_characters.ContainsKey(leagueID))
            {
                m_characters.Remove(leagueID);
                RequestSave();
            }
        }

        public bool IsDefeated(string characterID)
        {
            return m_defeated.Contains(characterID);
        }

        /// <summary>
        /// Every win counts toward stats and the "Win" achievement and saves. Only the first defeat
        /// of a progression opponent grants max HP and reveals its outfit parts; random opponents
        /// only log a metric.
        /// </summary>
        public void SetDefeated(CharacterModel player, CharacterModel opponent)
        {
            player.Stats.AddVictory();
            Stats.AddVictory();
            m_achievementService.LogEvent("Win", 1);

            // A random opponent is one whose m_progressionCharacter is false. It only logs a
            // metric tagged with its league and never reaches the first-defeat branch.
            if (!opponent.m_progressionCharacter)
            {
                m_metricsService.LogEvent(MetricsIdentifiers.k_randomDefeated, new string[] { opponent.m_league });
            }
            else if (!m_defeated.Contains(opponent.m_characterData.m_id))
            {
                // The Contains check above is what stops a rematch from granting HP again. For
                // example, beating the same progression opponent twice raises max HP only on the
                // first win.
                player.IncreaseMaxHP(opponent.m_characterData.m_hpYielded);

                m_defeated.AddUnique(opponent.m_characterData.m_id);

                // The revealed check goes through the outfit service, not this class's own
                // IsRevealed. An index that the outfit service does not report as revealed is
                // added to both the revealed list and the new list.
                if (!m_outfitService.IsRevealed("Body", opponent.Outfit.m_bodyIndex))
                {
                    m_revealedBodies.AddUnique(opponent.Outfit.m_bodyIndex);
                    m_newBodies.AddUnique(opponent.Outfit.m_bodyIndex);
                }

                if (!m_outfitService.IsRevealed("Hair", opponent.Outfit.m_hairIndex))
                {
                    m_revealedHairs.AddUnique(opponent.Outfit.m_hairIndex);
                    m_newHairs.AddUnique(opponent.Outfit.m_hairIndex);
                }

                if (!m_outfitService.IsRevealed("Suit", opponent.Outfit.m_suitIndex))
                {
                    m_revealedSuits.AddUnique(opponent.Outfit.m_suitIndex);
                    // Unlike bodies and hairs, a revealed suit is flagged new only for the
                    // winner's slot, player.m_index.
                    SetSuitNew(player.m_index, opponent.Outfit.m_suitIndex);
                }

                // Sits inside the first-defeat branch, so a champion's metric is logged once and
                // never on a rematch.
                if (opponent.m_characterData.m_champion)
                {
                    m_metricsService.LogEvent(MetricsIdentifiers.k_bossDefeated, new string[] { opponent.m_league });
                }
            }

            RequestSave();
        }

        public void PromoteCharacter(CharacterModel player, string leagueID)
        {
            SetLeagueUnlocked(leagueID);
            player.SetLeague(leagueID);
            RequestSave();
        }

        /// <summary>
        /// An empty league ID always counts as unlocked and is never stored. This matches
        /// SetLeagueUnlocked, which ignores empty IDs.
        /// </summary>
        public bool IsLeagueUnlocked(string leagueID)
        {
            return leagueID == string.Empty || m_unlockedLeagues.Contains(leagueID);
        }

        public void SetLeagueUnlocked(string leagueID)
        {
            // Achievement, metric and save happen only the first time a league is added. A
            // repeated call with the same ID does nothing at all.
            if (leagueID != string.Empty && !m_unlockedLeagues.Contains(leagueID))
            {
                m_unlockedLeagues.Add(leagueID);

                m_achievementService.LogEventWithValue("UnlockLeague", leagueID, 1);

                m_metricsService.LogEvent(MetricsIdentifiers.k_leagueReached, new string[] { leagueID });

                RequestSave();
            }
        }

        public bool IsTrainingUnlocked(string trainingID)
        {
            return m_unlockedTrainings.Contains(trainingID);
        }

        /// <summary>
        /// A duplicate ID is ignored. Only the first unlock of a training saves.
        /// </summary>
        public void SetTrainingUnlocked(string trainingID)
        {
            if (!m_unlockedTrainings.Contains(trainingID))
            {
                m_unlockedTrainings.Add(trainingID);
                RequestSave();
            }
        }

        /// <summary>
        /// Reads this class's own revealed lists. An unrecognised type string gives false. Because
        /// unlocking a hair or suit removes it from its revealed list, those indices report false
        /// once unlocked.
        /// </summary>
        public bool IsRevealed(string type, int index)
        {
            bool result = false;

            if (type == "Body")
            {
                result = m_revealedBodies.Contains(index);
            }
            else if (type == "Hair")
            {
                result = m_revealedHairs.Contains(index);
            }
            else if (type == "Suit")
            {
                result = m_revealedSuits.Contains(index);
            }

            return result;
        }
        
        /// <summary>
        /// slotIndex is only used for suits, since new bodies and hairs apply to every slot at
        /// once. For example, with suit 7 flagged for slot 1, IsNew("Suit", 1, 7) is true and
        /// IsNew("Suit", 0, 7) is false.
        /// </summary>
        public bool IsNew(string type, int slotIndex, int index)
        {
            bool result = false;

            if (type == "Body")
            {
                result = m_newBodies.Contains(index);
            }
            else if (type == "Hair")
            {
                result = m_newHairs.Contains(index);
            }
            else if (type == "Suit")
            {
                result = m_newSuits.ContainsKey(slotIndex) && m_newSuits[slotIndex].Contains(index);
            }

            return result;
        }

        /// <summary>
        /// True when the type has any new entry at all. For suits, only the given slot's list
        /// counts, and an unknown type gives false.
        /// </summary>
        public bool AreNew(string type, int slotIndex)
        {
            bool result = false;

            if (type == "Body")
            {
                result = m_newBodies.Count > 0;
            }
            else if (type == "Hair")
            {
                result = m_newHairs.Count > 0;
            }
            else if (type == "Suit")
            {
                result = m_newSuits.ContainsKey(slotIndex) && m_newSuits[slotIndex].Count > 0;
            }

            return result;
        }

        public bool AreNew(int slotIndex)
        {
            // Checks all three types for one slot, with no league filter, and stops at the first
            // type that gives true.
            return AreNew("Body", slotIndex) || AreNew("Hair", slotIndex) || AreNew("Suit", slotIndex);
        }

        public bool AreNew(int slotIndex, string leagueID)
        {
            // Bodies and hairs are checked without filtering. Only suits are narrowed to leagueID,
            // and only when neither bodies nor hairs already give true.
            bool result = AreNew("Body", slotIndex) || AreNew("Hair", slotIndex);

            if (!result)
            {
                result = AreNewSuits(slotIndex, leagueID);
            }

            return result;
        }

        /// <summary>
        /// Looks up each new suit's league through the outfit service and stops at the first match.
        /// For example, if slot 0 has new suits 3 and 8 and only suit 8 belongs to leagueID, the
        /// loop checks 3, then 8, and returns true. A slot with no entry returns false without any
        /// lookup.
        /// </summary>
        public bool AreNewSuits(int slotIndex, string leagueID)
        {
            bool result = false;

            if (m_newSuits.ContainsKey(slotIndex) && m_newSuits[slotIndex].Count > 0)
            {
                foreach (int suitIndex in m_newSuits[slotIndex])
                {
                    if (m_outfitService.GetSuitLeague(suitIndex).m_id == leagueID)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        public void SetSeen(string type, int slotIndex, int index)
        {
            // Does nothing, and does not save, unless the item is currently new. For suits, IsNew
            // has already confirmed that the slot key exists, so the indexing below cannot throw.
            if (IsNew(type, slotIndex, index))
            {
                if (type == "Body")
                {
                    m_newBodies.Remove(index);
                }
                else if (type == "Hair")
                {
                    m_newHairs.Remove(index);
                }
                else if (type == "Suit")
                {
                    m_newSuits[slotIndex].Remove(index);

                    // An emptied slot entry is dropped, so AreNew and SerializeInternal never see
                    // an empty per-slot list.
                    if (m_newSuits[slotIndex].Count == 0)
                    {
                        m_newSuits.Remove(slotIndex);
                    }
                }

                RequestSave();
            }
        }

        /// <summary>
        /// Creates the slot's list on first use. It does not save by itself; SetDefeated saves
        /// after calling it.
        /// </summary>
        private void SetSuitNew(int slotIndex, int suitIndex)
        {
            if (!m_newSuits.ContainsKey(slotIndex))
            {
                m_newSuits[slotIndex] = new CompactListInt();
            }

            m_newSuits[slotIndex].Add(suitIndex);
        }

        public void SetSuitUnlocked(int index)
        {
            if (!m_unlockedSuits.Contains(index))
            {
                m_unlockedSuits.Add(index);

                m_revealedSuits.RemoveIfContained(index);

                // The progress value is the count returned by the outfit service at this point,
                // read after the index has been added here, not m_unlockedSuits.Count.
                m_achievementService.LogEventWithProgress("ReachSuits", m_outfitService.GetUnlockedSuits().Count);

                RequestSave();
            }
        }

        public void SetHairUnlocked(int index)
        {
            if (!m_unlockedHairs.Contains(index))
            {
                m_unlockedHairs.Add(index);
                m_revealedHairs.RemoveIfContained(index);

                RequestSave();
            }
        }

        /// <summary>
        /// Only adds to m_unlockedBodies. The revealed and new body lists are left as they are.
        /// </summary>
        public void SetBodyUnlocked(int index)
        {
            if (!m_unlockedBodies.Contains(index))
            {
                m_unlockedBodies.Add(index);

                RequestSave();
            }
        }

        /// <summary>
        /// Returns the lowest slot index that no owned character uses, by counting up from 0 until
        /// the index is absent from the gathered list. For example, indices 0, 1 and 3 give 2, and
        /// no characters at all give 0.
        /// </summary>
        public int GetFirstAvailableIndex()
        {
            int index = 0;

            List<int> characterIndices = new List<int>();

            foreach (var character in m_characters)
            {
                characterIndices.Add(character.Value.m_index);
            }

            while (characterIndices.Contains(index))
            {
                index++;
            }

            return index;
        }

        /// <summary>
        /// Scans the keys linearly. Since the keys are league IDs, this finds the same character as
        /// a direct dictionary lookup, or null when no character owns that league.
        /// </summary>
        public CharacterModel GetCharacterWithLeague(string leagueID)
        {
            CharacterModel result = null;

            foreach (var characterPair in m_characters)
            {
                if (characterPair.Key == leagueID)
                {
                    result = characterPair.Value;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Matches on the character's own m_id rather than the league key. Returns the first match,
        /// or null.
        /// </summary>
        public CharacterModel GetCharacter(string characterID)
        {
            CharacterModel result = null;

            foreach (var characterPair in m_characters)
            {
                if (characterPair.Value.m_id == characterID)
                {
                    result = characterPair.Value;
                    break;
                }
            }

            return result;
        }

        public List<string> GetOwnedCharacterIDs()
        {
            List<string> result = new List<string>();

            foreach (var characterPair in m_characters)
            {
                result.Add(characterPair.Value.m_id);
            }

            return result;
        }

        /// <summary>
        /// Returns whichever character the dictionary enumerates first, and Dictionary does not
        /// promise that this is the first one added or the one with the lowest index. Returns an
        /// empty string when no characters are owned.
        /// </summary>
        public string GetFirstCharacterID()
        {
            string result = string.Empty;

            foreach (var characterPair in m_characters)
            {
                result = characterPair.Value.m_id;
                break;
            }

            return result;
        }

        /// <summary>
        /// Finds a character by slot index, the same value GetFirstAvailableIndex skips over.
        /// Returns null when that slot is empty.
        /// </summary>
        public CharacterModel GetCharacterWithIndex(int index)
        {
            CharacterModel result = null;

            foreach (var characterPair in m_characters)
            {
                if (characterPair.Value.m_index == index)
                {
                    result = characterPair.Value;
                    break;
                }
            }

            return result;
        }

        public List<CharacterModel> GetOrderedCharacters()
        {
            // Sorting a new list leaves m_characters as it is. List.Sort is not stable, so
            // characters that share an index come back in no fixed order.
            List<CharacterModel> result = m_characters.Values.ToList();

            result.Sort((char1, char2) => char1.m_index.CompareTo(char2.m_index));

            return result;
        }

        /// <summary>
        /// Stats are always written. Every other collection is written only when it is non-empty,
        /// so an empty one has no key, and DeserializeInternal then leaves its field at the value
        /// it already holds.
        /// </summary>
        protected override Dictionary<string, object> SerializeInternal()
        {
            JsonDictionary jsonData = new JsonDictionary()
            {
                { k_keyStats, m_playerStats.Serialize() }
            };

            if (m_characters.Count > 0)
            {
                List<CharacterModel> characters = m_characters.Values.ToList();
                jsonData.Add(k_keyCharacters, JsonWrapper.SerializeListOfSerializables(characters));
            }

            if (m_defeated.Count > 0)
            {
                jsonData.Add(k_keyDefeated, JsonWrapper.SerializeListOfTypes(m_defeated));
            }

            if (m_unlockedLeagues.Count > 0)
            {
                jsonData.Add(k_keyLeagues, JsonWrapper.SerializeListOfTypes(m_unlockedLeagues));
            }

            if (m_unlockedTrainings.Count > 0)
            {
                jsonData.Add(k_keyTrainings, JsonWrapper.SerializeListOfTypes(m_unlockedTrainings));
            }

            if (m_unlockedBodies.Count > 0)
            {
                jsonData.Add(k_keyBodies, m_unlockedBodies.Serialize());
            }

            if (m_revealedBodies.Count > 0)
            {
                jsonData.Add(k_keyBodiesRevealed, m_revealedBodies.Serialize());
            }

            if (m_newBodies.Count > 0)
            {
                jsonData.Add(k_keyBodiesNew, m_newBodies.Serialize());
            }

            if (m_unlockedHairs.Count > 0)
            {
                jsonData.Add(k_keyHairs, m_unlockedHairs.Serialize());
            }

            if (m_revealedHairs.Count > 0)
            {
                jsonData.Add(k_keyHairsRevealed, m_revealedHairs.Serialize());
            }

            if (m_newHairs.Count > 0)
            {
                jsonData.Add(k_keyHairsNew, m_newHairs.Serialize());
            }

            if (m_unlockedSuits.Count > 0)
            {
                jsonData.Add(k_keySuits, m_unlockedSuits.Serialize());
            }

            if (m_revealedSuits.Count > 0)
            {
                jsonData.Add(k_keySuitsRevealed, m_revealedSuits.Serialize());
            }

            if (m_newSuits.Count > 0)
            {
                var newSuitsData = new JsonDictionary();

                // Slot indices become string keys because JSON object keys are strings, and
                // DeserializeInternal turns them back with int.Parse. For example, slot 2 with new
                // suits 5 and 7 is stored under "2".
                foreach (var pair in m_newSuits)
                {
                    newSuitsData.Add(pair.Key.ToString(), pair.Value.Serialize());
                }

                jsonData.Add(k_keySuitsNew, newSuitsData);
            }

            if (m_logDate != DateTime.MinValue)
            {
                // Stored in the round-trip form, which AsDateTime reads the same in every culture.
                jsonData.Add(k_keyLogDate, m_logDate.ToString("o"));
            }

            return jsonData;
        }

        protected override void DeserializeInternal(Dictionary<string, object> jsonData)
        {
            // Each loaded character is keyed by its league, just as AddCharacter does.
            if (jsonData.ContainsKey(k_keyCharacters))
            {
                List<CharacterModel> characters = JsonWrapper.AsListOfSerializables<CharacterModel>(jsonData[k_keyCharacters]);

                foreach(var character in characters)
                {
                    m_characters.Add(character.m_characterData.m_league, character);
                }
            }

            if (jsonData.ContainsKey(k_keyDefeated))
            {
                // The string lists are replaced with new instances. References obtained earlier
                // through Defeated, UnlockedLeagues or UnlockedTrainings still point at the old
                // lists.
                m_defeated = JsonWrapper.AsList<string>(jsonData[k_keyDefeated]);
            }

            if (jsonData.ContainsKey(k_keyLeagues))
            {
                m_unlockedLeagues = JsonWrapper.AsList<string>(jsonData[k_keyLeagues]);
            }

            if (jsonData.ContainsKey(k_keyTrainings))
            {
                m_unlockedTrainings = JsonWrapper.AsList<string>(jsonData[k_keyTrainings]);
            }

            if (jsonData.ContainsKey(k_keyStats))
            {
                // The stats object and the index lists are filled in place, so references taken
                // from them earlier stay the same objects.
                m_playerStats.Deserialize(jsonData[k_keyStats]);
            }

            if (jsonData.ContainsKey(k_keyBodies))
            {
                m_unlockedBodies.Deserialize(jsonData[k_keyBodies]);
            }

            if (jsonData.ContainsKey(k_keyBodiesRevealed))
            {
                m_revealedBodies.Deserialize(jsonData[k_keyBodiesRevealed]);
            }

            if (jsonData.ContainsKey(k_keyBodiesNew))
            {
                m_newBodies.Deserialize(jsonData[k_keyBodiesNew]);
            }

            if (jsonData.ContainsKey(k_keyHairs))
            {
                m_unlockedHairs.Deserialize(jsonData[k_keyHairs]);
            }

            if (jsonData.ContainsKey(k_keyHairsRevealed))
            {
                m_revealedHairs.Deserialize(jsonData[k_keyHairsRevealed]);
            }

            if (jsonData.ContainsKey(k_keyHairsNew))
            {
                m_newHairs.Deserialize(jsonData[k_keyHairsNew]);
            }

            if (jsonData.ContainsKey(k_keySuits))
            {
                m_unlockedSuits.Deserialize(jsonData[k_keySuits]);
            }

            if (jsonData.ContainsKey(k_keySuitsRevealed))
            {
                m_revealedSuits.Deserialize(jsonData[k_keySuitsRevealed]);
            }

            if (jsonData.ContainsKey(k_keySuitsNew))
            {
                var newSuitsData = JsonWrapper.AsDictionary(jsonData[k_keySuitsNew], true);

                foreach (var pair in newSuitsData)
                {
                    var slotSuits = new CompactListInt();
                    slotSuits.Deserialize(pair.Value);

                    // int.Parse throws on a slot key that is not numeric.
                    m_newSuits.Add(int.Parse(pair.Key), slotSuits);
                }
            }

            if (jsonData.ContainsKey(k_keyLogDate))
            {
                m_logDate = JsonWrapper.AsDateTime(jsonData[k_keyLogDate]);
            }

            AddDefaultValues();
        }

        /// <summary>
        /// Clears everything except m_logDate, which survives a reset.
        /// </summary>
        protected override void ClearInternal()
        {
            m_characters.Clear();
            m_defeated.Clear();
            m_unlockedLeagues.Clear();
            m_unlockedTrainings.Clear();
            m_unlockedBodies.Clear();
            m_revealedBodies.Clear();
            m_unlockedHairs.Clear();
            m_revealedHairs.Clear();
            m_unlockedSuits.Clear();
            m_revealedSuits.Clear();
            m_newBodies.Clear();
            m_newHairs.Clear();
            m_newSuits.Clear();
            // Stats are reset in place rather than replaced, so a reference taken from the Stats
            // property stays valid after a clear.
            m_playerStats.Reset();

            AddDefaultValues();
        }

        private void AddDefaultValues()
        {

        }
    }
}
