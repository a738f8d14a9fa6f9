/*
 * Holds one training's metadata parsed from JSON: the display name, the unlock and train costs,
 * the rank names and thresholds, the rewards, and a map from difficulty to league. Serialize
 * returns null, so this type produces no JSON of its own.
 */
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;

namespace JaldaZa
{
    public sealed class TrainingData : IMetaDataSerializable, ISerializable
    {
        const string k_keyName = "Name";
        const string k_keyUnlockCost = "UnlockCost";
        const string k_keyTrainCost = "TrainCost";
        const string k_keyRankings = "Rankings";
        const string k_keyThresholds = "Thresholds";
        const string k_keyRewards = "Rewards";
        const string k_keyDifficulties = "Leagues";

        public string m_id { get; set; }
        public string m_name { get; private set; }
        public string m_league { get; private set; }
        public CurrencyItem m_trainCost { get; private set; }
        public CurrencyItem m_unlockCost { get; private set; }
        public List<string> m_rankings { get; private set; }
        public List<float> m_thresholds { get; private set; }
        public Dictionary<string, string> m_difficulties { get; private set; }
        public Dictionary<string, int> m_rewards { get; private set; }

        public object Serialize()
        {
            return null;
        }

        public void Deserialize(object data)
        {
            Dictionary<string, object> dict = JsonWrapper.AsDictionary(data, true);

            // A missing cost key leaves a default CurrencyItem rather than null.
            m_unlockCost = new CurrencyItem();
            if (dict.ContainsKey(k_keyUnlockCost))
            {
                m_unlockCost.Deserialize(dict[k_keyUnlockCost]);
            }

            m_trainCost = new CurrencyItem();
            if (dict.ContainsKey(k_keyTrainCost))
            {
                m_trainCost.Deserialize(dict[k_keyTrainCost]);
            }

            m_name = dict.GetValue(k_keyName).AsString();
            m_rankings = dict.GetValue(k_keyRankings).AsList<string>();
            m_thresholds = dict.GetValue(k_keyThresholds).AsList<float>();
            m_rewards = dict.GetValue(k_keyRewards).AsDictionary<string, int>();

            // The JSON key is Leagues, but its entries are stored in m_difficulties, keyed by
            // difficulty ID such as Easy.
            Dictionary<string, object> leagues = dict.GetValue(k_keyDifficulties).AsDictionary(true);
            m_difficulties = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> league in leagues)
            {
                m_difficulties.Add(league.Key, league.Value.AsString());
            }

            // Requires an Easy entry. Without one, the Dictionary indexer throws
            // KeyNotFoundException during Deserialize.
            m_league = m_difficulties[TrainingIdentifiers.k_easy];
        }
    }
}
