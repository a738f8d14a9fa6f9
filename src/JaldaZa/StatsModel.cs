/*
 * Keeps per-player match counters for wins, forfeits, losses, revives and training, derives a win
 * ratio from them, and converts them to and from a string-keyed dictionary for JSON storage.
 * Counters rise only through the Add methods and return to zero only through Reset or by loading
 * data.
 */
using System.Collections.Generic;

using CoreFramework.Json;

namespace JaldaZa
{
	public class StatsModel : ISerializable
	{
		//--- Properties ---//
		public int m_victories { get; private set; }
		public int m_forfeit { get; private set; }
		public int m_defeats { get; private set; }
		public int m_revives { get; private set; }
		public int m_train { get; private set; }
		
		//--- Constants ---//
		private const string k_keyVictories = "Wins";
		private const string k_keyForfeit = "Forfeit";
		private const string k_keyDefeats = "Losses";
		private const string k_keyRevive = "Revives";
		private const string k_keyTrain = "Train";

		//----- Methods -----//
		public StatsModel() { Reset(); }

		public virtual void Reset()
		{
			m_victories = m_defeats = m_forfeit = m_revives = m_train = 0;
		}

		public void AddVictory() { ++m_victories; }
		
		public void AddForfeit() { ++m_forfeit; }
		
		public void AddDefeat() { ++m_defeats; }
		
		public void AddRevive() { ++m_revives; }
		
		public void AddTraining() { ++m_train; }

		public float GetWinLossRatio()
		{
			// Forfeits count as losses, while revives and training are left out. For example, 3
			// wins, 1 defeat and 0 forfeits give 3 / 4 = 0.75, and no games at all give 0 rather
			// than a division by zero.
			return m_victories + m_defeats + m_forfeit > 0 ? (float)m_victories / (m_victories + m_defeats + m_forfeit) : 0;
		}

		#region ISerializable Methods
		public virtual object Serialize()
		{
			JsonDictionary dict = new JsonDictionary()
			{
				{ k_keyVictories, m_victories },
				{ k_keyForfeit, m_forfeit },
				{ k_keyDefeats, m_defeats },
				{ k_keyRevive, m_revives },
				{ k_keyTrain, m_train }
			};
			return dict;
		}

		public virtual void Deserialize(object data)
		{
			// A key missing from the data reads as 0, so partial data still loads every counter.
			Dictionary<string, object> dict = JsonWrapper.AsDictionary(data);
			m_victories = JsonWrapper.AsInt(JsonWrapper.GetValueOrDefault(dict, k_keyVictories, 0));
			m_forfeit = JsonWrapper.AsInt(JsonWrapper.GetValueOrDefault(dict, k_keyForfeit, 0));
			m_defeats = JsonWrapper.AsInt(JsonWrapper.GetValueOrDefault(dict, k_keyDefeats, 0));
			m_revives = JsonWrapper.AsInt(JsonWrapper.GetValueOrDefault(dict, k_keyRevive, 0));
			m_train = JsonWrapper.AsInt(JsonWrapper.GetValueOrDefault(dict, k_keyTrain, 0));
		}
		#endregion
	}
}
