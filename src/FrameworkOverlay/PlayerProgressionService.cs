using System.Collections.Generic;

using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
	/// <summary>
	/// Base of the game's progress: loads the player's saved progress once connected, then reports
	/// itself connected. A player with nothing saved is new and gets the start currencies. Saves
	/// are batched: RequestSave marks the progress and ServiceUpdate writes it at most once a frame.
	/// </summary>
	public abstract class PlayerProgressionService : ConnectedService
	{
		private const string k_keyProgress = "Progress";
		private const string k_keyTutorial = "TutorialDone";
		private const string k_keyPurchase = "PurchaseMade";

		protected AchievementService m_achievementService = null;
		protected MetricsService m_metricsService = null;

		private ServerDataService m_serverDataService = null;
		private BankService m_bankService = null;

		private Dictionary<string, int> m_startCurrencies = new Dictionary<string, int>();

		private bool m_loaded = false;
		private bool m_requestSave = false;

		public bool TutorialDone { get; private set; }
		public bool PurchaseMade { get; private set; }

		public override void OnCompleteInitialisation()
		{
			m_achievementService = GlobalDirector.Service<AchievementService>();
			m_metricsService = GlobalDirector.Service<MetricsService>();
			m_serverDataService = GlobalDirector.Service<ServerDataService>();
			m_bankService = GlobalDirector.Service<BankService>();

			GlobalDirector.Service<ConnectionService>().CallWhenConnected(RetrieveProgress);
		}

		public override void ServiceUpdate()
		{
			if (m_requestSave)
			{
				m_requestSave = false;

				var jsonData = SerializeInternal();
				jsonData[k_keyTutorial] = TutorialDone;
				jsonData[k_keyPurchase] = PurchaseMade;

				m_serverDataService.UpdateUserData(k_keyProgress, jsonData);
			}
		}

		public void AddStartCurrency(string currencyID, int amount)
		{
			m_startCurrencies[currencyID] = amount;
		}

		public void RequestSave()
		{
			// Nothing is written before the saved progress has loaded, so it cannot be overwritten.
			m_requestSave = m_loaded;
		}

		public void Clear()
		{
			TutorialDone = false;
			ClearInternal();
			RequestSave();
		}

		public void SetTutorialCompleted()
		{
			if (!TutorialDone)
			{
				TutorialDone = true;
				m_metricsService.LogEvent(MetricsIdentifiers.k_finishedTutorial);
				RequestSave();
			}
		}

		public void ResetTutorial()
		{
			TutorialDone = false;
			RequestSave();
		}

		/// <summary>
		/// Called once a purchase has been paid.
		/// </summary>
		public void SetPurchaseMade()
		{
			PurchaseMade = true;
			RequestSave();
		}

		protected abstract Dictionary<string, object> SerializeInternal();
		protected abstract void DeserializeInternal(Dictionary<string, object> jsonData);
		protected abstract void ClearInternal();

		private void RetrieveProgress()
		{
			m_serverDataService.RetrievePlayerUserData(k_keyProgress, (data) =>
				{
					m_loaded = true;

					if (data.Count == 0)
					{
						foreach (var currency in m_startCurrencies)
						{
							m_bankService.Deposit(currency.Key, currency.Value);
						}

						RequestSave();
					}
					else
					{
						TutorialDone = data.ContainsKey(k_keyTutorial) && data.GetBool(k_keyTutorial);
						PurchaseMade = data.ContainsKey(k_keyPurchase) && data.GetBool(k_keyPurchase);
						DeserializeInternal(data);
					}

					OnConnected();
				});
		}
	}
}
