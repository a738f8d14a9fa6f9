using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Backends;
using CoreFramework;
using FrameworkOverlay;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace JaldaZa.Tests
{
	public class TrainingTests
	{
		private static T Field<T>(object owner, string name, Type type = null)
		{
			for (Type t = type ?? owner.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return (T)field.GetValue(owner);
				}
			}
			throw new MissingFieldException(name);
		}

		private static T Placeholder<T>(string name) where T : Component
		{
			return UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/" + name)).GetComponent<T>();
		}

		private static Transform Child(Component owner, string name)
		{
			return owner.transform.Find(name);
		}

		/// <summary>
		/// Recruits the first fighter as the hub does, hands the director its statics as the hub's
		/// training popup does, and loads Training; the scene's view map is filled as the scene
		/// holds it. Steps until the drill has started.
		/// </summary>
		private static TrainingController Open<TView>(GameHarness game, string trainingID, string difficulty, out TView view) where TView : TrainingView
		{
			var fighter = GlobalDirector.Factory<CharacterFactory>().CreateCharacter("Model00").CharacterModel;
			fighter.SetIndex(0);
			fighter.IncreaseMaxHP(fighter.m_characterData.m_hpYielded);
			GlobalDirector.Service<GameProgressService>().AddCharacter(fighter);

			TrainingLocalDirector.s_playerCharacterID = fighter.m_id;
			TrainingLocalDirector.s_trainingID = trainingID;
			TrainingLocalDirector.s_difficulty = difficulty;
			TrainingLocalDirector.s_trainingAds = 0;
			TrainingLocalDirector.s_trainingSpins = 0;

			TView drill = null;
			UnityEngine.Events.UnityAction<Scene, LoadSceneMode> fill = (scene, mode) =>
			{
				var director = UnityEngine.Object.FindObjectOfType<TrainingLocalDirector>();
				drill = Placeholder<TView>(trainingID);
				drill.transform.SetParent(director.transform, false);
				drill.gameObject.SetActive(false);
				Field<DictionaryStringGameObject>(director, "m_trainingView")[trainingID] = drill.gameObject;
			};
			SceneManager.sceneLoaded += fill;
			GlobalDirector.Service<SceneService>().SwitchToScene(SceneIdentifiers.k_training);
			game.StepFrames(1);
			SceneManager.sceneLoaded -= fill;
			view = drill;

			var trainingDirector = UnityEngine.Object.FindObjectOfType<TrainingLocalDirector>();
			return Field<List<Controller>>(trainingDirector, "m_controllers").OfType<TrainingController>().Single();
		}

		/// <summary>
		/// One frame more lets a pending Rewards scene take its statics, so no later test finds them.
		/// The fighter prefab is a blank placeholder, so its sprite sheets find no renderers.
		/// </summary>
		private static void NoErrors(GameHarness game)
		{
			game.StepFrames(1);
			Assert.DoesNotContain(game.m_errors, e => !e.StartsWith("No sprite renderers"));
		}

		/// <summary>
		/// The session's state (Initialising, Training, Trained), or the drill's own with its type.
		/// </summary>
		private static string State(TrainingController controller, Type type = null)
		{
			return Field<object>(Field<object>(controller, "m_fsm", type ?? typeof(TrainingController)), "m_currentState")?.ToString();
		}

		[Fact]
		public void ASessionStartsAfterItsIntroAndEndsInRankRewardsAndTheHub()
		{
			using var game = new GameHarness();
			var controller = Open(game, "Train01", TrainingIdentifiers.k_easy, out TrainWalkView view);
			var director = UnityEngine.Object.FindObjectOfType<TrainingLocalDirector>();
			var bank = GlobalDirector.Service<BankService>();
			int credits = bank.GetBalance("credits");
			TrainingLocalDirector.s_trainingAds = 2;

			Assert.IsType<TrainWalkController>(controller);
			Assert.True(view.gameObject.activeSelf);
			Assert.Equal("Tap in time to walk the catwalk!", Child(director, "introText").GetComponent<TextMeshProUGUI>().text);
			Assert.Equal("Start", Child(director, "startAnimator").GetComponent<Animator>().CurrentStateName);
			Assert.Equal("Initialising", State(controller));
			Assert.Equal(AudioIdentifiers.k_musicMinigame, GlobalDirector.Service<AudioService>().LastMusicID);
			game.StepFrames(2);
			Assert.Equal("Training", State(controller));

			// No taps: the marker drifts to 0, safe only in the first zone (0..1) until the first
			// change after 3 s, so 3 s of 20 in the zone: rank C, ceil(100 x 0.4) points, ceil(0.15 x 50) credits.
			game.StepSeconds(20.5f);
			Assert.Equal("Trained", State(controller));
			Assert.Equal("C", Child(view, "rankingText").GetComponent<TextMeshProUGUI>().text);
			var fighter = GlobalDirector.Service<GameProgressService>().GetCharacter("Model00");
			Assert.Equal(540, fighter.m_currentHP);
			Assert.Equal(40, fighter.m_pendingHP);
			Assert.Equal(credits + 8, bank.GetBalance("credits"));
			Assert.Equal(8, Field<Dictionary<string, BankService.Balance>>(bank, "m_balances")["credits"].m_pending);
			Assert.Equal(1, TrainingLocalDirector.s_trainingSpins);
			Assert.Equal(0, TrainingLocalDirector.s_trainingAds);
			Assert.True(RewardsLocalDirector.s_showInterstitial);

			game.StepFrames(1);
			Assert.Equal(SceneIdentifiers.k_rewards, GameHarness.ActiveScene);
			game.StepSeconds(8f);
			UnityEngine.Object.FindObjectOfType<RewardsView>().OnBackTapped();
			Assert.Contains("Interstitial", AdNetworkStub.s_calls);
			game.StepFrames(2);
			Assert.Equal(SceneIdentifiers.k_characterDetails, GameHarness.ActiveScene);
			NoErrors(game);
		}
	
		[Fact]
		public void WalkTapsPushDriftPullsBackAndTheZoneMovesAsTheHardFileSays()
		{
			using var game = new GameHarness();
			var controller = Open(game, "Train01", TrainingIdentifiers.k_hard, out TrainWalkView view);
			game.StepFrames(2);
			Func<float> position = () => Field<float>(controller, "m_playerPosition");
			Func<Vector2> zone = () => Field<Vector2>(controller, "m_safeZone");

			float start = position();
			view.OnWalkPressed();
			game.StepFrames(1);
			Assert.Equal(start + 0.1f, position(), 5);
			Assert.Equal(AudioIdentifiers.k_sfxMinigameWalkTap, GlobalDirector.Service<AudioService>().LastSFXID);

			// Hard: IdleSpeed 0.6 per second, a new zone every 2 s.
			game.StepFrames(15);
			Assert.Equal(start + 0.1f - 0.6f * 0.5f, position(), 4);
			Assert.Equal(new Vector2(0f, 1f), zone());
			game.StepSeconds(3f);
			Assert.NotEqual(new Vector2(0f, 1f), zone());
			Assert.InRange(zone().y - zone().x, 0.15f - 1e-4f, 0.3f + 1e-4f);

			// Tapping every frame from here keeps the marker at 1, in the zone only while the zone
			// reaches it: the performance is the time in the zone over the 20 s.
			float safe = Field<float>(controller, "m_playerSafeTime");
			while (State(controller) == "Training")
			{
				view.OnWalkPressed();
				game.StepFrames(1);
			}
			float performance = Field<float>(controller, "m_playerSafeTime") / 20f;
			Assert.Equal(Mathf.CeilToInt(performance * 100), GlobalDirector.Service<BankService>().GetBalance("credits") - 200);
			NoErrors(game);
		}
	}
}
