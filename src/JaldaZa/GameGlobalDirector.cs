/*
 * Adds the game's own setup to the overlay director's service stage. After the base registers the
 * framework defaults, it adds overlay and game services, the energy service and the character
 * factory. It then sets up bank currencies, metrics currencies and item types, starting balances
 * and metadata loaders, and cancels all local notifications. The training-token energy container
 * is registered once the energy service connects, and again each time its containers are cleared.
 */
using UnityEngine;

using CoreFramework;
using FrameworkOverlay;

namespace JaldaZa
{
	/// <summary>
	/// Overlay Global Director.
	/// Will hold all references to the Overlay Services and Factories
	/// </summary>
	public sealed class GameGlobalDirector : OverlayGlobalDirector
	{
		[SerializeField] private bool m_debugStart = false;

		private DropEnergyService m_energyService = null;

		protected override void OnStartAddServicesState()
		{
			base.OnStartAddServicesState(); 	//framework default
	
			//Overlay Services
			m_serviceSupplier.RegisterService<ResourceService>();
			m_serviceSupplier.RegisterService<FirstEncounterService>();
			m_serviceSupplier.RegisterService<TutorialService>();
			m_serviceSupplier.RegisterService<InventoryService>();
		
			m_serviceSupplier.RegisterService<GameTransactionService>();

			//Game Services
			m_serviceSupplier.RegisterService<GameSettingsService>();

			m_serviceSupplier.RegisterService<SlotsService>();
			m_serviceSupplier.RegisterService<OutfitService>();

			m_serviceSupplier.RegisterService<TrainingService>();

			m_serviceSupplier.RegisterService<LeagueService>();

			m_serviceSupplier.RegisterService<NameService>();

			var ratingService = m_serviceSupplier.RegisterService<RatingService>();
			ratingService.m_popupID = PopupIdentifiers.k_popupGameRate;

			//Energy
			m_energyService = m_serviceSupplier.RegisterService<DropEnergyService>();
			// DropEnergyService reports connected only after loading saved energies, so
			// RegisterEnergy finds any saved training-token container and replaces it only if a
			// setting differs. OnCleared adds the container back after Clear empties the set.
			m_energyService.CallWhenConnected(RegisterEnergies);
			m_energyService.OnCleared += RegisterEnergies;

			//Factories
			m_factorySupplier.RegisterFactory<CharacterFactory>();

			//Banking & Metrics
			var bankService    = m_serviceSupplier.RegisterService<UserBankService>();
			bankService.RegisterCurrency(OverlayBankIdentifiers.k_currencyCredits);
			bankService.RegisterCurrency(OverlayBankIdentifiers.k_currencyPremium);
			bankService.RegisterCurrency(OverlayBankIdentifiers.k_currencyTrainingToken);

            // MetricsService is fetched here rather than registered, so it must already be
            // registered by the time this runs; the base call at the top runs first.
            var metricsService = m_serviceSupplier.GetService<MetricsService>();
            metricsService.RegisterCurrency(OverlayBankIdentifiers.k_currencyPremium);
			metricsService.RegisterCurrency(OverlayBankIdentifiers.k_currencyTrainingToken);

			metricsService.RegisterItemType(MetricsIdentifiers.k_fight);
			metricsService.RegisterItemType(MetricsIdentifiers.k_outfits);
			metricsService.RegisterItemType(MetricsIdentifiers.k_recruit);
			metricsService.RegisterItemType(MetricsIdentifiers.k_unlock);

			//Progress, used mainly for tutorial tracking
			var progressService = m_serviceSupplier.RegisterService<GameProgressService>();
			progressService.AddStartCurrency(OverlayBankIdentifiers.k_currencyCredits, 200);
			progressService.AddStartCurrency(OverlayBankIdentifiers.k_currencyPremium, 10);
			progressService.AddStartCurrency(OverlayBankIdentifiers.k_currencyTrainingToken, 2);

			//Clear notifications
			var notificationService = GetService<LocalNotificationService>();
			notificationService.CancelAll();

			//Metadata loaders
			m_metadataService.SetDefaultLoader(typeof(CharacterData), typeof(CharacterDataLoader));
			m_metadataService.SetDefaultLoader(typeof(TrainingData), typeof(TrainingDataLoader));
			m_metadataService.SetDefaultLoader(typeof(OutfitData), typeof(OutfitDataLoader));
			m_metadataService.SetDefaultLoader(typeof(LeagueData), typeof(LeagueDataLoader));
		}

		private void RegisterEnergies()
		{
			// One training token every 450 s up to 5, so an empty container fills in 5 × 450 =
			// 2250 s. With auto-collect, each drop is deposited straight into the bank, capped at
			// 5 minus the current balance.
			m_energyService.RegisterEnergy(OverlayBankIdentifiers.k_currencyTrainingToken, 
				new EnergyContainer()
				{
					m_currencyID = OverlayBankIdentifiers.k_currencyTrainingToken,
					m_autoCollect = true,
					m_dropAmount = 1,
					m_maxCapacity = 5,
					m_dropSeconds = 450
				});
		}
	}
}
