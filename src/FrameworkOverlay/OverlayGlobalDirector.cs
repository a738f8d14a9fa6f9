using CoreFramework;

namespace FrameworkOverlay
{
	/// <summary>
	/// The global director of a game on the overlay: it registers the framework's services, which the
	/// game's director then adds its own to.
	/// </summary>
	public abstract class OverlayGlobalDirector : GlobalDirector
	{
		protected override void OnStartAddServicesState()
		{
			base.OnStartAddServicesState();

			m_metadataService = m_serviceSupplier.RegisterService<MetadataService>();

			m_serviceSupplier.RegisterService<MetricsService>();
			m_serviceSupplier.RegisterService<LocalNotificationService>();

			m_serviceSupplier.RegisterService<AudioService>();
			m_serviceSupplier.RegisterService<SceneService>();
			m_serviceSupplier.RegisterService<PopupService>();
			m_serviceSupplier.RegisterService<InputService>();
			m_serviceSupplier.RegisterService<TimeService>();
			m_serviceSupplier.RegisterService<LocalisationService>();

			m_serviceSupplier.RegisterService<ConnectionService>();
			m_serviceSupplier.RegisterService<LoginService>();
			m_serviceSupplier.RegisterService<ServerDataService>();

			m_serviceSupplier.RegisterService<AdService>();
			m_serviceSupplier.RegisterService<IAPService>();
			m_serviceSupplier.RegisterService<AchievementService>();
			m_serviceSupplier.RegisterService<UserMessageService>();
		}
	}
}
