/*
 * Describes one character as loaded from metadata. Deserialize reads a dictionary. Name, league,
 * base HP, index and HP yielded are read directly. Purchasable, champion, prize and scale fall
 * back to defaults when missing. Outfit and cost are nested objects, filled only when their keys
 * are present. Serialize returns null, so data only flows in. CompareTo orders characters by
 * m_index.
 */
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using System;

namespace JaldaZa
{
    public sealed class CharacterData : IMetaDataSerializable, IComparable, ISerializable
    {
        private const string k_keyIndex = "Index";
        private const string k_keyName = "Name";
        private const string k_keyLeague = "League";
        private const string k_keyBaseHP = "BaseHP";
        private const string k_keyHPYielded = "HPYielded";
        private const string k_keyPurchasable = "Purchasable";
        private const string k_keyChampion = "Champion";
        private const string k_keyCost = "Cost";
        private const string k_keyBasePrize = "BasePrize";
        private const string k_keyOutfit = "Outfit";
        private const string k_keyScale = "Scale";

        #region Members

        /// <summary>
        /// Unlike the other members, m_id has a public setter and is not read by Deserialize.
        /// </summary>
        public string m_id { get; set; }
        public string m_name { get; private set; }
        public string m_league { get; private set; }
        public int m_index { get; private set; }
        public int m_baseHP { get; private set; }
        public int m_hpYielded { get; private set; }
        public int m_basePrize { get; private set; }
        public float m_scale { get; private set; }
        public bool m_purchasable { get; private set; }
        public bool m_champion { get; private set; }
        public CurrencyItem m_cost { get; private set; }
        public OutfitModel m_defaultOutfit { get; private set; }

        #endregion Members

        #region IMetaDataSerializable implementation

        public object Serialize()
        {
            return null;
        }

        public void Deserialize(object data)
        {
            var dictionary = data.AsDictionary(true);

            this.m_name = dictionary.GetString(CharacterData.k_keyName);
            this.m_league = dictionary.GetString(CharacterData.k_keyLeague);
            this.m_baseHP = dictionary.GetInt(CharacterData.k_keyBaseHP);
            this.m_index = dictionary.GetInt(CharacterData.k_keyIndex);
            this.m_hpYielded = dictionary.GetInt(CharacterData.k_keyHPYielded);
            // Missing keys give false, false, 0 and 1.0.
            this.m_purchasable = dictionary.GetValueOrDefault(CharacterData.k_keyPurchasable, false).AsBool();
            this.m_champion = dictionary.GetValueOrDefault(CharacterData.k_keyChampion, false).AsBool();
            this.m_basePrize = dictionary.GetValueOrDefault(CharacterData.k_keyBasePrize, 0).AsInt();
            this.m_scale = dictionary.GetValueOrDefault(CharacterData.k_keyScale, 1.0f).AsFloat();

            // Both objects are always created, so m_defaultOutfit and m_cost are never null after
            // Deserialize, even when their keys are absent.
            this.m_defaultOutfit = new OutfitModel();
            if (dictionary.ContainsKey(k_keyOutfit))
            {
                this.m_defaultOutfit.Deserialize(dictionary[k_keyOutfit]);
            }

            this.m_cost = new CurrencyItem();
            if (dictionary.ContainsKey(CharacterData.k_keyCost))
            {
                this.m_cost.Deserialize(dictionary[CharacterData.k_keyCost]);
            }
        }

        #endregion IMetaDataSerializable implementation

        #region IComparable implementation

        /// <summary>
        /// Sorting uses m_index only, so index 2 comes before 5. A null or non-CharacterData
        /// argument leaves characterData null, and the member access then throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            var characterData = obj as CharacterData;
            return this.m_index.CompareTo(characterData.m_index);
        }

        #endregion IComparable implementation

    }
}
