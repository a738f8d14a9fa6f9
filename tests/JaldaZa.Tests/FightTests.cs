/*
 * Drives the fight flow end to end in the harness: choosing an opponent, rounds and their damage,
 * the tutorial fight, revives, forfeits, wins and their rewards, the debug toggles and the AI
 * review. Helpers fill the local directors' static fields before a scene is switched or loaded,
 * then step frames until the scene is up. They check the trigger the code set and then play each
 * FSM state by hand. Round is the core loop: it plays one exchange from Choosing to Checking and
 * returns Checking's trigger, which Win and the damage tests branch on.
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
	public class FightTests
	{
		private static T Find<T>() where T : UnityEngine.Object
		{
			// Returns the first active object of that type across the loaded scenes, or null.
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		private static string Text(Component view, string name)
		{
			// The name is a child path under the view; a missing child throws a
			// NullReferenceException here.
			return view.transform.Find(name).GetComponent<TextMeshProUGUI>().text;
		}

		/// <summary>
		/// Recruits the slot's first fighter as CharacterDetails does.
		/// </summary>
		private static CharacterModel Recruit()
		{
			var player = GlobalDirector.Factory<CharacterFactory>().CreateCharacter("Model00").CharacterModel;
			// Recruiting raises the max HP by the character's yielded HP before the fighter is
			// stored in progress.
			player.IncreaseMaxHP(player.m_characterData.m_hpYielded);
			GlobalDirector.Service<GameProgressService>().AddCharacter(player);
			return player;
		}

		/// <summary>
		/// Opens FightChoice for the fighter as the CharacterDetails Fight button does.
		/// </summary>
		private static FightChoiceView OpenFightChoice(GameHarness game, CharacterModel player)
		{
			// Both statics are set before the switch so the FightChoice scene finds them when it
			// loads.
			FightChoiceLocalDirector.s_leagueID = player.m_league;
			FightChoiceLocalDirector.s_playerCharacterID = player.m_id;
			GlobalDirector.Service<SceneService>().SwitchToScene(SceneIdentifiers.k_fightChoice);
			// The scene switch needs two frames before the view can be found.
			game.StepFrames(2);
			var view = Find<FightChoiceView>();
			view.FSMAnimator.Play("Initialise");
			return view;
		}

		/// <summary>
		/// Hands FightLocalDirector the pair as FightChoice does (recruiting the fighter first), then opens Fight;
		/// the characters' animators get the "Attack" sub-state behaviour their controller holds.
		/// </summary>
		private static FightView OpenFight(GameHarness game, string opponentID = "Model01", bool recruit = true)
		{
			// Without recruiting, Model00 is taken to be in progress already from an earlier fight
			// in the same game.
			FightLocalDirector.s_playerCharacterID = recruit ? Recruit().m_id : "Model00";
			FightLocalDirector.s_opponentCharacterID = opponentID;
			GlobalDirector.Service<SceneService>().SwitchToScene(SceneIdentifiers.k_fight);
			game.StepFrames(1);
			var view = Find<FightView>();
			foreach (var animator in Animators())
			{
				// The private m_stateName is set by reflection so the behaviour reports the Attack
				// sub-state, which Round enters and leaves at the end of each exchange.
				typeof(SubStateEventsBehaviour).GetField("m_stateName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(animator.GetBehaviour<SubStateEventsBehaviour>(), "Attack");
			}
			return view;
		}

		private static IEnumerable<Animator> Animators()
		{
			// One animator per CharacterView, under its child named animator; both fighters while
			// a fight is loaded.
			return UnityEngine.Object.FindObjectsOfType<CharacterView>().Select(c => c.transform.Find("animator").GetComponent<Animator>());
		}

		private static int HP(FightView view, string fighter)
		{
			// The HP is the third word from the end of the label, so the label must keep two words
			// after the number; int.Parse throws otherwise.
			return int.Parse(Text(view, fighter + "view/hp").Split(' ')[^3]);
		}

		/// <summary>
		/// One round from Choosing: the move button, Performing (tap, if any, within the tap time), the clips'
		/// result and damage events, both attack sub-states left, Checking; returns the action Checking took.
		/// </summary>
		private static string Round(GameHarness game, FightView view, Action move, Action tap = null)
		{
			var fsm = view.FSMAnimator;
			// Choosing is entered first so the move button is accepted and sets Perform.
			fsm.Play("Choosing");
			move();
			Assert.Equal("Perform", fsm.TriggerHistory.Last());
			fsm.Play("Performing");
			// The tap runs before any time passes, which keeps it within the tap window.
			tap?.Invoke();
			// 1.1 s lets Performing run past its timed part before the events are sent.
			game.StepSeconds(1.1f);
			// The result event and the player's damage event are fired by hand, as the clips would
			// fire them.
			Find<ForegroundView>().OnResultEventReceived();
			GameObject.Find("Model00").GetComponent<CharacterView>().AnimationListener.OnDamageApplied();
			foreach (var animator in Animators())
			{
				// Entering Attack.Move and then Idle makes each sub-state behaviour see the Attack
				// state entered and left; the test expects those exits to set Check.
				animator.Play("Attack.Move");
				animator.Play("Idle");
			}
			Assert.Equal("Check", fsm.TriggerHistory.Last());
			fsm.Play("Checking");
			// Checking needs its 1.1 s before it picks the next action: Choose, Win, Lost, Save,
			// or Perform under auto fight.
			game.StepSeconds(1.1f);
			return fsm.TriggerHistory.Last();
		}

		[Fact]
		public void FightChoiceRevealsTheFirstUndefeatedOpponentAndHandsTheFightOver()
		{
			using var game = new GameHarness();
			var player = Recruit();
			var view = OpenFightChoice(game, player);
			var animator = view.FSMAnimator;
			// The first undefeated opponent is Model01, so there is no boss and the regular prize.
			Assert.Equal(new[] { "Next", "Reveal" }, animator.TriggerHistory);
			Assert.True(animator.IsTriggerSet("Reveal"));
			Assert.False(animator.GetBool("Boss"));
			Assert.Equal("Prize: +75 credits", Text(view, "victoryPrizeText"));
			Assert.Equal("Last year's winner", Text(view, "topModelTitle"));
			animator.Play("Reveal");
			view.TriggerRevealDone();
			// Reveal, its done event, Continue and Regular come in this order before the Fight
			// button hands the pair over.
			view.OnContinuePressed();
			animator.Play("Regular");
			view.OnFightPressed();
			Assert.Equal(player.m_id, FightLocalDirector.s_playerCharacterID);
			Assert.Equal("Model01", FightLocalDirector.s_opponentCharacterID);
			game.StepFrames(1);
			Assert.Equal(SceneIdentifiers.k_fight, GameHarness.ActiveScene);
		}
	
		[Fact]
		public void FightChoiceMakesTheChampionABossAndARandomOpponentOnceAllAreBeaten()
		{
			using var game = new GameHarness();
			var progress = GlobalDirector.Service<GameProgressService>();
			progress.Defeated.Add("Model01");
			var player = Recruit();
			var view = OpenFightChoice(game, player);
			Assert.True(view.FSMAnimator.GetBool("Boss"));
			// With Model01 beaten, the next opponent is the league's champion, shown as a boss
			// with a higher prize.
			Assert.Equal(("Prize: +200 credits", "Top model"), (Text(view, "victoryPrizeText"), Text(view, "topModelTitle")));

			progress.Defeated.Add("Model02");
			view = OpenFightChoice(game, player);
			Assert.False(view.FSMAnimator.GetBool("Boss"));
			// With both beaten, a random opponent is offered instead and the boss flag is cleared.
			Assert.Equal(("Prize: +300 credits", "Model"), (Text(view, "victoryPrizeText"), Text(view, "topModelTitle")));
			view.FSMAnimator.Play("Reveal");
			view.TriggerRevealDone();
			view.OnContinuePressed();
			view.FSMAnimator.Play("Regular");
			view.OnFightPressed();
			var opponent = FightLocalDirector.s_opponentModel;
			// The random opponent uses the fixed id ExtraOpponent and is not a progression
			// character.
			Assert.Equal(("ExtraOpponent", false), (FightLocalDirector.s_opponentCharacterID, opponent.m_progressionCharacter));
			Assert.Matches("^\\S+ \\S+$", opponent.m_name);
			// The scale stays within the settings' 0.8 to 1.1 range, and the max HP is one of
			// three values.
			Assert.InRange(opponent.m_scale, 0.8f, 1.1f);
			Assert.Contains(opponent.m_maxHP, new[] { 600, 700, 800 });
			Assert.Equal(opponent.m_maxHP, opponent.m_currentHP);
			// Its suit comes from the outfits unlocked from League00.
			Assert.Contains(opponent.Outfit.m_suitIndex, GlobalDirector.Service<OutfitService>().GetUnlockedOutfitsFromStartLeague("League00").Select(o => o.m_index));
			game.StepFrames(2);
			// Two frames later the fight view shows that opponent's full HP.
			Assert.Equal(opponent.m_currentHP, HP(Find<FightView>(), "opponent"));
			NoErrors(game);
		}

		private static void NoErrors(GameHarness game)
		{
			// The placeholder character prefab has no sprite renderers for its outfit sheets.
			var errors = game.m_errors.Where(e => !e.StartsWith("No sprite renderers")).ToList();
			// Any other error fails the test and is listed in the message.
			Assert.True(errors.Count == 0, string.Join("\n", errors));
		}

		/// <summary>
		/// Opens the fight, waits for the music to be read, and dismisses the first fight's two popups.
		/// </summary>
		private static FightView StartFight(GameHarness game, string opponentID = "Model01", bool recruit = true)
		{
			var view = OpenFight(game, opponentID, recruit);
			// Three frames let the music be read, which the Start trigger waits for.
			game.StepFrames(3);
			view.FSMAnimator.Play("Start");
			view.FSMAnimator.Play("Choosing");
			var popups = GlobalDirector.Service<PopupService>();
			// Popups are dismissed one at a time until none remains; the first fight shows two.
			while (popups.CurrentPopup != null)
			{
				popups.CurrentPopup.RequestDismiss();
			}
			return view;
		}

		/// <summary>
		/// Wins with the auto-win toggle, then plays the Win state.
		/// </summary>
		private static void Win(GameHarness game, FightView view)
		{
			view.OnAutoWinToggled(true);
			// Rounds repeat until Checking reports Win.
			while (Round(game, view, view.OnRockPressed) != "Win")
			{
			}
			view.FSMAnimator.Play("Win");
		}

		/// <summary>
		/// Steps the Rewards screen until Next shows; returns the rewards in the order they appeared.
		/// </summary>
		private static List<string> RevealRewards(GameHarness game)
		{
			var view = Find<RewardsView>();
			var shown = new List<string>();
			// Each step records a reward once its text has grown from zero scale, so the list
			// keeps the order of first appearance; the wait ends when the Next button shows.
			game.StepUntil(() =>
			{
				foreach (string item in new[] { "trainingReward", "potentialHPReward", "outfitReward", "creditsReward" })
				{
					if (view.transform.Find(item + "/text").localScale.x > 0f && !shown.Contains(item))
					{
						shown.Add(item);
					}
				}
				return view.transform.Find("nextButton").gameObject.activeSelf;
			});
			return shown;
		}

		/// <summary>
		/// Hands RewardsLocalDirector a training's rewards as TrainingController does and loads Rewards.
		/// </summary>
		private static RewardsView OpenTrainingRewards(GameHarness game, string rank, int points, int credits)
		{
			// Rewards then exits to CharacterDetails and offers an interstitial, as after a
			// training.
			RewardsLocalDirector.s_exitScene = SceneIdentifiers.k_characterDetails;
			RewardsLocalDirector.s_rewards = new RewardsContainer();
			RewardsLocalDirector.s_rewards.m_currencies.Add("trainingPoints", points);
			RewardsLocalDirector.s_rewards.m_currencies.Add("credits", credits);
			RewardsLocalDirector.s_characterID = "Model00";
			RewardsLocalDirector.s_showInterstitial = true;
			RewardsLocalDirector.s_trainModel = new TrainRewardModel() { m_rank = rank };
			// The Rewards scene is loaded additively, on top of the current scene.
			GlobalDirector.Service<SceneService>().LoadSceneAdditively(SceneIdentifiers.k_rewards);
			game.StepFrames(1);
			return Find<RewardsView>();
		}

		[Fact]
		public void AFightStartsOnceTheMusicIsReadAndRoundsDealTheLeagueDamageWithItsOverrides()
		{
			using var game = new GameHarness();
			GlobalDirector.Service<GameProgressService>().SetTutorialCompleted();
			var view = OpenFight(game);
			var fsm = view.FSMAnimator;
			// Start is set only after the music is read, three frames in.
			Assert.False(fsm.IsTriggerSet("Start"));
			game.StepFrames(3);
			Assert.True(fsm.IsTriggerSet("Start"));
			fsm.Play("Start");
			fsm.Play("Choosing");
			var popups = GlobalDirector.Service<PopupService>();
			// Even with the tutorial flag set, the fight tutorial popup comes first, then fight
			// info.
			Assert.Equal("Tutorial_Fight", popups.CurrentPopupID);
			popups.CurrentPopup.RequestDismiss();
			Assert.Equal(PopupIdentifiers.k_popupFightInfo, popups.CurrentPopupID);
			popups.CurrentPopup.RequestDismiss();

			view.OnAutoLoseToggled(true);
			for (int i = 0; i < 3; ++i)
			{
				Assert.Equal("Choose", Round(game, view, view.OnRockPressed));
			}
			// Worked example: Model00 starts at 500 and Model01 at 400; three forced losses of 100
			// each leave the player at 200 and the opponent untouched.
			Assert.Equal((200, 400), (HP(view, "player"), HP(view, "opponent")));
			view.OnAutoLoseToggled(false);
			Round(game, view, view.OnPaperPressed, view.OnPlayerIconPressed);
			// A win with the player icon tapped deals 150: 400 to 250.
			Assert.Equal((200, 250), (HP(view, "player"), HP(view, "opponent")));
			view.OnAutoDrawToggled(true);
			Round(game, view, view.OnScissorsPressed, view.OnOpponentIconPressed);
			// A forced draw with the opponent icon tapped costs the player 75 (200 to 125) and the
			// opponent 50 (250 to 200).
			Assert.Equal((125, 200), (HP(view, "player"), HP(view, "opponent")));
			view.OnAutoDrawToggled(false);
			Round(game, view, view.OnScissorsPressed);
			int hp = HP(view, "player");
			// Left free, this round must hit exactly one side for 100, taking the player to 25 or
			// the opponent to 100; the XOR also fails a draw, which would change both.
			Assert.True(hp == 25 ^ HP(view, "opponent") == 100);
			NoErrors(game);

			game.Restart();
			// The player's HP survives the restart.
			Assert.Equal(hp, GlobalDirector.Service<GameProgressService>().GetCharacter("Model00").m_currentHP);
		}
	
		[Fact]
		public void TheTutorialFightHidesAutoFightIgnoresTheFirstRoundsIconsThenForcesAWinAndALoss()
		{
			using var game = new GameHarness();
			var view = StartFight(game);
			// Auto fight and fast forward are hidden during the tutorial fight.
			Assert.False(view.transform.Find("autoFightButton").gameObject.activeSelf);
			Assert.False(view.transform.Find("fastforwardButton").gameObject.activeSelf);
			var popups = GlobalDirector.Service<PopupService>();
			Round(game, view, view.OnRockPressed);
			// The first round opens no tutorial popup.
			Assert.Null(popups.CurrentPopup);

			int opponent = HP(view, "opponent");
			Round(game, view, view.OnRockPressed, () =>
			{
				// The icon popup is open during Performing, while a tap is still taken.
				Assert.Equal("Tutorial_FightIconWin", popups.CurrentPopupID);
				view.OnPlayerIconPressed();
			});
			// The player icon forces a win of 150.
			Assert.Equal(opponent - 150, HP(view, "opponent"));
			int player = HP(view, "player");
			Round(game, view, view.OnRockPressed, () =>
			{
				Assert.Equal("Tutorial_FightIconLose", popups.CurrentPopupID);
				view.OnOpponentIconPressed();
			});
			// The opponent icon forces a loss of 50, after which the tutorial is complete.
			Assert.Equal(player - 50, HP(view, "player"));
			Assert.True(GlobalDirector.Service<TutorialService>().IsTutorialComplete());
			NoErrors(game);
		}

		[Fact]
		public void AfterTheTutorialAutoFightChainsRoundsFastForwardsAndBackMidFightForfeits()
		{
			using var game = new GameHarness();
			GlobalDirector.Service<GameProgressService>().SetTutorialCompleted();
			var view = StartFight(game);
			Assert.True(view.transform.Find("autoFightButton").gameObject.activeSelf);
			view.OnFastForwardToggled(true);
			// Fast forward doubles the time scale.
			Assert.Equal(2f, Time.timeScale);
			// With auto fight on, Checking chains straight into Perform instead of waiting for a
			// move.
			Assert.Equal("Perform", Round(game, view, () => view.OnAutoFightToggled(true)));

			GlobalDirector.Service<InputService>().OnBackButtonPressed();
			// The back button stops time while the forfeit popup is up.
			Assert.Equal(0f, Time.timeScale);
			var popup = (PopupYesNoView)GlobalDirector.Service<PopupService>().CurrentPopup;
			Assert.Equal("Forfeit?", popup.HeaderText);
			popup.OnConfirmPressed();
			game.StepFrames(2);
			Assert.Equal(SceneIdentifiers.k_characterDetails, GameHarness.ActiveScene);
			// A forfeit leaves through an interstitial after the banner.
			Assert.Equal(new[] { "Banner", "Interstitial" }, AdNetworkStub.s_calls);
			var progress = GlobalDirector.Service<GameProgressService>();
			// The forfeit is counted both in the global stats and in the fighter's own.
			Assert.Equal((1, 1), (progress.Stats.m_forfeit, progress.GetCharacter("Model00").Stats.m_forfeit));
			NoErrors(game);

			game.Restart();
			Assert.Equal(1, GlobalDirector.Service<GameProgressService>().Stats.m_forfeit);
		}
	
		[Fact]
		public void AKnockedOutFighterIsRevivedOnceForPremiumAndLoseEndsTheFight()
		{
			using var game = new GameHarness();
			var progress = GlobalDirector.Service<GameProgressService>();
			var bank = GlobalDirector.Service<BankService>();
			progress.SetTutorialCompleted();
			var view = StartFight(game);
			var fsm = view.FSMAnimator;
			view.OnAutoLoseToggled(true);
			// Four forced losses of 100 take the player from 500 to 100; the fifth knocks them out
			// and Checking offers Save.
			for (int i = 0; i < 4; ++i)
			{
				Round(game, view, view.OnRockPressed);
			}
			Assert.Equal("Save", Round(game, view, view.OnRockPressed));
			fsm.Play("Saving");
			Assert.Equal("Revive 3 gems", Text(view, "reviveText"));
			view.OnRevivePressed();
			var popup = (PopupYesNoView)GlobalDirector.Service<PopupService>().CurrentPopup;
			Assert.Equal(("Revive?", "Restore 150 HP for 3 gems?"), (popup.HeaderText, popup.BodyText));
			popup.OnConfirmPressed();
			// Reviving spends 3 of 10 gems, restores 150 HP and returns to Choosing.
			Assert.Equal(("Choose", 150, 7), (fsm.TriggerHistory.Last(), HP(view, "player"), bank.GetBalance("premium")));

			// No draw while a fighter's HP is at or below the draw damage.
			view.OnAutoLoseToggled(false);
			view.OnAutoWinToggled(true);
			Round(game, view, view.OnRockPressed);
			view.OnAutoWinToggled(false);
			view.OnAutoLoseToggled(true);
			Round(game, view, view.OnRockPressed);
			// A forced win takes the opponent from 400 to 300, and a forced loss takes the player
			// from 150 to 50.
			Assert.Equal((50, 300), (HP(view, "player"), HP(view, "opponent")));
			view.OnAutoLoseToggled(false);
			string action = Round(game, view, view.OnRockPressed);
			// The free round is a win or a loss, never a draw: the player falls to 0 or the
			// opponent to 200.
			Assert.True(HP(view, "player") == 0 ^ HP(view, "opponent") == 200);
			// If the player won, one more forced loss ends the fight.
			if (action == "Choose")
			{
				view.OnAutoLoseToggled(true);
				action = Round(game, view, view.OnRockPressed);
			}
			Assert.Equal("Lost", action);
			fsm.Play("Lost");
			// One revive, one defeat overall, and one defeat for the fighter.
			Assert.Equal((1, 1, 1), (progress.Stats.m_revives, progress.Stats.m_defeats, progress.GetCharacter("Model00").Stats.m_defeats));

			// A second fight with the same fighter, who is not recruited again; the test expects
			// its first round to end on Save.
			view = StartFight(game, recruit: false);
			Assert.Equal("Save", Round(game, view, view.OnRockPressed));
			view.FSMAnimator.Play("Saving");
			// Declining the revive ends the fight as Lost.
			view.OnLosePressed();
			Assert.Equal("Lost", view.FSMAnimator.TriggerHistory.Last());
			NoErrors(game);
		}
	
		[Fact]
		public void AWinPaysTheBracketPrizeAndAFirstWinYieldsPotentialAndRevealsTheOpponent()
		{
			using var game = new GameHarness();
			var progress = GlobalDirector.Service<GameProgressService>();
			var bank = GlobalDirector.Service<BankService>();
			progress.SetTutorialCompleted();
			var view = StartFight(game);
			Win(game, view);
			var player = progress.GetCharacter("Model00");
			// First win: 200 credits plus the 75 prize make 275, and the 100 potential raises the
			// max HP from 600 to 700.
			Assert.Equal((275, 700), (bank.GetBalance("credits"), player.m_maxHP));
			Assert.Contains("Model01", progress.Defeated);
			// The first achievement call is skipped; the win adds these three in order.
			Assert.Equal(new[] { "Increment Win 1", "Increment PerfectWin 1", "Increment Underdog_-100 1" }, PlatformAchievementsStub.s_calls.Skip(1));
			var rewards = RewardsLocalDirector.s_rewards.m_currencies;
			// Potential is listed before credits.
			Assert.Equal(new[] { "potential 100", "credits 75" }, rewards.Select(r => r.Key + " " + r.Value));
			Assert.Equal((SceneIdentifiers.k_characterDetails, true), (RewardsLocalDirector.s_exitScene, RewardsLocalDirector.s_showInterstitial));
			game.StepSeconds(1f);
			GlobalDirector.Service<InputService>().OnBackButtonPressed();
			game.StepFrames(2);
			// The back button a second after the win leaves for the rewards scene.
			Assert.Equal(SceneIdentifiers.k_rewards, GameHarness.ActiveScene);

			// A random League00 opponent built against the player, handed over as FightChoice
			// would hand it.
			FightLocalDirector.s_opponentModel = GlobalDirector.Factory<CharacterFactory>().CreateRandomCharacter(player, "League00").CharacterModel;
			view = StartFight(game, "ExtraOpponent", false);
			Win(game, view);
			Assert.Equal((575, 700), (bank.GetBalance("credits"), player.m_maxHP));
			// The random opponent pays 300 credits (275 to 575) with no potential, and it is not
			// added to Defeated.
			Assert.Equal(new[] { "credits 300" }, RewardsLocalDirector.s_rewards.m_currencies.Select(r => r.Key + " " + r.Value));
			Assert.Single(progress.Defeated);
			NoErrors(game);
		}
	
		[Fact]
		public void AfterAChampionTheRewardsCountUpInOrderAndLeaveToLeagueDoneThroughAnInterstitial()
		{
			using var game = new GameHarness();
			var progress = GlobalDirector.Service<GameProgressService>();
			progress.SetTutorialCompleted();
			progress.Defeated.Add("Model01");
			var view = StartFight(game, "Model02");
			Win(game, view);
			// Beating the champion reveals Suit 2.
			Assert.True(GlobalDirector.Service<OutfitService>().IsRevealed("Suit", 2));
			game.StepSeconds(1f);
			view.OnBackTapped();
			game.StepFrames(1);
			var rewards = Find<RewardsView>();
			// The test expects the rewards scene to stay open after this back tap during the
			// reveal.
			rewards.OnBackTapped();
			// The order is potential HP, outfit, then credits; a fight gives no training reward.
			Assert.Equal(new[] { "potentialHPReward", "outfitReward", "creditsReward" }, RevealRewards(game));
			Assert.Equal(SceneIdentifiers.k_rewards, GameHarness.ActiveScene);
			Assert.Equal("Double your credits", Text(rewards, "doubleRewardText"));
			// Only the banner has been shown until the player leaves.
			Assert.Equal(new[] { "Banner" }, AdNetworkStub.s_calls);
			rewards.OnBackTapped();
			game.StepFrames(2);
			// Leaving adds the interstitial and goes to LeagueDone after a champion.
			Assert.Equal(new[] { "Banner", "Interstitial" }, AdNetworkStub.s_calls);
			Assert.Equal(SceneIdentifiers.k_leagueDone, GameHarness.ActiveScene);

			rewards = OpenTrainingRewards(game, "A", 0, 30);
			game.StepSeconds(0.6f);
			Assert.Equal("A", Text(rewards, "rankText"));
			// After 0.6 s the rank text has grown to 1.25 and the star burst shows for rank A.
			Assert.Equal(1.25f, rewards.transform.Find("rankText").localScale.x, 3);
			Assert.True(rewards.transform.Find("starBurst").gameObject.activeSelf);
			// With 0 training points only the credits reward appears.
			Assert.Equal(new[] { "creditsReward" }, RevealRewards(game));
			NoErrors(game);
		}

		[Fact]
		public void TheDoubleRewardPaysTheTrainingHPAgainUpToTheMaxOrTheCreditsAndClearsTheInterstitial()
		{
			using var game = new GameHarness();
			var player = Recruit();
			var rewards = OpenTrainingRewards(game, "C", 150, 30);
			Assert.Equal(new[] { "trainingReward", "creditsReward" }, RevealRewards(game));
			Assert.Equal("Double your confidence", Text(rewards, "doubleRewardText"));
			rewards.OnDoubleRewardPressed();
			// Doubling tops the HP up to the 600 max, leaves 100 pending, and cancels the
			// interstitial.
			Assert.Equal((600, 100, false), (player.m_currentHP, player.m_pendingHP, RewardsLocalDirector.s_showInterstitial));
			rewards.OnBackTapped();
			game.StepFrames(2);
			// The double reward plays a rewarded ad instead of the interstitial.
			Assert.Equal(new[] { "Banner", "Rewarded" }, AdNetworkStub.s_calls);
			Assert.Equal(SceneIdentifiers.k_characterDetails, GameHarness.ActiveScene);
			NoErrors(game);

			game.Restart();
			// The HP is kept across the restart.
			Assert.Equal(600, GlobalDirector.Service<GameProgressService>().GetCharacter("Model00").m_currentHP);
			rewards = OpenTrainingRewards(game, "C", 0, 30);
			RevealRewards(game);
			// With no training points, the double reward applies to credits instead.
			Assert.Equal("Double your credits", Text(rewards, "doubleRewardText"));
			rewards.OnDoubleRewardPressed();
			Assert.Equal(230, GlobalDirector.Service<BankService>().GetBalance("credits"));
		}
	
		[Fact]
		public void TheFightDebugTogglesForceTheOpponentsMove()
		{
			using var game = new GameHarness();
			GlobalDirector.Service<GameProgressService>().SetTutorialCompleted();
			var view = StartFight(game);
			view.OnAutoWinToggled(true);
			Round(game, view, view.OnScissorsPressed);
			view.OnAutoWinToggled(false);
			view.OnAutoDrawToggled(true);
			Round(game, view, view.OnRockPressed);
			view.OnAutoDrawToggled(false);
			view.OnAutoLoseToggled(true);
			Round(game, view, view.OnPaperPressed);
			Assert.Equal("Bea's sharp style cuts Ava down!", Text(view, "resultText"));
			var moves = new[] { "Rock", "Paper", "Scissors" };
			var opponent = GameObject.Find("Model01").transform.Find("animator").GetComponent<Animator>();
			// The opponent's moves follow the forced outcomes in order: Paper loses to scissors,
			// Rock draws with rock, Scissors beats paper.
			Assert.Equal(new[] { "Paper", "Rock", "Scissors" }, opponent.TriggerHistory.Where(moves.Contains));
			// Win, draw, loss: the opponent goes 400 to 300 to 250, and the player 500 to 450 to
			// 350.
			Assert.Equal((350, 250), (HP(view, "player"), HP(view, "opponent")));
			NoErrors(game);
		}

		[Fact]
		public void TheAIReviewStepsThroughTheFightableCharactersAndBackGoesToTheMainMenu()
		{
			using var game = new GameHarness();
			// The AI review is opened from the main menu's debug view.
			var debug = SceneManager.GetSceneByName(SceneIdentifiers.k_mainMenu).GetRootGameObjects().First(root => root.name == nameof(DebugMenuView)).GetComponent<DebugMenuView>();
			debug.OnReviewAI();
			game.StepFrames(2);
			var review = Find<DebugReviewAI>();
			var navigation = review.transform.Find("navigationItem").GetComponent<NavigationItem>();
			// Rewinds to the first entry so the walk forward sees every one.
			while (navigation.transform.Find("previousButton").gameObject.activeSelf)
			{
				navigation.OnPreviousPressed();
			}
			var seen = new List<string>() { Text(review, "nameText") + " " + Text(review, "idText") };
			while (navigation.transform.Find("nextButton").gameObject.activeSelf)
			{
				navigation.OnNextPressed();
				seen.Add(Text(review, "nameText") + " " + Text(review, "idText"));
			}
			Assert.Equal(new[] { "Bea Model01", "Cleo Model02", "Dora Model03", "Eve Model04" }, seen);
			game.StepFrames(1);
			// Only the shown character's view is alive at a time.
			Assert.Single(UnityEngine.Object.FindObjectsOfType<CharacterView>());
			review.OnBackRequested();
			game.StepFrames(2);
			// Back from the review leads to the main menu.
			Assert.Equal(SceneIdentifiers.k_mainMenu, GameHarness.ActiveScene);
			NoErrors(game);
		}
	}
}
