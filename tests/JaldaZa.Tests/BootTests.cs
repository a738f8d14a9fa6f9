/*
 * Boots the whole game through GameHarness and checks what a player meets, using services fetched
 * with GlobalDirector.Service and the calls the stubbed backends record. Each test steps the
 * engine loop by frames, by seconds or until a condition holds, and several call Restart to check
 * that balances, tutorial state, a rating request or a purchase are still there after a fresh
 * boot. Static fields on the stubs do two jobs: some script the answers (BillingStub.s_testAnswer,
 * GameServerStub.s_news) and others, the s_calls lists, collect calls that the tests compare in
 * order.
 */
using System.Linq;

using Backends;
using CoreFramework;
using FrameworkOverlay;
using Xunit;

namespace JaldaZa.Tests
{
	public class BootTests
	{
		/// <summary>
		/// Gives the three balances in a fixed order (credits, premium, trainingToken), so expected
		/// arrays read the same way; a new player is expected to have { 200, 10, 2 }.
		/// </summary>
		private static int[] Balances()
		{
			var bank = GlobalDirector.Service<BankService>();
			return new[] { bank.GetBalance("credits"), bank.GetBalance("premium"), bank.GetBalance("trainingToken") };
		}

		[Fact]
		public void ANewPlayerBootsToTheMainMenuAndASecondStartFindsThem()
		{
			using var game = new GameHarness(false);
			var popups = GlobalDirector.Service<PopupService>();
			// Steps only until the connecting popup is current, so the test catches it before boot
			// reaches the main menu and closes it.
			game.StepUntil(() => popups.CurrentPopupID == PopupIdentifiers.k_popupGameConnecting);
			var connecting = popups.CurrentPopup;
			// Shown while the game connects, the popup already says so.
			Assert.Equal(GlobalDirector.Service<LocalisationService>().GetFrameworkText("PopupConnecting"), connecting.BodyText);
			// Guards against the popup showing the raw localisation key instead of the looked-up
			// text.
			Assert.NotEqual("PopupConnecting", connecting.BodyText);
			game.RunToMainMenu();

			// Uses == rather than Assert.Null. For a UnityEngine.Object, a destroyed popup
			// compares equal to null even though the variable still holds the reference.
			Assert.True(connecting == null);
			Assert.Equal(new[] { "CancelAll", "Schedule AppRetention 3.00:00:00" }, NotificationsStub.s_calls);
			var audio = GlobalDirector.Service<AudioService>();
			Assert.Equal(AudioIdentifiers.k_musicMenu, audio.LastMusicID);
			// The menu music is expected to start below full volume and reach exactly 1 after one
			// more second of stepping.
			Assert.True(audio.Music.volume < 1f);
			game.StepSeconds(1f);
			Assert.Equal(1f, audio.Music.volume);
			Assert.Equal(new[] { 200, 10, 2 }, Balances());

			string player = GlobalDirector.Service<LoginService>().m_playFabID;
			GlobalDirector.Service<BankService>().Withdraw("credits", 50);
			game.StepFrames(1);
			// After the restart the player ID must match and credits must read 150 (200 minus the
			// 50 withdrawn), so both have to outlive the reboot.
			game.Restart();

			Assert.Equal(player, GlobalDirector.Service<LoginService>().m_playFabID);
			Assert.Equal(new[] { 150, 10, 2 }, Balances());
		}

		[Fact]
		public void TutorialPopupsShowOnceAndGatedOnesOnlyWhileTheTutorialIsUnfinished()
		{
			using var game = new GameHarness();
			var tutorial = GlobalDirector.Service<TutorialService>();
			var outfit = tutorial.ShowCustomiseOutfit();
			// A second call while the outfit popup is still open still returns non-null. Only
			// after it is dismissed does the call give null.
			Assert.NotNull(tutorial.ShowCustomiseOutfit());
			outfit.RequestDismiss();
			Assert.Null(tutorial.ShowCustomiseOutfit());
			Assert.NotNull(tutorial.ShowFightIconWin());
			// Unlike the outfit popup, this one gives null on its second call without being
			// dismissed.
			Assert.Null(tutorial.ShowFightIconWin());
			Assert.NotNull(tutorial.ShowFullConfidence());

			GlobalDirector.Service<GameProgressService>().SetTutorialCompleted();
			game.StepFrames(1);
			game.Restart();

			tutorial = GlobalDirector.Service<TutorialService>();
			// With the tutorial marked complete before the restart, every tutorial popup, gated or
			// not, is expected to give null.
			Assert.Null(tutorial.ShowCustomiseOutfit());
			Assert.Null(tutorial.ShowFullConfidence());
			Assert.Null(tutorial.ShowFightIconWin());
		}

