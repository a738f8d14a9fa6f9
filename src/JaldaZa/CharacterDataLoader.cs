/*
 * Loads every CharacterData under Metadata/Characters/ at init and offers filtered lists. Each
 * query runs FindAll over GetAllItems and returns a new list in the same order. The purchasable
 * and fightable queries are complements of each other.
 */
using System.Collections.Generic;
using CoreFramework;

namespace JaldaZa
{
    public sealed class CharacterDataLoader : MetadataLoader<CharacterData>
    {
        private const string k_jsonMetadataFolderPath = "Metadata/Characters/";

        protected override void Init()
        {
            m_dataPath = k_jsonMetadataFolderPath;
            m_loaderBehaviour = LoaderBehaviour.LoadAllAtInit;
        }

        #region Public

        public List<CharacterData> GetPurchasableCharacters()
        {
            return GetAllItems().FindAll(data =>
            {
                return data.m_purchasable;
            });
        }

        public List<CharacterData> GetFightableCharacters()
        {
            return GetAllItems().FindAll(data =>
            {
                return !data.m_purchasable;
            });
        }

        /// <summary>
        /// Compares strings exactly, so the match is case-sensitive.
        /// </summary>
        public List<CharacterData> GetLeagueCharacters(string leagueID)
        {
            return GetAllItems().FindAll(data =>
            {
                return data.m_league == leagueID;
            });
        }

        /// <summary>
        /// IDs with no match are skipped. The result follows GetAllItems order, not the order of
        /// characterIDs, and a repeated ID does not repeat a character.
        /// </summary>
        public List<CharacterData> GetCharacters(List<string> characterIDs)
        {
            return GetAllItems().FindAll(data =>
            {
                return characterIDs.Contains(data.m_id);
            });
        }

        #endregion Public
    }
}
