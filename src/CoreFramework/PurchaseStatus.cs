namespace CoreFramework
{
	public enum PurchaseStatus
	{
		Success,
		InvalidReceipt,
		/// <summary>The store did not charge the player.</summary>
		Failed
	}
}
