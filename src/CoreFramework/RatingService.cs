using CoreFramework.Json;

namespace CoreFramework
{
	/// <summary>
	/// Asks the player to rate the game with the popup m_popupID; a yes opens the store's rating page.
	/// Whether a request was made is saved with the player's data, so RequestRating asks only once.
	/// </summary>
	public class RatingService : Service
	{
		private const string k_keyRating = "Rating";
		private const string k_keyRequested = "Requested";

		public string m_popupID = PopupIdentifiers.k_popupRate;

		private bool m_requested = false;

		public bool Requested
		{
			get { return m_requested; }
		}

		public override void OnCompleteInitialisation()
		{
			GlobalDirector.Service<ConnectionService>().CallWhenConnected(() =>
				GlobalDirector.Service<ServerDataService>().RetrievePlayerUserData(k_keyRating, data =>
					m_requested = data.GetValueOrDefault(k_keyRequested, false).AsBool()));
		}

		public void RequestRating()
		{
			if (!m_requested)
			{
				ShowRating();
			}
		}

		/// <summary>
		/// Shows the popup even when a request was made before (the settings button).
		/// </summary>
		public void ForceRating()
		{
			ShowRating();
		}

		private void ShowRating()
		{
			m_requested = true;
			GlobalDirector.Service<ServerDataService>().UpdateUserData(k_keyRating, new JsonDictionary() { { k_keyRequested, true } });

			var popup = GlobalDirector.Service<PopupService>().QueuePopup(m_popupID) as PopupYesNoView;
			if (popup != null)
			{
				popup.OnPopupConfirmed += Backends.StoreRatingStub.OpenRatingPage;
			}
		}
	}
}
