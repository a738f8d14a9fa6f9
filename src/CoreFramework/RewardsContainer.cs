using System.Collections.Generic;

namespace CoreFramework
{
	/// <summary>
	/// Amounts per currency ID that something gives.
	/// </summary>
	public sealed class RewardsContainer
	{
		public Dictionary<string, int> m_currencies = new Dictionary<string, int>();

		/// <summary>
		/// 0 for a currency that is not among the rewards.
		/// </summary>
		public int GetCurrencyAmount(string currencyID)
		{
			int amount = 0;
			m_currencies.TryGetValue(currencyID, out amount);
			return amount;
		}
	}
}
