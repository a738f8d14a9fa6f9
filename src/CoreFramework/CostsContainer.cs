using System.Collections.Generic;

namespace CoreFramework
{
	/// <summary>
	/// Amounts per currency ID that something costs.
	/// </summary>
	public sealed class CostsContainer
	{
		public Dictionary<string, int> m_currencies = new Dictionary<string, int>();
	}
}
