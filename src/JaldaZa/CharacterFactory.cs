/*
 * Builds character controllers, opponent models and mannequin views from metadata and prefabs.
 * OnCompleteInitialisation must run first, because it caches the metadata loaders and the outfit,
 * name and settings services that the other methods use. The CreateCharacter overloads chain from
 * id to data to model to controller, and the last one instantiates the character prefab, passing
 * the model's id to the loader. CreateRandomCharacter builds a model with a random outfit, scale
 * and HP scaled from the player, then hands it to the same chain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CoreFramework;
using CoreFramework.FSM;
using FrameworkOverlay;

namespace JaldaZa
{
    public sealed class CharacterFactory : CoreFramework.Factory
    {
        private const string k_characterPrefabPath = "Prefabs/WomanTest01";

        private const string k_recruitPrefabPath = "Prefabs/RecruitItem";
        private const string k_fightChoicePrefabPath = "Prefabs/FightChoiceItem";
        private const string k_mannequinPrefabPath = "Prefabs/Mannequin";

        private CharacterDataLoader m_characterLoader = null;
        private OutfitDataLoader m_outfitLoader = null;

        private OutfitService m_outfitService = null;
        private NameService m_nameService = null;
        private GameSettingsService m_settingsService = null;

        #region Factory Methods
        protected override void OnCompleteInitialisation()
        {
            // The as casts give null rather than throwing when a registered loader is of another
            // type.
            m_characterLoader = GlobalDirector.Service<MetadataService>().GetLoader<CharacterData>() as CharacterDataLoader;
            m_outfitLoader = GlobalDirector.Service<MetadataService>().GetLoader<OutfitData>() as OutfitDataLoader;

            m_outfitService = GlobalDirector.Service<OutfitService>();
            m_nameService = GlobalDirector.Service<NameService>();
            m_settingsService = GlobalDirector.Service<GameSettingsService>();
        }

        public CharacterController CreateCharacter(string characterID)
        {
            CharacterData data = m_characterLoader.GetItem(characterID);
            return CreateCharacter(data);
        }

        public CharacterController CreateCharacter(CharacterData characterData)
        {
            // Each call makes a fresh model, so two controllers built from the same data do not
            // share state.
            CharacterModel model = new CharacterModel();
            model.SetCharacterData(characterData);

            return CreateCharacter(model);
        }

        public CharacterController CreateCharacter(CharacterModel characterModel)
        {
            // The instantiated prefab must carry a CharacterView; the controller pairs that view
            // with the model passed in.
            GameObject prefab = ResourceUtils.LoadAndInstantiateGameObject(k_characterPrefabPath, characterModel.m_id);
            CharacterView view = prefab.GetComponent<CharacterView>();

            CharacterController controller = new CharacterController(view, characterModel);
            return controller;
        }

        public CharacterController CreateRandomCharacter(CharacterModel playerModel, string leagueID)
        {
            CharacterModel characterModel = new CharacterModel();

            // All random opponents share this id and are marked as outside progression.
            characterModel.m_id = "ExtraOpponent";
            characterModel.m_progressionCharacter = false;

            characterModel.SetName(m_nameService.GetRandomName());
            characterModel.SetLeague(leagueID);

            // Suits come from the outfits unlocked from the player's league, while body and hair
            // are drawn at random by category.
            List<OutfitData> unlockedSuits = m_outfitService.GetUnlockedOutfitsFromStartLeague(playerModel.m_characterData.m_league);

            OutfitModel outfitModel = new OutfitModel();
            outfitModel.m_bodyIndex = m_outfitLoader.GetRandomItem("Body").m_index;
            outfitModel.m_hairIndex = m_outfitLoader.GetRandomItem("Hair").m_index;
            outfitModel.m_suitIndex = unlockedSuits.GetRandom().m_index;

            characterModel.SetOutfit(outfitModel);
            characterModel.m_scale = UnityEngine.Random.Range(m_settingsService.m_scaleMin, m_settingsService.m_scaleMax);

            // The HP bonus rounds maxHP × roll up to the next multiple of 100. A player max of
            // 2450 and a roll of 0.3 give 735, then 7.35 after dividing by 100, a ceiling of 8,
            // and so 800; this amount is added to both max and current HP.
            float randomModPercentage = UnityEngine.Random.Range(m_settingsService.m_randomHPMin, m_settingsService.m_randomHPMax);
            int randomModHP = Mathf.CeilToInt((playerModel.m_maxHP * randomModPercentage) / 100) * 100;

            characterModel.IncreaseMaxHP(randomModHP);
            characterModel.IncreaseCurrentHP(randomModHP);

            return CreateCharacter(characterModel);
        }

        #region Character Data Members
        /// <summary>
        /// Returns the league's non-purchasable characters in loader order, or an empty list when
        /// there are none.
        /// </summary>
        public List<CharacterData> GetFightChoices(string leagueID)
        {
            List<CharacterData> choices = new List<CharacterData>();

            List<CharacterData> characters = m_characterLoader.GetLeagueCharacters(leagueID);
            foreach (CharacterData data in characters)
            {
                if (!data.m_purchasable)
                {
                    choices.Add(data);
                }
            }

            return choices;
        }

        /// <summary>
        /// Returns the first purchasable character whose league matches, or null when none does.
        /// </summary>
        public CharacterData GetRecruitData(string leagueID)
        {
            CharacterData recruitData = null;

            List<CharacterData> characters = m_characterLoader.GetPurchasableCharacters();
            foreach (CharacterData data in characters)
            {
                if (data.m_league == leagueID)
                {
                    recruitData = data;
                    break;
                }
            }

            return recruitData;
        }
        #endregion

        public MannequinView CreateMannequin()
        {
            GameObject prefab = ResourceUtils.LoadAndInstantiateGameObject(k_mannequinPrefabPath);
            MannequinView view = prefab.GetComponent<MannequinView>();

            return view;
        }

        /// <summary>
        /// SetParent with worldPositionStays false keeps the prefab's local layout under the new
        /// parent; the result is returned typed as CharacterView.
        /// </summary>
        public CharacterView CreateMannequin(Transform parent)
        {
            MannequinView view = CreateMannequin();
            view.transform.SetParent(parent, false);

            return view;
        }
        #endregion

        #region Private Methods
        private CharacterInfoView CreateCharacterInfo(string characterID, string prefabPath)
        {
            CharacterData data = m_characterLoader.GetItem(characterID);
            return CreateCharacterInfo(data, prefabPath);
        }

        /// <summary>
        /// Instantiates the given prefab with the data's id and fills it from the data, so the view
        /// shows base HP rather than model values.
        /// </summary>
        private CharacterInfoView CreateCharacterInfo(CharacterData characterData, string prefabPath)
        {
            GameObject prefab = ResourceUtils.LoadAndInstantiateGameObject(prefabPath, characterData.m_id);
            CharacterInfoView view = prefab.GetComponent<CharacterInfoView>();

            view.Initialise(characterData);

            return view;
        }
        #endregion
    }
}
