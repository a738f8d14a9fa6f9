/*
 * Holds one league's tuning values (next league id, damage values, spin, tap time, training
 * points, end prize and accepted suit indices) and fills them from a JSON object in Deserialize.
 * Deserialize is the only place that assigns them here. m_id has a public setter and is not read
 * from the JSON.
 */
namespace JaldaZa
{
    using CoreFramework;
    using CoreFramework.Json;
    using System.Collections.Generic;

    public sealed class LeagueData : IMetaDataSerializable, ISerializable
    {
        private const string k_keyNextLeague = "NextLeague";
        private const string k_keyOutfits = "Outfits";

        private const string k_keyBaseDamage = "BaseDmg";
        private const string k_keyDrawDamage = "DrawDmg";
        private const string k_keyTrainPoints = "TrainPoints";
        private const string k_keyTapTime = "TapTime";
        private const string k_keyTrainSpin = "TrainSpin";
        private const string k_keyEndPrize = "EndPrize";
        
        /// <summary>
        /// Deserialize does not set this, so whatever creates the instance must assign it. The
        /// views use it both as the league key and as a localisation key.
        /// </summary>
        public string m_id { get; set; }
        public string m_nextLeague { get; private set; }

        public int m_baseDamage { get; private set; }
        public int m_drawDamage { get; private set; }
        public int m_trainSpin { get; private set; }
        public int m_endGamePrize { get; private set; }
        
        public float m_tapTime { get; private set; }
        
        public Dictionary<string, int> m_trainingPoints { get; private set; }

        public List<int> m_acceptedSuits { get; private set; }

        public object Serialize()
        {
            return null;
        }

        public void Deserialize(object data)
        {
            Dictionary<string, object> values = JsonWrapper.AsDictionary(data);

            m_nextLeague = values.GetString(k_keyNextLeague);
            
            m_baseDamage = values.GetInt(k_keyBaseDamage);
            m_drawDamage = values.GetInt(k_keyDrawDamage);
            m_trainSpin = values.GetInt(k_keyTrainSpin);

            m_tapTime = values.GetFloat(k_keyTapTime);
            
            // Training points come as an object of name-to-int pairs, converted into a dictionary.
            m_trainingPoints = JsonWrapper.AsDictionary<string, int>(JsonWrapper.GetValue(values, k_keyTrainPoints));
            // EndPrize is optional: a missing key yields 0, unlike the numeric keys above, which
            // are read without a default here.
            m_endGamePrize = JsonWrapper.AsInt(JsonWrapper.GetValueOrDefault(values, k_keyEndPrize, 0));
            
            // Outfits is optional too; without it the accepted suit list is empty rather than
            // null, so callers can iterate it without a null check.
            m_acceptedSuits = new List<int>();
            if (values.ContainsKey(k_keyOutfits))
            {
                m_acceptedSuits = JsonWrapper.AsList<int>(values[k_keyOutfits]);
            }
        }
    }
}
