/*
 * Shows a character's name, league, confidence and record in TextMeshPro fields, fed either from a
 * live CharacterModel or from static CharacterData. Each Initialise overload sets
 * m_characterModel, and whether it is null decides which source the display methods read. Those
 * protected display methods are virtual so subclasses can change the formatting.
 */
using System;
using UnityEngine;
using CoreFramework;
using CoreFramework.FSM;
using FrameworkOverlay;
using UnityEngine.UI;
using TMPro;

namespace JaldaZa
{
    public class CharacterInfoView : MonoBehaviour
    {
        protected const string k_stateNone = "none";
        protected const string k_costFormat = "{0} {1}";

        /// <summary>
        /// TextMeshPro rich-text strings with an inline sprite tag; the max variant adds the
        /// maximum in brackets.
        /// </summary>
        private const string k_hpFormat = "{0} <sprite=\"Game\" name=\"confidence\">";
        private const string k_hpMaxFormat = "{0} <sprite=\"Game\" name=\"confidence\"> (max: {1})";

        #region Members
        [Header("Character Info View")]
        [SerializeField]
        protected TextMeshProUGUI m_name = null;

        [SerializeField]
        protected TextMeshProUGUI m_league = null;

        [SerializeField]
        protected TextMeshProUGUI m_hp = null;

        [SerializeField]
        protected TextMeshProUGUI m_maxHP = null;

        [SerializeField]
        protected TextMeshProUGUI m_stats = null;

        [SerializeField]
        protected StateComponent m_stateComponent = null;

        protected CharacterModel m_characterModel = null;
        protected CharacterData m_characterData = null;
        #endregion

        #region Properties
        public string m_characterID { get; protected set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Model-backed setup: it also takes the data and id from the model and writes the
        /// victories, forfeits and defeats line, which the data overload leaves as it was.
        /// </summary>
        public virtual void Initialise(CharacterModel characterModel)
        {
            m_characterModel = characterModel;
            m_characterData = characterModel.m_characterData;
            m_characterID = characterModel.m_id;

            m_name.SafeText(characterModel.m_name);
            m_league.SafeText(LocalisationExtension.LocaliseGame(characterModel.m_league));
            UpdateStats();

            StatsModel stats = characterModel.Stats;
            m_stats.SafeText(LocalisationExtension.LocaliseGame("StatInfoFormat"), stats.m_victories, stats.m_forfeit, stats.m_defeats);
        }

        /// <summary>
        /// Clears any earlier model so the display methods fall back to the data's base HP.
        /// </summary>
        public virtual void Initialise(CharacterData characterData)
        {
            m_characterModel = null;
            m_characterData = characterData;

            m_characterID = characterData.m_id;

            m_name.SafeText(characterData.m_name);
            m_league.SafeText(LocalisationExtension.LocaliseGame(characterData.m_league));
            UpdateStats();
        }

        public virtual void UpdateStats()
        {
            m_hp.SafeText(GetHPDisplay());
            m_maxHP.SafeText(GetMaxDisplay());
        }

        /// <summary>
        /// Raises the stored id so listeners know which character was tapped.
        /// </summary>
        public virtual void OnTapped()
        {
            OnTapRequested.SafeInvoke(m_characterID);
        }

        public void SetName(string name)
        {
            m_name.SafeText(name);
        }
        #endregion

        #region State Methods
        public void SetState(string state)
        {
            m_stateComponent.SafeState(state);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// With a model, shows current HP and its max; without one, shows base HP from the data, so
        /// one of the Initialise overloads must have run first.
        /// </summary>
        protected virtual string GetHPDisplay()
        {
            if(m_characterModel != null)
            {
                return string.Format(k_hpMaxFormat, m_characterModel.m_currentHP, m_characterModel.m_maxHP);
            }

            return string.Format(k_hpFormat, m_characterData.m_baseHP);
        }

        protected virtual string GetMaxDisplay()
        {
            if(m_characterModel != null)
            {
                return string.Format(k_hpFormat, m_characterModel.m_maxHP);
            }

            return string.Format(k_hpFormat, m_characterData.m_baseHP);
        }
        #endregion

        #region Exposed Events
        public event Action<string> OnTapRequested = null;
        #endregion
    }
}
