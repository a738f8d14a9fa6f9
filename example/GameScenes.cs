using UnityEngine;
using UnityEngine.SceneManagement;

using FrameworkOverlay;
using JaldaZa;

namespace Example
{
	/// <summary>
	/// The engine's part of the game: its build list of scenes with the root components each holds, the
	/// assets it lacks (it holds studio frames 0 to 2), and the boot (the global director on an object
	/// that survives scene loads, then the Startup scene).
	/// </summary>
	public static class GameScenes
	{
		public static void Register()
		{
			EngineLoop.RegisterScene(SceneIdentifiers.k_overlay);
			EngineLoop.RegisterScene(SceneIdentifiers.k_startup, typeof(GameStartupLocalDirector));
			EngineLoop.RegisterScene(SceneIdentifiers.k_mainMenu, typeof(MainMenuLocalDirector), typeof(DebugMenuView));
			EngineLoop.RegisterScene(SceneIdentifiers.k_shop, typeof(ShopLocalDirector), typeof(WatchForRewardView), typeof(ConvertCurrencyView));
			EngineLoop.RegisterScene(SceneIdentifiers.k_settings, typeof(SettingsLocalDirector));
			EngineLoop.RegisterScene(SceneIdentifiers.k_characterDetails, typeof(CharacterDetailsLocalDirector));
			EngineLoop.RegisterScene(SceneIdentifiers.k_spin, typeof(SpinLocalDirector));
			EngineLoop.RegisterScene(SceneIdentifiers.k_leagues, typeof(LeaguesLocalDirector));
			EngineLoop.RegisterScene(SceneIdentifiers.k_leagueDone, typeof(LeagueDoneLocalDirector));
			EngineLoop.RegisterScene(SceneIdentifiers.k_newJob, typeof(NewJobLocalDirector));
			EngineLoop.RegisterScene(SceneIdentifiers.k_toybox, typeof(ToyboxLocalDirector));
			EngineLoop.RegisterScene(SceneIdentifiers.k_trophies, typeof(TrophiesLocalDirector));
			EngineLoop.RegisterScene(SceneIdentifiers.k_fightChoice, typeof(FightChoiceLocalDirector));
			EngineLoop.RegisterScene(SceneIdentifiers.k_fight, typeof(FightLocalDirector));
			EngineLoop.RegisterScene(SceneIdentifiers.k_training, typeof(TrainingLocalDirector));
			EngineLoop.RegisterScene(SceneIdentifiers.k_customise, typeof(CustomiseLocalDirector));
			EngineLoop.RegisterScene(SceneIdentifiers.k_rewards, typeof(RewardsLocalDirector));
			EngineLoop.RegisterScene(SceneIdentifiers.k_reviewAI, typeof(DebugReviewAI));
			Resources.SetMissing("Prefabs/StudioFrames/StudioFrame3");
		}

		public static GameGlobalDirector Boot()
		{
			var director = new GameObject("GameGlobalDirector").AddComponent<GameGlobalDirector>();
			Object.DontDestroyOnLoad(director.gameObject);
			SceneManager.LoadScene(SceneIdentifiers.k_startup);
			return director;
		}
	}
}
