using CoreFramework;

namespace FrameworkOverlay
{
	/// <summary>
	/// The startup scene's director: waits for the language (OnLanguageLoaded), then signs in, connects
	/// with the player's saved data and waits for the player's progress to call OnSuccessfullyConnected.
	/// </summary>
	public class StartupLocalDirector : LocalDirector
	{
		protected LocalisationService m_localisationService = null;

		private ConnectionService m_connectionService = null;

		protected override void OnRegisteringLocalServices()
		{
			m_localisationService = GlobalDirector.Service<LocalisationService>();
			m_connectionService = GlobalDirector.Service<ConnectionService>();
		}

		protected override void StartInitialisedState()
		{
			if (m_localisationService.m_loaded)
			{
				OnLanguageReady();
			}
			else
			{
				m_localisationService.OnLanguageChanged += OnLanguageReady;
			}
		}

		protected virtual void OnLanguageLoaded()
		{
		}

		protected virtual void OnSuccessfullyConnected()
		{
		}

		private void OnLanguageReady()
		{
			m_localisationService.OnLanguageChanged -= OnLanguageReady;
			OnLanguageLoaded();
			m_connectionService.CallWhenConnected(OnConnected);
			m_connectionService.Connect();
		}

		private void OnConnected()
		{
			// The player's progress is loaded once connected; the game starts only after it is.
			GlobalDirector.Service<PlayerProgressionService>().CallWhenConnected(OnSuccessfullyConnected);
		}
	}
}
