/*
 * Extends the base match counters with two running totals of custom spending, one per currency,
 * and writes them into the same serialized dictionary under their own keys.
 */
using System.Collections.Generic;

using CoreFramework.Json;

namespace JaldaZa
{
	public sealed class PlayerStatsModel : StatsModel
	{
		//--- Properties ---//
		public int m_customCredits { get; private set; }
		public int m_customPremium { get; private set; }

		//--- Constants ---//
		private const string k_keySpendCustomCredits = "Cred";
		private const string k_keySpendCustomPremium = "Prem";

		//----- Methods -----//
		public PlayerStatsModel() { }

		/// <summary>
		/// Only the exact strings "credits" and "premium" count, case-sensitively; any other
		/// currency is ignored. The amount is added as given, so a negative amount lowers the
		/// total.
		/// </summary>
		public void AddSpendCustom(string currency, int amount)
		{
			if (currency == "credits")
			{
				m_customCredits += amount;
			}
			else if (currency == "premium")
			{
				m_customPremium += amount;
			}
		}

		public override void Reset()
		{
			base.Reset();
			
			m_customCredits = m_customPremium = 0;
		}

		#region ISerializable Methods
		public override object Serialize()
		{
			Dictionary<string, object> rootDict = JsonWrapper.AsDictionary(base.Serialize());

			// Dictionary.Add throws on a key already present, so these keys must stay different
			// from the base class keys.
			rootDict.Add(k_keySpendCustomCredits, m_customCredits);
			rootDict.Add(k_keySpendCustomPremium, m_customPremium);

			return rootDict;
		}

		public override void Deserialize(object data)
		{
			base.Deserialize(data);
			
			Dictionary<string, object> dict = JsonWrapper.AsDictionary(data);
			m_customCredits = JsonWrapper.AsInt(JsonWrapper.GetValueOrDefault(dict, k_keySpendCustomCredits, 0));
			m_customPremium = JsonWrapper.AsInt(JsonWrapper.GetValueOrDefault(dict, k_keySpendCustomPremium, 0));
		}
		#endregion
	}
}
