/*
 * An amount of one currency, which BankService can check, deposit, withdraw or mark pending, and
 * which round-trips through JsonWrapper dictionaries.
 */
using System;
using CoreFramework.Json;

namespace CoreFramework
{
    /// <summary>
    /// An amount of one currency, e.g. a cost or a reward. JSON form: {"CurrencyID": "credits",
    /// "Value": 100}.
    /// </summary>
    [Serializable]
    public class CurrencyItem : ISerializable
    {
        private const string k_keyCurrencyID = "CurrencyID";
        private const string k_keyValue = "Value";

        public string m_currencyID;
        public int m_value;

        public CurrencyItem()
        {
        }

        public CurrencyItem(string currencyID, int value)
        {
            m_currencyID = currencyID;
            m_value = value;
        }

        /// <summary>
        /// Only exactly 0 counts as free; a negative value does not.
        /// </summary>
        public bool IsFree()
        {
            return m_value == 0;
        }

        public object Serialize()
        {
            return new JsonDictionary
            {
                { k_keyCurrencyID, m_currencyID },
                { k_keyValue, m_value }
            };
        }

        /// <summary>
        /// Missing keys read as defaults: no CurrencyID gives null and no Value gives 0. A Value
        /// stored as the string "100" still converts to 100.
        /// </summary>
        public void Deserialize(object data)
        {
            var dictionary = data.AsDictionary();
            m_currencyID = dictionary.GetString(k_keyCurrencyID);
            m_value = dictionary.GetInt(k_keyValue);
        }
    }
}
