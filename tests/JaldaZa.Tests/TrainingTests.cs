/*
 * Tests the training minigames (walk, pose, selfie), their shared session, and the TrainingService
 * rules behind them. Open recruits a fighter, sets the director's statics and hooks the scene load
 * so that a placeholder drill view can be put in the director's view map. Private state is then
 * read through Field, which walks the class chain. A session goes from Initialising through
 * Training to Trained, and then on to Rewards and the character hub. NoErrors steps one more frame
 * so that pending statics are taken, and it allows only the errors that the blank fighter prefab
 * is known to cause.
 */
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
			// GetField with DeclaredOnly looks at one class, so the loop walks up the base types
			// to reach private fields declared on a base class. The type argument lets the search
			// start lower, where subclass and base class both declare a field with the same name.
			for (Type t = type ?? owner.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return (T)field.GetValue(owner);
				}
			}
			// If no class in the chain declares the field, the helper throws MissingFieldException
			// rather than returning a default.
			throw new MissingFieldException(name);
		}

		private static T Placeholder<T>(string name) where T : Component
		{
			// A copy of the prefab is made from Resources each time, so every call gives a fresh
			// object.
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
		private static TrainingController Open<TView>(GameHarness game, string trainingID, string difficulty, out TView view, Action<TView> fillView = null) where TView : TrainingView
		{
			var fighter = GlobalDirector.Factory<CharacterFactory>().CreateCharacter("Model00").CharacterModel;
			fighter.SetIndex(0);
			// Max HP is raised by the character's yield, which gives the later assertions on
			// current and pending HP their starting point.
			fighter.IncreaseMaxHP(fighter.m_characterData.m_hpYielded);
			GlobalDirector.Service<GameProgressService>().AddCharacter(fighter);

			TrainingLocalDirector.s_playerCharacterID = fighter.m_id;
			TrainingLocalDirector.s_trainingID = trainingID;
			TrainingLocalDirector.s_difficulty = difficulty;
			// Statics outlive a test, so the ad and spin counters are reset to 0 before each
			// session.
			TrainingLocalDirector.s_trainingAds = 0;
			TrainingLocalDirector.s_trainingSpins = 0;

			TView drill = null;
			// The view map can only be reached once the Training scene exists, so the placeholder
			// is built and registered in a sceneLoaded handler during the switch.
			UnityEngine.Events.UnityAction<Scene, LoadSceneMode> fill = (scene, mode) =>
			{
				var director = UnityEngine.Object.FindObjectOfType<TrainingLocalDirector>();
				drill = Placeholder<TView>(trainingID);
				drill.transform.SetParent(director.transform, false);
				// The drill starts inactive, so an active drill later shows that the director
				// switched it on.
				drill.gameObject.SetActive(false);
				fillView?.Invoke(drill);
				Field<DictionaryStringGameObject>(director, "m_trainingView")[trainingID] = drill.gameObject;
			};
			SceneManager.sceneLoaded += fill;
			GlobalDirector.Service<SceneService>().SwitchToScene(SceneIdentifiers.k_training);
			game.StepFrames(1);
			// The handler is removed once the scene is loaded, so later loads such as Rewards and
			// the hub get no placeholder.
			SceneManager.sceneLoaded -= fill;
			view = drill;

			var trainingDirector = UnityEngine.Object.FindObjectOfType<TrainingLocalDirector>();
			// Single requires exactly one TrainingController among the director's controllers; the
			// test then checks its concrete type.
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
			// The drill controllers keep an m_fsm of their own, so passing a drill type reads that
			// machine, while the default reads the session's. A null state gives null here.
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
			// Setting the ad counter to 2 shows that finishing a session resets it to 0 and
			// requests an interstitial.
			TrainingLocalDirector.s_trainingAds = 2;

			Assert.IsType<TrainWalkController>(controller);
			Assert.True(view.gameObject.activeSelf);
			Assert.Equal("Tap in time to walk the catwalk!", Child(director, "introText").GetComponent<TextMeshProUGUI>().text);
			Assert.Equal("Start", Child(director, "startAnimator").GetComponent<Animator>().CurrentStateName);
			Assert.Equal("Initialising", State(controller));
			Assert.Equal(AudioIdentifiers.k_musicMinigame, GlobalDirector.Service<AudioService>().LastMusicID);
			// Two frames take the session out of Initialising and into Training.
			game.StepFrames(2);
			Assert.Equal("Training", State(controller));

			// No taps: the marker drifts to 0, safe only in the first zone (0..1) until the first
			// change after 3 s, so 3 s of 20 in the zone: rank C, ceil(100 x 0.4) points, ceil(0.15 x 50) credits.
			game.StepSeconds(20.5f);
			Assert.Equal("Trained", State(controller));
			Assert.Equal("C", Child(view, "rankingText").GetComponent<TextMeshProUGUI>().text);
			var fighter = GlobalDirector.Service<GameProgressService>().GetCharacter("Model00");
			Assert.Equal(540, fighter.m_currentHP);
			// The 40 points are still pending on the fighter, so the Rewards scene can show them.
			Assert.Equal(40, fighter.m_pendingHP);
			Assert.Equal(credits + 8, bank.GetBalance("credits"));
			// The 8 credits are already in the balance and are also marked pending for the Rewards
			// scene.
			Assert.Equal(8, Field<Dictionary<string, BankService.Balance>>(bank, "m_balances")["credits"].m_pending);
			Assert.Equal(1, TrainingLocalDirector.s_trainingSpins);
			Assert.Equal(0, TrainingLocalDirector.s_trainingAds);
			Assert.True(RewardsLocalDirector.s_showInterstitial);

			game.StepFrames(1);
			// The session moves to Rewards one frame after Trained.
			Assert.Equal(SceneIdentifiers.k_rewards, GameHarness.ActiveScene);
			// Eight seconds pass before the back tap, after which the tap shows the interstitial
			// and leads to the hub.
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
			// One tap moves the marker up by 0.1.
			Assert.Equal(start + 0.1f, position(), 5);
			Assert.Equal(AudioIdentifiers.k_sfxMinigameWalkTap, GlobalDirector.Service<AudioService>().LastSFXID);

			// Hard: IdleSpeed 0.6 per second, a new zone every 2 s.
			game.StepFrames(15);
			// The steps here run at 30 frames per second, so 15 frames are half a second and drift
			// takes 0.6 x 0.5 = 0.3 off the marker.
			Assert.Equal(start + 0.1f - 0.6f * 0.5f, position(), 4);
			Assert.Equal(new Vector2(0f, 1f), zone());
			game.StepSeconds(3f);
			Assert.NotEqual(new Vector2(0f, 1f), zone());
			// A new zone is between 0.15 and 0.3 wide, with a small tolerance for float error.
			Assert.InRange(zone().y - zone().x, 0.15f - 1e-4f, 0.3f + 1e-4f);

			// Tapping every frame from here keeps the marker at 1, in the zone only while the zone
			// reaches it: the performance is the time in the zone over the 20 s.
			float safe = Field<float>(controller, "m_playerSafeTime");
			while (State(controller) == "Training")
			{
				view.OnWalkPressed();
				game.StepFrames(1);
			}
			// The safe time is read after the session ends and divided by the 20 s session to give
			// the performance.
			float performance = Field<float>(controller, "m_playerSafeTime") / 20f;
			// On Hard, the credits gained over the 200 the account starts with equal
			// ceil(performance x 100).
			Assert.Equal(Mathf.CeilToInt(performance * 100), GlobalDirector.Service<BankService>().GetBalance("credits") - 200);
			NoErrors(game);
		}
	
		[Fact]
		public void PoseHitsFillTheBarMissesPauseAndTimeUpScoresPointsOverTarget()
		{
			using var game = new GameHarness();
			var buttons = new List<PoseButtonView>();
			var controller = Open(game, "Train02", TrainingIdentifiers.k_easy, out TrainPoseView view, drill =>
			{
				// The scene's three buttons, each with its state children.
				for (int i = 0; i < 3; ++i)
				{
					var button = Placeholder<PoseButtonView>("PoseButton");
					foreach (string state in new[] { "none", "highlight", "wrong" })
					{
						// The pose view finds each button's look by these child names under its
						// state component.
						new GameObject(state).transform.SetParent(Field<StateComponent>(button, "m_stateComponent").transform, false);
					}
					buttons.Add(button);
				}
				// The buttons go into the drill's own list before the scene uses the view.
				Field<List<PoseButtonView>>(drill, "m_buttons").AddRange(buttons);
			});
			// Single requires exactly one button to be lit at a time.
			Func<PoseButtonView> lit = () => buttons.Single(b => Field<StateComponent>(b, "m_stateComponent").transform.Find("highlight").gameObject.activeSelf);
			Func<float> bar = () => Field<float>(controller, "m_playerPosition");
			Func<string> state = () => State(controller, typeof(TrainPoseController));
			game.StepFrames(2);
			Assert.Equal("Inputting", state());

			view.OnButtonPressed(lit());
			// One hit on the lit button fills the bar by 0.15.
			Assert.Equal(0.15f, bar(), 5);
			view.OnButtonPressed(buttons.First(b => b != lit()));
			// A wrong button empties the bar and enters Mistaking.
			Assert.Equal("Mistaking", state());
			Assert.Equal(0f, bar(), 5);
			Assert.Equal(AudioIdentifiers.k_sfxMinigamePoseIncorrect, GlobalDirector.Service<AudioService>().LastSFXID);
			view.OnButtonPressed(buttons[0]);
			// Presses made while Mistaking change nothing.
			Assert.Equal(0f, bar(), 5);
			game.StepSeconds(0.45f);
			Assert.Equal("Mistaking", state());
			game.StepSeconds(0.1f);
			// Mistaking ends between 0.45 and 0.55 s after the miss.
			Assert.Equal("Inputting", state());

			// ValidTouch 0.15: the seventh hit fills the bar and scores a point.
			for (int i = 0; i < 7; ++i)
			{
				view.OnButtonPressed(lit());
			}
			// Seven hits give 7 x 0.15 = 1.05, which reaches the full bar of 1.0 and moves the
			// drill into Posing.
			Assert.Equal("Posing", state());
			Assert.Equal(1, Field<int>(controller, "m_points"));
			game.StepUntil(() => state() == "Inputting");

			// Time-up after 30 s: 1 of 5 poses, rank C and ceil(0.2 x 50) credits.
			game.StepUntil(() => state() == "Finished");
			// The drill finishes before the session does, and the session reaches Trained about
			// two seconds later.
			Assert.Equal("Training", State(controller));
			game.StepSeconds(2.1f);
			Assert.Equal("Trained", State(controller));
			Assert.Equal("C", Child(view, "rankingText").GetComponent<TextMeshProUGUI>().text);
			// The 200 starting credits plus ceil(0.2 x 50) = 10 give 210.
			Assert.Equal(210, GlobalDirector.Service<BankService>().GetBalance("credits"));
			NoErrors(game);
		}
	
		[Fact]
		public void SelfieTapsStopTheMarkerAndTheLikesAreThePoints()
		{
			using var game = new GameHarness();
			var controller = Open(game, "Train03", TrainingIdentifiers.k_easy, out TrainSelfieView view);
			Func<string, Vector2> zone = name => new Vector2(Child(view, name).GetComponent<RectTransform>().anchorMin.x, Child(view, name).GetComponent<RectTransform>().anchorMax.x);
			Func<float> marker = () => Child(view, "playerIndicator").GetComponent<RectTransform>().anchorMin.x;
			Action<Func<float, bool>> snap = when =>
			{
				game.StepUntil(() => when(marker()));
				// The indicator marks the one point that is scored.
				Assert.Equal(marker(), Child(view, "playerIndicator").GetComponent<RectTransform>().anchorMax.x);
				view.OnSelfiePressed();
				// Waiting out Snapping makes sure the next snap starts from a moving marker.
				game.StepUntil(() => State(controller, typeof(TrainSelfieController)) != "Snapping");
			};
			game.StepFrames(2);

			// One in the perfect zone (10), one in the middle zone only (5), eight misses.
			snap(p => zone("perfectZone").Contains(p));
			Assert.Equal(10, Field<int>(controller, "m_points"));
			snap(p => zone("middleZone").Contains(p) && !zone("perfectZone").Contains(p));
			Assert.Equal(15, Field<int>(controller, "m_points"));
			for (int i = 0; i < 8; ++i)
			{
				snap(p => !zone("middleZone").Contains(p));
			}
			Assert.Equal("10 / 10", Child(view, "attemptsText").GetComponent<TextMeshProUGUI>().text);
			// Ten snaps use up all attempts, which ends the drill.
			Assert.Equal("Finished", State(controller, typeof(TrainSelfieController)));

			game.StepUntil(() => State(controller) == "Trained");
			Assert.Equal("15", Child(view, "likesText").GetComponent<TextMeshProUGUI>().text);
			Assert.Equal("C", Child(view, "rankingText").GetComponent<TextMeshProUGUI>().text);
			// The 200 starting credits plus 8 for a C give 208.
			Assert.Equal(208, GlobalDirector.Service<BankService>().GetBalance("credits"));
			NoErrors(game);
		}
	
		[Fact]
		public void InfoPausesAndBackMidGameAsksBeforeQuittingToTheHub()
		{
			using var game = new GameHarness();
			Open(game, "Train01", TrainingIdentifiers.k_easy, out TrainWalkView view);
			var popups = GlobalDirector.Service<PopupService>();
			game.StepFrames(2);

			view.OnInfoPressed();
			Assert.Equal(PopupIdentifiers.k_popupTraining, popups.CurrentPopupID);
			// The info popup pauses the game by setting timeScale to 0, and dismissing the popup
			// sets it back to 1.
			Assert.Equal(0f, Time.timeScale);
			popups.CurrentPopup.RequestDismiss();
			Assert.Equal(1f, Time.timeScale);

			view.OnBackTapped();
			var question = (PopupYesNoView)popups.CurrentPopup;
			Assert.Equal("Quit training?", question.HeaderText);
			Assert.Equal(0f, Time.timeScale);
			question.OnConfirmPressed();
			game.StepFrames(1);
			// Confirming the quit sets timeScale back to 1, counts one training ad and goes to the
			// hub.
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(1, TrainingLocalDirector.s_trainingAds);
			Assert.Equal(SceneIdentifiers.k_characterDetails, GameHarness.ActiveScene);
			NoErrors(game);
		}

		[Fact]
		public void DifficultiesOpenWithTheirLeagueAndRanksPointsAndCreditsFollowTheTrainingData()
		{
			using var game = new GameHarness();
			var trainings = GlobalDirector.Service<TrainingService>();
			var progress = GlobalDirector.Service<GameProgressService>();
			var train02 = GlobalDirector.Service<MetadataService>().GetLoader<TrainingData>().GetItem("Train02");

			// Train03 maps every difficulty to League01; Train02 maps Medium and Hard to it.
			progress.SetLeagueUnlocked("League00");
			Assert.Equal(new[] { "Easy" }, trainings.GetAvailableDifficulties("Train03"));
			trainings.SetChosenDifficulty("Train02", "Hard");
			// A chosen difficulty whose league is still locked is read back as Easy.
			Assert.Equal("Easy", trainings.GetChosenDifficulty("Train02"));
			progress.SetLeagueUnlocked("League01");
			Assert.Equal(new[] { "Easy", "Medium", "Hard" }, trainings.GetAvailableDifficulties("Train02"));
			// The Hard choice was kept while its league was locked and comes back once League01 is
			// unlocked.
			Assert.Equal("Hard", trainings.GetChosenDifficulty("Train02"));

			// Thresholds 0.4, 0.7, 1.0 for C, B, A.
			Assert.Equal(0, trainings.GetRankIndex(train02, 0.4f));
			// A threshold is inclusive: 0.4 still gives C (index 0), and just above it gives B.
			Assert.Equal(1, trainings.GetRankIndex(train02, 0.41f));
			Assert.Equal("A", trainings.GetRank(train02, 1f));
			Assert.Equal(38, trainings.GetCredits("Train02", "Medium", 0.5f));
			// A difficulty the data does not list still yields credits rather than failing.
			Assert.Equal(25, trainings.GetCredits("Train02", "Unknown", 0.5f));

			// League00 Hard gives 200 x 0.7 = 140 points for a B, but only 100 HP are missing.
			var fighter = GlobalDirector.Factory<CharacterFactory>().CreateCharacter("Model00").CharacterModel;
			fighter.IncreaseMaxHP(100);
			Assert.Equal(140, trainings.GetTrainingPoints("League00", "Train02", "Hard", 0.6f));
			// A performance of 0.6 lies between 0.4 and 0.7, so it earns B's 140 points, but
			// training adds only the 100 missing HP and returns 100.
			Assert.Equal(100, trainings.TrainCharacter(fighter, "Train02", "Hard", 0.6f));
			Assert.True(fighter.IsMaxedOut());
		}
	}
}
