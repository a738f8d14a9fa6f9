using System.Collections.Generic;

using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
	/// <summary>
	/// The player's bank: balances are saved with the player's user data under "Bank", loaded once
	/// connected and written at most once a frame after a change.
	/// </summary>
	public sealed class UserBankService : BankService
	{
		private ServerDataService m_serverDataService = null;

		private bool m_loaded = false;
		private bool m_requestSave = false;

		public UserBankService()
		{
			// Asked for here, while services are still being registered, so the balances load
			// before any service that waits for the connection can deposit into them.
			GlobalDirector.Service<ConnectionService>().CallWhenConnected(RetrieveBalances);
		}

		public override void OnCompleteInitialisation()
		{
			m_serverDataService = GlobalDirector.Service<ServerDataService>();
		}

		public override void ServiceUpdate()
		{
			if (m_requestSave)
			{
				m_requestSave = false;

				var jsonData = new JsonDictionary();
				foreach (var balance in m_balances)
				{
					jsonData.Add(balance.Key, balance.Value.m_amount);
				}

				m_serverDataService.UpdateUserData(OverlayBankIdentifiers.k_keyBank, jsonData);
			}
		}

		public void RegisterCurrency(string currencyID)
		{
			GetOrAddBalance(currencyID);
		}

		protected override void OnBalanceChanged(string currencyID)
		{
			m_requestSave = m_loaded;

			base.OnBalanceChanged(currencyID);
		}

		private void RetrieveBalances()
		{
			GlobalDirector.Service<ServerDataService>().RetrievePlayerUserData(OverlayBankIdentifiers.k_keyBank, (data) =>
				{
					foreach (var balance in data)
					{
						GetOrAddBalance(balance.Key).m_amount = balance.Value.AsInt();
					}

					m_loaded = true;
				});
		}
	}
}