		[Fact]
		public void TheRatingRequestIsMadeOnceAndTheSettingsButtonForcesIt()
		{
			using var game = new GameHarness();
			var rating = GlobalDirector.Service<RatingService>();
			var popups = GlobalDirector.Service<PopupService>();
			rating.RequestRating();
			rating.RequestRating();
			Assert.Equal(PopupIdentifiers.k_popupGameRate, popups.CurrentPopupID);
			// Two requests must produce exactly one rating popup and nothing queued behind it.
			Assert.Empty(popups.QueuedPopupIDs);
			((PopupYesNoView)popups.CurrentPopup).OnConfirmPressed();
			Assert.Equal(new[] { "OpenRatingPage" }, StoreRatingStub.s_calls);

			game.Restart();
			rating = GlobalDirector.Service<RatingService>();
			popups = GlobalDirector.Service<PopupService>();
			Assert.True(rating.Requested);
			rating.RequestRating();
			// The request flag must survive the restart, so a further automatic request shows no
			// popup.
			Assert.Null(popups.CurrentPopup);
			GlobalDirector.Service<SceneService>().LoadSceneAdditively(SceneIdentifiers.k_settings);
			game.StepUntil(() => GameHarness.ActiveScene == SceneIdentifiers.k_settings);
			game.StepFrames(1);
			var view = UnityEngine.Object.FindObjectOfType<SettingsView>();
			view.FSMAnimator.Play("Idle");
			view.OnRatePressed();
			// The settings button shows the rating popup even though Requested is already true.
			Assert.Equal(PopupIdentifiers.k_popupGameRate, popups.CurrentPopupID);
		}

		[Fact]
		public void AdPlacementsReachTheAdNetwork()
		{
			using var game = new GameHarness();
			// Boot alone is expected to request only a banner.
			Assert.Equal(new[] { "Banner" }, AdNetworkStub.s_calls);

			bool? unlocked = null;
			GlobalDirector.Service<GameTransactionService>().TryToUnlock(new UnlockData() { m_unlockType = "ad" }, paid => unlocked = paid);
			// Checked without stepping, so the ad unlock must call back at once with paid set to
			// true.
			Assert.True(unlocked);

			// Leaving the rewards after a fight shows an interstitial, once.
			var factory = GlobalDirector.Factory<CharacterFactory>();
			var fighter = factory.CreateCharacter(factory.GetRecruitData("League00")).CharacterModel;
			GlobalDirector.Service<GameProgressService>().AddCharacter(fighter);
			// These static fields are set before the rewards scene is loaded.
			RewardsLocalDirector.s_characterID = fighter.m_id;
			RewardsLocalDirector.s_rewards = new RewardsContainer();
			RewardsLocalDirector.s_showInterstitial = true;
			GlobalDirector.Service<SceneService>().LoadSceneAdditively(SceneIdentifiers.k_rewards);
			game.StepSeconds(5f);
			UnityEngine.Object.FindObjectOfType<RewardsView>().OnBackTapped();
			game.StepFrames(2);

			// "Rewarded" comes from the ad unlock above and "Interstitial" from the back tap; each
			// must appear exactly once.
			Assert.Equal(new[] { "Banner", "Rewarded", "Interstitial" }, AdNetworkStub.s_calls);
			Assert.Equal(SceneIdentifiers.k_mainMenu, GameHarness.ActiveScene);
		}

		[Fact]
		public void OnlyAPaidPurchaseCreditsItsRewardsAndMarksAPurchaseMade()
		{
			using var game = new GameHarness();
			var iap = GlobalDirector.Service<IAPService>();
			var statuses = new System.Collections.Generic.List<PurchaseStatus>();
			// Picks the first product whose rewards include premium, so the balance check below
			// has something to measure.
			var product = iap.GetProducts().First(p => p.m_rewards.GetCurrencyAmount("premium") > 0);

			// With the stub's answer not yet set, this first purchase is expected to end as
			// Failed.
			iap.BuyProductID(product.m_id, statuses.Add);
			BillingStub.s_testAnswer = BillingStub.Answer.InvalidReceipt;
			iap.BuyProductID(product.m_id, statuses.Add);
			// Neither the failed purchase nor the one with an invalid receipt may change premium
			// from its starting 10.
			Assert.Equal(10, Balances()[1]);
			BillingStub.s_testAnswer = BillingStub.Answer.Paid;
			iap.BuyProductID(product.m_id, statuses.Add);
			game.StepFrames(1);

			Assert.Equal(new[] { PurchaseStatus.Failed, PurchaseStatus.InvalidReceipt, PurchaseStatus.Success }, statuses);
			// Only the paid purchase adds its premium amount, and only once.
			Assert.Equal(10 + product.m_rewards.GetCurrencyAmount("premium"), Balances()[1]);
			game.Restart();
			Assert.True(GlobalDirector.Service<PlayerProgressionService>().PurchaseMade);
		}
	

		[Fact]
		public void AfterTheTutorialTheMainMenuShowsTheServersNewsFirst()
		{
			using var game = new GameHarness();
			GlobalDirector.Service<GameProgressService>().SetTutorialCompleted();
			game.StepFrames(1);
			GameServerStub.s_news.Add(new GameServerStub.Message() { m_title = "Hello", m_body = "News", m_amount = 5 });
			// The news is added before the restart, so the main menu boots with it waiting.
			game.Restart();

			var animator = UnityEngine.Object.FindObjectOfType<MainMenuView>().FSMAnimator;
			animator.Play("Init");
			var popups = GlobalDirector.Service<PopupService>();
			Assert.Equal(PopupIdentifiers.k_popupGameNews, popups.CurrentPopupID);
			Assert.Equal("Hello", popups.CurrentPopup.HeaderText);
			int triggers = animator.TriggerHistory.Count;
			popups.CurrentPopup.RequestDismiss();
			// Dismissing the news popup must fire exactly one more animator trigger.
			Assert.Equal(triggers + 1, animator.TriggerHistory.Count);
			Assert.False(GlobalDirector.Service<UserMessageService>().HasNews());
		}
	}
}
