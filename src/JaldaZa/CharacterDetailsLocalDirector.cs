/*
 * Scene entry point for character details: it registers the training factory, waits until a
 * connection is available and then builds the controller for the slot in s_characterIndex. Other
 * scenes set the static fields before switching here.
 */
using CoreFramework;
using FrameworkOverlay;
using UnityEngine;

namespace JaldaZa
{
	public sealed class CharacterDetailsLocalDirector : LocalDirector
	{
		public static int s_characterIndex = 0;
		public static bool s_delayLeagueProgress;

		[SerializeField]
		private CharacterDetailsView m_View;

		private SettingsService m_settingsService;

		protected override void OnRegisteringLocalServices()
		{
			m_factorySupplier.RegisterFactory<TrainingFactory>();
			m_settingsService = GlobalDirector.Service<SettingsService>();
		}

		protected override void StartInitialisedState()
		{
			ConnectionService connectionService = GlobalDirector.Service<ConnectionService>();
			connectionService.CallWhenConnected(() =>
				{
					InitialiseScene();
				});
		}

		private void InitialiseScene()
		{
			m_settingsService.OnSettingsLoaded -= InitialiseScene;

			// The controller reads s_delayLeagueProgress while it is constructed, so clearing it
			// afterwards limits the delay to this one scene entry.
			new CharacterDetailsController(this, m_View, s_characterIndex);
			s_delayLeagueProgress = false;
		}
	}
}
