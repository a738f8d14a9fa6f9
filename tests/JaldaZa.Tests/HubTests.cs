/*
 * Tests the fighter hub and the league screens through the harness. Helpers read private and
 * serialized fields by reflection and advance each FSM animator by playing the state that a set
 * trigger leads to. The hub is reached either through the main menu, whose first visit recruits a
 * fighter and moves on to Customise, or by switching scenes directly. Most tests start from
 * NewGame, which leaves one fighter in League00 with 200 credits, 10 gems and 2 training tokens.
 * Changes to balances and unlocks are asserted against those amounts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Backends;
using CoreFramework;
using FrameworkOverlay;
using TMPro;
using UnityEngine;
using Xunit;

namespace JaldaZa.Tests
{
	/// <summary>
	/// The fighter hub (CharacterDetails) and the league flow, jobs 6-15, 42, 43, 50 and 51.
	/// </summary>
	public class HubTests
	{
		/// <summary>
		/// Resolved on each access rather than kept.
		/// </summary>
		private static GameProgressService Progress { get { return GlobalDirector.Service<GameProgressService>(); } }
		private static PopupService Popups { get { return GlobalDirector.Service<PopupService>(); } }
		private static BankService Bank { get { return GlobalDirector.Service<BankService>(); } }

		private static T Find<T>() where T : Object
		{
			return Object.FindObjectOfType<T>();
		}

		/// <summary>
		/// A serialized or private field, as the scene or the code set it.
		/// </summary>
		private static T Get<T>(object owner, string field)
		{
			// Walks up the base types, because reflection on a derived type does not return
			// private fields declared by its bases.
			for (System.Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
				if (info != null)
				{
					return (T)info.GetValue(owner);
				}
			}
			// No type in the chain declares the field.
			throw new System.MissingFieldException(field);
		}

		private static string Text(object owner, string field)
		{
			return Get<TextMeshProUGUI>(owner, field).text;
		}

		private static bool Active(object owner, string field)
		{
			object value = Get<object>(owner, field);
			// The field may hold a GameObject or a Component; activeSelf reads only the object's
			// own flag, not whether its parents are active.
			return (value as GameObject ?? ((Component)value).gameObject).activeSelf;
		}

		/// <summary>
		/// Plays, for each trigger the code has set, the state the animator asset reaches on it,
		/// until none is left; pairs are trigger, state.
		/// </summary>
		private static void Drive(Animator animator, params string[] pairs)
		{
			// Passes repeat until one plays nothing, so a state whose entry sets another listed
			// trigger is followed on. For example, Init plays Initialise, and if that sets Reload,
			// the next pass plays Load.
			for (bool played = true; played;)
			{
				played = false;
				for (int i = 0; i < pairs.Length; i += 2)
				{
					if (animator.IsTriggerSet(pairs[i]))
					{
						// The trigger is reset first so the same trigger is not played again on
						// the next pass.
						animator.ResetTrigger(pairs[i]);
						animator.Play(pairs[i + 1]);
						played = true;
					}
				}
			}
		}

		private static void DriveHub(GameHarness game)
		{
			// At most three rounds, and only while the hub exists, since a first visit switches on
			// to Customise.
			for (int i = 0; i < 3 && Find<CharacterDetailsView>() != null; ++i)
			{
				Drive(Find<CharacterDetailsView>().FSMAnimator, "Init", "Initialise", "Reload", "Load", "ManageIntro", "Manage", "Manage", "Manage", "Recruit", "Recruit", "Unlock", "Unlock", "Progress", "LeagueProgress");
				foreach (TrainingItemView item in Object.FindObjectsOfType<TrainingItemView>())
				{
					Drive(item.FSMAnimator, "Load", "Load", "Idle", "Idle", "Lock", "Locked", "Unlock", "Unlocking");
					// Unlocking is moved straight on to Idle, so the item does not wait on its
					// unlock animation.
					if (item.FSMAnimator.CurrentStateName == "Unlocking")
					{
						item.FSMAnimator.Play("Idle");
					}
				}
				game.StepFrames(2);
				// Only tutorial popups are dismissed; other popups stay open for the tests to
				// check.
				while (Popups.CurrentPopupID != null && Popups.CurrentPopupID.StartsWith("Tutorial_"))
				{
					Popups.CurrentPopup.RequestDismiss();
				}
			}
		}

		/// <summary>
		/// Through the main menu's fighter button, as the player goes in.
		/// </summary>
		private static CharacterDetailsView FromMenu(GameHarness game)
		{
			CharacterDetailsLocalDirector.s_characterIndex = 0;
			TrainingLocalDirector.s_trainingSpins = 0;
			// Statics survive from test to test, so the slot index and both spin counters are
			// reset, the private one by reflection.
			typeof(CharacterDetailsController).GetField("m_previousTrainingSpins", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
			Find<MainMenuView>().OnCharacterPressed();
			// The game-started popup is dismissed only if it is the one showing.
			if (Popups.CurrentPopupID == FirstEncountersIdentifiers.k_gameStarted)
			{
				Popups.CurrentPopup.RequestDismiss();
			}
			// Waits for the scene change, then one more frame before driving the hub.
			game.StepUntil(() => GameHarness.ActiveScene == SceneIdentifiers.k_characterDetails);
			game.StepFrames(1);
			DriveHub(game);
			return Find<CharacterDetailsView>();
		}

		/// <summary>
		/// Back to the hub as Customise's back does.
		/// </summary>
		private static CharacterDetailsView Hub(GameHarness game)
		{
			// Switches straight to the hub scene without passing the main menu.
			GlobalDirector.Service<SceneService>().SwitchToScene(SceneIdentifiers.k_characterDetails);
			game.StepUntil(() => GameHarness.ActiveScene == SceneIdentifiers.k_characterDetails);
			game.StepFrames(1);
			DriveHub(game);
			return Find<CharacterDetailsView>();
		}

		/// <summary>
		/// A new game whose first fighter (Ava, League00: 500 of 600 HP) is recruited on the first visit.
		/// </summary>
		private static GameHarness NewGame(bool tutorialDone)
		{
			var game = new GameHarness();
			FromMenu(game);
			if (tutorialDone)
			{
				Progress.SetTutorialCompleted();
			}
			return game;
		}

		/// <summary>
		/// The fighter whose league is League00.
		/// </summary>
		private static CharacterModel Ava { get { return Progress.GetCharacterWithLeague("League00"); } }

		/// <summary>
		/// Throws an InvalidCastException if the open popup is not a yes/no popup.
		/// </summary>
		private static void Confirm()
		{
			((PopupYesNoView)Popups.CurrentPopup).OnConfirmPressed();
		}

		/// <summary>
		/// The tuning's base leagues, as a settings file with them would load.
		/// </summary>
		private static void SetBaseLeagues(params string[] leagues)
		{
			var settings = GlobalDirector.Service<GameSettingsService>();
			// Calls the service's private loader with a dictionary holding only BaseLeagues, its
			// values as a List<object>.
			typeof(GameSettingsService).GetMethod("LoadSettings", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(settings, new object[] { new Dictionary<string, object> { { "BaseLeagues", leagues.Cast<object>().ToList() } } });
		}

		[Fact]
		public void TheFirstVisitRecruitsAndTheHubShowsTheFighterWithOneTrainingBeforeTheTutorial()
		{
			using var game = new GameHarness();
			FromMenu(game);

			// The first visit recruits the fighter and moves on to Customise.
			Assert.Equal(SceneIdentifiers.k_customise, GameHarness.ActiveScene);
			Assert.Equal(new[] { "League00" }, Progress.UnlockedLeagues);
			// Slot 0, at 500 of 600 HP.
			Assert.Equal(new[] { 0, 500, 600 }, new[] { Ava.m_index, Ava.m_currentHP, Ava.m_maxHP });

			CharacterDetailsView view = Hub(game);

			var info = Get<CharacterInfoView>(view, "m_characterView");
			Assert.Equal("Ava", Text(info, "m_name"));
			// The HP label is the number, then a sprite tag, and ends with the max.
			Assert.StartsWith("500 <sprite", Text(info, "m_hp"));
			Assert.EndsWith("(max: 600)", Text(info, "m_hp"));
			Assert.StartsWith("600 <sprite", Text(info, "m_maxHP"));
			var league = Get<LeagueItemView>(view, "m_leagueItemView");
			Assert.Equal("League00".LocaliseGame(), Text(league, "m_leagueName"));
			// One progress item for each of League00's two fights.
			Assert.Equal(2, Get<List<LeagueProgressView>>(league, "m_progressItems").Count);
			// Before the tutorial only one training is listed.
			Assert.Single(Object.FindObjectsOfType<TrainingItemView>());
			Assert.False(Active(view, "m_boostTrainingButton"));
			Assert.False(Active(view, "m_nextButton"));
			// Train01's league is unlocked, so the locked item unlocks free.
			Assert.True(Progress.IsTrainingUnlocked("Train01"));
			// The unlock cost nothing: the 200 starting credits are untouched.
			Assert.Equal(200, Bank.GetBalance("credits"));
			Assert.True(Active(view, "m_spinHolder"));
			Assert.False(Active(view, "m_fightButton"));

			// Reused with data alone, the view shows that character's base HP, not the last model's.
			info.Initialise(GlobalDirector.Service<MetadataService>().GetLoader<CharacterData>().GetItem("Model01"));
			// Model01's base HP of 400 shows in both labels.
			Assert.Equal("Bea", Text(info, "m_name"));
			Assert.StartsWith("400 <sprite", Text(info, "m_hp"));
			Assert.StartsWith("400 <sprite", Text(info, "m_maxHP"));
		}

		[Fact]
		public void TheSingleAlertIsPromotionThenFightThenSpinAndPagingPastTheLastSlotTeasesAnUnlock()
		{
			using var game = NewGame(true);
			// Worn from Customise, Suit3 (+50) does not fit League00 and gives way to Suit1 and its boost.
			GlobalDirector.Service<OutfitService>().ApplyOutfitPart(Ava, OutfitIdentifiers.k_typeSuit, 3);
			// 500 + 100 reaches the 600 max.
			Ava.IncreaseCurrentHP(100);
			CharacterDetailsView view = Hub(game);
			// Suit1 is worn with no boost, and the HP stays at 600 of 600.
			Assert.Equal(new[] { 1, 0, 600, 600 }, new[] { Ava.Outfit.m_suitIndex, Ava.m_boostHP, Ava.m_currentHP, Ava.m_maxHP });
			Assert.True(Active(view, "m_fightButton"));
			Assert.False(Active(view, "m_spinHolder") || Active(view, "m_promotionButton"));
			// After the tutorial three trainings are listed.
			Assert.Equal(3, Object.FindObjectsOfType<TrainingItemView>().Length);
			Assert.True(Active(view, "m_boostTrainingButton"));

			Progress.Defeated.AddRange(new[] { "Model01", "Model02" });
			view = Hub(game);
			// With both League00 fights won, promotion takes the single alert and hides fight and
			// spin.
			Assert.True(Active(view, "m_promotionButton"));
			Assert.False(Active(view, "m_spinHolder") || Active(view, "m_fightButton"));

			Assert.True(Active(view, "m_nextButton"));
			view.OnNextPressed();
			DriveHub(game);
			// Paging past the last slot shows the Unlock tease and moves the slot index to 1.
			Assert.Equal("Unlock", view.FSMAnimator.CurrentStateName);
			Assert.Equal(1, CharacterDetailsLocalDirector.s_characterIndex);
			view.OnBackTapped();
			game.StepFrames(2);
			Assert.Equal(SceneIdentifiers.k_mainMenu, GameHarness.ActiveScene);
		}

		[Fact]
		public void RecruitingIntoASecondSlotSpendsTheCostAndGivesTheFighterThatSlot()
		{
			using var game = NewGame(true);
			// The fighter is removed and League01 becomes the only unlocked league, so slot 0 is
			// empty and can be recruited into.
			Progress.RemoveCharacter("League00");
			Progress.UnlockedLeagues.Clear();
			SetBaseLeagues("League00", "League01");
			Progress.SetLeagueUnlocked("League01");
			GlobalDirector.Service<SceneService>().SwitchToScene(SceneIdentifiers.k_mainMenu);
			game.StepUntil(() => GameHarness.ActiveScene == SceneIdentifiers.k_mainMenu);
			game.StepFrames(2);
			// Cleared so that only the recruit's analytics calls are checked.
			AnalyticsStub.s_calls.Clear();

			// Slot 1 (League01, unlocked) is paged first, so slot 0 is on page 1.
			FromMenu(game);
			Assert.Equal("Recruit", Find<CharacterDetailsView>().FSMAnimator.CurrentStateName);
			TeaserSlotView teaser = Find<TeaserSlotView>();
			Assert.Equal("100 credits", Text(teaser, "m_cost"));
			teaser.OnRecruitPressed();
			Assert.Equal(PopupIdentifiers.k_popupGameQuestion, Popups.CurrentPopupID);
			Confirm();
			game.StepFrames(2);

			// Recruiting cost 100 of the 200 credits.
			Assert.Equal(100, Bank.GetBalance("credits"));
			// The sink is logged as currency, amount, the recruit identifier and the character id.
			Assert.Contains("Sink credits,100," + MetricsIdentifiers.k_recruit + ",Model00", AnalyticsStub.s_calls);
			Assert.Equal(new[] { 0, 600 }, new[] { Ava.m_index, Ava.m_maxHP });
			Assert.Contains("League00", Progress.UnlockedLeagues);
			Assert.Equal(SceneIdentifiers.k_customise, GameHarness.ActiveScene);
		}

		[Fact]
		public void StartingATrainingSpendsOneTokenAndHandsTheChoiceToTheTrainingScene()
		{
			using var game = NewGame(true);
			// The popup prefab's difficulty buttons, as the prefab holds them.
			var prefab = Resources.Load<GameObject>("Popups/" + PopupIdentifiers.k_popupTrainingPlay);
			// The buttons are added to the loaded prefab's own list, so a popup built from it
			// holds all three choices.
			var buttons = Get<List<PopupChoiceButton>>(prefab.GetComponent<DifficultyView>(), "m_buttons");
			foreach (string id in new[] { "Easy", "Medium", "Hard" })
			{
				var button = new GameObject(id).AddComponent<PopupChoiceButton>();
				button.transform.SetParent(prefab.transform, false);
				typeof(PopupChoiceButton).GetField("m_id", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(button, id);
				typeof(PopupChoiceButton).GetField("m_button", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(button, button.gameObject.AddComponent<UnityEngine.UI.Button>());
				buttons.Add(button);
			}
			Hub(game);
			TrainingItemView train01 = Object.FindObjectsOfType<TrainingItemView>().First(item => item.name == "Train01");

			train01.OnTapped();
			var popup = (PopupYesNoView)Popups.CurrentPopup;
			Assert.Equal(PopupIdentifiers.k_popupTrainingPlay, Popups.CurrentPopupID);
			var shown = popup.GetComponentsInChildren<PopupChoiceButton>().Select(button => button.ID);
			// Train01 offers only Easy and Medium, though the prefab holds three.
			Assert.Equal(new[] { "Easy", "Medium" }, shown);
			popup.OnCancelPressed();
			// Cancelling spends no token.
			Assert.Equal(2, Bank.GetBalance("trainingToken"));

			train01.OnTapped();
			popup = (PopupYesNoView)Popups.CurrentPopup;
			// Medium is the second button shown.
			popup.GetComponentsInChildren<PopupChoiceButton>()[1].OnButtonPressed();
			Confirm();
			game.StepFrames(2);

			// The confirmed training spends one of the two tokens and hands over fighter, training
			// and difficulty.
			Assert.Equal(1, Bank.GetBalance("trainingToken"));
			Assert.Equal(new[] { "Model00", "Train01", "Medium" }, new[] { TrainingLocalDirector.s_playerCharacterID, TrainingLocalDirector.s_trainingID, TrainingLocalDirector.s_difficulty });
			Assert.Equal(SceneIdentifiers.k_training, GameHarness.ActiveScene);
		}

		[Fact]
		public void ALockedTrainingsTeaserSpendsItsUnlockCost()
		{
			using var game = NewGame(true);
			Hub(game);
			TrainingItemView train03 = Object.FindObjectsOfType<TrainingItemView>().First(item => item.name == "Train03");
			// Train03 starts locked.
			Assert.Equal("Locked", train03.FSMAnimator.CurrentStateName);

			train03.OnTapped();
			Assert.Equal(PopupIdentifiers.k_popupTrainingTeaser, Popups.CurrentPopupID);
			Confirm();
			Drive(train03.FSMAnimator, "Unlock", "Unlocking");

			// Unlocking spends all 200 credits.
			Assert.Equal(0, Bank.GetBalance("credits"));
			Assert.True(Progress.IsTrainingUnlocked("Train03"));
		}

		[Fact]
		public void TheBoostCostsItsShareOfThePriceAndFillsTheConfidence()
		{
			using var game = NewGame(true);
			Hub(game);
			// At 540 of 600 HP the boost costs ceil(10 × 60 / 600) = 1, not the ceiling of 0.10000002 × 10.
			Ava.IncreaseCurrentHP(40);
			CharacterDetailsView view = Hub(game);
			Assert.Equal("1 gems", Text(view, "m_boostTrainingCost"));

			view.OnBoostTrainingPressed();
			Confirm();
			game.StepSeconds(4.5f);

			// One of the ten gems is spent and the HP is filled to the max.
			Assert.Equal(9, Bank.GetBalance("premium"));
			Assert.Equal(600, Ava.m_currentHP);
			Assert.Equal("BoostTrainingMaxed".LocaliseGame(), Text(view, "m_boostTrainingText"));
			// At full HP the fight button takes the alert.
			Assert.True(Active(view, "m_fightButton"));
		}

		[Fact]
		public void TheSpinMeterFillsByTrainingsAndTheSpinAsksForARatingOnReturn()
		{
			using var game = NewGame(true);
			TrainingLocalDirector.s_trainingSpins = 2;
			CharacterDetailsView view = Hub(game);
			game.StepSeconds(1f);
			// Two trainings fill the meter to 2/3 after a second.
			Assert.Equal(2f / 3f, Get<UnityEngine.UI.Image>(view, "m_spinImage").fillAmount, 3);

			view.OnSpinPressed();
			var rewards = SpinLocalDirector.s_rewards.Select(reward => reward.m_currencyID + reward.m_value).OrderBy(id => id);
			// The spin offers every settings reward; both lists are sorted so their order does not
			// matter.
			Assert.Equal(GlobalDirector.Service<GameSettingsService>().m_spinRewards.Select(reward => reward.m_currencyID + reward.m_value).OrderBy(id => id), rewards);
			// Spinning empties the meter.
			Assert.Equal(0, TrainingLocalDirector.s_trainingSpins);
			game.StepUntil(() => GameHarness.ActiveScene == SceneIdentifiers.k_spin);

			GlobalDirector.Service<SceneService>().UnloadScene(null);
			game.StepFrames(2);
			// Returning from the spin asks for a rating.
			Assert.Equal(PopupIdentifiers.k_popupGameRate, Popups.CurrentPopupID);
			Popups.CurrentPopup.RequestDismiss();
			GlobalDirector.Service<SceneService>().LoadSceneAdditively(SceneIdentifiers.k_spin);
			game.StepFrames(2);
			GlobalDirector.Service<SceneService>().UnloadScene(null);
			game.StepFrames(2);
			// A second return asks nothing, so the rating request is made only once.
			Assert.Null(Popups.CurrentPopup);
		}

		[Fact]
		public void PromotionMovesTheFighterOnAndTheNewJobEquipsTheNewLeaguesSuit()
		{
			using var game = NewGame(true);
			Progress.Defeated.AddRange(new[] { "Model01", "Model02" });
			Hub(game).OnPromotionPressed();
			game.StepUntil(() => GameHarness.ActiveScene == SceneIdentifiers.k_newJob);
			game.StepFrames(1);

			// Promotion unlocks League01 and moves the fighter there.
			Assert.Equal(new[] { "League00", "League01" }, Progress.UnlockedLeagues);
			Assert.Equal("League01", Ava.m_league);
			var view = Find<NewJobView>();
			Drive(view.FSMAnimator, "Next", "Intro");
			view.FSMAnimator.Play("Idle");
			// Reaching Idle asks for a rating.
			Assert.Equal(PopupIdentifiers.k_popupGameRate, Popups.CurrentPopupID);
			view.OnBackTapped();
			Drive(view.FSMAnimator, "Next", "Makeover");
			view.OnSwapOutfit();
			game.StepSeconds(0.6f);

			// The swap equips League01's Suit 3 with its 50 boost.
			Assert.Equal(3, Ava.Outfit.m_suitIndex);
			Assert.Equal(50, Ava.m_boostHP);
			// Customise is told to force that league, type and suit.
			Assert.Equal(new object[] { "League01", "Suit", 3 }, new object[] { CustomiseLocalDirector.s_forceLeague, CustomiseLocalDirector.s_forceType, CustomiseLocalDirector.s_forceSuitIndex });
			view.OnMakeover();
			game.StepFrames(2);
			Assert.Equal(SceneIdentifiers.k_customise, GameHarness.ActiveScene);
		}

		[Fact]
		public void TheLeaguesListTeasesLockedLeaguesAndReportsAnUnlockedOne()
		{
			using var game = NewGame(true);
			Hub(game);
			var chosen = new List<string>();
			// A static callback, set back to null at the end so it does not reach other tests.
			LeaguesLocalDirector.OnLeagueChosen = chosen.Add;
			LeaguesLocalDirector.s_allowTouch = true;
			GlobalDirector.Service<SceneService>().LoadSceneAdditively(SceneIdentifiers.k_leagues);
			game.StepFrames(2);
			var view = Find<LeaguesView>();
			Drive(view.FSMAnimator, "Next", "Intro");
			// Ten 0.1 s steps let each item run through its intro.
			for (int i = 0; i < 10; ++i)
			{
				game.StepSeconds(0.1f);
				foreach (LeagueItemView item in Object.FindObjectsOfType<LeagueItemView>())
				{
					Drive(item.FSMAnimator, "Next", "Intro", "Idle", "Idle", "Tease", "Tease");
				}
			}
			Drive(view.FSMAnimator, "Idle", "Idle");
			var items = Get<List<GameObject>>(view, "m_leagueObjects").Select(item => item.GetComponent<LeagueItemView>()).ToList();

			Assert.Equal(new[] { "League00", "League01" }, items.Select(item => item.name));
			// The unlocked League00 idles, and the locked League01 teases.
			Assert.Equal(new[] { "Idle", "Tease" }, items.Select(item => item.FSMAnimator.CurrentStateName));
			// The locked league is pressed first, then the unlocked one.
			items[1].OnLeaguePressed();
			items[0].OnLeaguePressed();
			view.OnBackTapped();
			game.StepFrames(2);
			// Only the first choice is reported.
			Assert.Equal(new[] { "League00" }, chosen);
			Assert.Equal(SceneIdentifiers.k_characterDetails, GameHarness.ActiveScene);
			LeaguesLocalDirector.OnLeagueChosen = null;
		}

		[Fact]
		public void TheLeagueDoneCeremonyNamesTheFighterAndLeadsBackToTheHub()
		{
			using var game = NewGame(true);
			LeagueDoneLocalDirector.s_characterID = "Model00";
			LeagueDoneLocalDirector.s_leagueID = "League00";
			GlobalDirector.Service<SceneService>().SwitchToScene(SceneIdentifiers.k_leagueDone);
			game.StepUntil(() => GameHarness.ActiveScene == SceneIdentifiers.k_leagueDone);
			game.StepFrames(1);
			var view = Find<LeagueDoneView>();

			// The completed text names the fighter and the localised league.
			Assert.Equal("LeagueCompletedBody".LocaliseGame("Ava", "League00".LocaliseGame()), Text(view, "m_leagueCompletedText"));
			Drive(view.FSMAnimator, "Next", "Intro");
			view.FSMAnimator.Play("Idle");
			// Reaching Idle asks for a rating.
			Assert.Equal(PopupIdentifiers.k_popupGameRate, Popups.CurrentPopupID);
			view.OnBackTapped();
			game.StepFrames(2);
			Assert.Equal(SceneIdentifiers.k_characterDetails, GameHarness.ActiveScene);
		}

		[Fact]
		public void LeaguesFollowTheChainAndCountTheirFights()
		{
			using var game = NewGame(true);
			var leagues = GlobalDirector.Service<LeagueService>();
			LeagueData league00 = leagues.GetLeague("League00");
			LeagueData league01 = leagues.GetLeague("League01");
			// Only Model02 is beaten, and the progress below counts it even though Model01 is not.
			Progress.Defeated.Add("Model02");

			// Only League00 is unlocked on the chain that starts at League00.
			Assert.Equal(new[] { "League00" }, leagues.GetUnlockedLeagues("League00").Select(league => league.m_id));
			Assert.Same(league01, leagues.GetNextLeague(league00));
			// League01 ends the chain.
			Assert.Null(leagues.GetNextLeague(league01));
			Assert.Same(league00, leagues.GetBaseLeague(league01));
			Assert.Equal(new[] { "Model01", "Model02" }, leagues.GetLeagueFights(league00).Select(data => data.m_id));
			Assert.Equal(1, leagues.GetLeagueFightsProgress(league00));
			Assert.True(leagues.IsOutfitAppropriate(Ava, "League00"));
			// The fighter's League00 outfit does not fit League01.
			Assert.False(leagues.IsOutfitAppropriate(Ava, "League01"));
		}

		[Fact]
		public void ThereIsOneSlotPerBaseLeagueWithUnlockedSlotsFirst()
		{
			using var game = NewGame(true);
			var slots = GlobalDirector.Service<SlotsService>();
			// One base league gives one slot.
			Assert.Equal(1, slots.GetSlotAmount());
			SetBaseLeagues("League01", "League00");

			// With League01 and League00 as base leagues, slot 1 (League00, unlocked) comes before
			// slot 0.
			Assert.Equal(new[] { 1, 0 }, slots.GetOrderedSlotIndexes());
			Assert.Equal(1, slots.GetSlotIndex("League00"));
			// An unknown league gets the index one past the last slot, and that index has an empty
			// league.
			Assert.Equal(2, slots.GetSlotIndex("Nowhere"));
			Assert.Equal(string.Empty, slots.GetSlotLeague(2));
		}

		[Fact]
		public void TheFactoryBuildsTheFighterToItsScale()
		{
			using var game = NewGame(true);
			// The prefab's sprite renderers; the stand-in's sheets hold no sprites, so each sheet asked for is logged.
			var sheets = Get<SpritesheetSetter>(Resources.Load<GameObject>("Prefabs/WomanTest01").GetComponent<CharacterView>(), "m_spritesheetSetter");
			// A SpriteRenderer under the prefab's sheets makes each sheet the factory asks for get
			// logged as an error.
			new GameObject("Torso", typeof(SpriteRenderer)).transform.SetParent(sheets.transform, false);
			game.m_errors.Clear();
			CharacterController fighter = GlobalDirector.Factory<CharacterFactory>().CreateCharacter("Model02");
			// The last word of each error is the sheet path.
			Assert.Equal(new[] { "Outfits/Body1", "Outfits/Hair2", "Outfits/Suit2" }, game.m_errors.Select(error => error.Substring(error.LastIndexOf(' ') + 1)));
			fighter.AttachTo(new GameObject("Holder").transform);

			Assert.Equal("Model02", fighter.CharacterView.name);
			// The holder takes the fighter's 1.05 scale.
			Assert.Equal(1.05f, Get<Transform>(fighter.CharacterView, "m_characterHolder").localScale.x, 4);
			// The head is scaled by 0.85 / 1.05, so under the 1.05 holder it ends at 0.85.
			Assert.Equal(0.85f / 1.05f, Get<Transform>(fighter.CharacterView, "m_characterHead").localScale.x, 4);
			Assert.Equal(new[] { 1, 2, 2 }, new[] { fighter.CharacterModel.Outfit.m_bodyIndex, fighter.CharacterModel.Outfit.m_hairIndex, fighter.CharacterModel.Outfit.m_suitIndex });
		}

		[Fact]
		public void CurrencyTextsFollowTheFormatOfEachCurrency()
		{
			using var game = new GameHarness();

			Assert.Equal("3 gems", GameTextIdentifiers.GetLocalisedCost("premium", 3));
			Assert.Equal("3 tokens", new CurrencyItem("trainingToken", 3).GetLocalisedCost());
			// An unknown currency falls back to the credits format.
			Assert.Equal("3 credits", GameTextIdentifiers.GetLocalisedCost("unknown", 3));
			Assert.Equal("3 confidence", GameTextIdentifiers.GetLocalisedCurrency("trainingPoints", 3));
			// Rewards are joined in dictionary order, each with a plus sign.
			Assert.Equal("+3 gems, +4 credits", new Dictionary<string, int> { { "premium", 3 }, { "credits", 4 } }.GetLocalisedRewards());
			// A missing key localises to an empty string.
			Assert.Equal(string.Empty, "NoSuchKey".LocaliseGameOrEmpty());
		}
	}
}
