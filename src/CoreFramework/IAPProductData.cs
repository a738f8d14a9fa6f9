namespace CoreFramework
{
	/// <summary>
	/// A product of the shop: its id and rewards from the product list, its texts and price from the store.
	/// </summary>
	public class IAPProductData
	{
		public string m_id;
		public string m_localisedTitle;
		public string m_localisedDescription;
		public string m_localisedPriceString;
		public RewardsContainer m_rewards;
	}
}
