namespace CoreFramework
{
	/// <summary>
	/// Base of the game's transaction rules: spends through the player's bank.
	/// </summary>
	public abstract class TransactionService : Service
	{
		protected BankService m_bankService = null;

		public override void OnCompleteInitialisation()
		{
			m_bankService = GlobalDirector.Service<BankService>();
		}
	}
}
