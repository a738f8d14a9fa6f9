/*
 * Tests GameTransactionService: spending a currency, unlocking in several ways and paying to skip
 * time. Every choice comes through a popup, and Answer confirms or cancels the current yes/no
 * popup. A shortfall offers the shop, and the request is asked again once the asking scene
 * returns. The balances imply 10 premium and 200 credits at the start.
 */
using System;

using Backends;
using CoreFramework;
using FrameworkOverlay;
using Xunit;

namespace JaldaZa.Tests
{
	public class TransactionTests
	{
		private static PopupService Popups { get { return GlobalDirector.Service<PopupService>(); } }

		/// <summary>
		/// The cast throws if the current popup is not a yes/no popup, so each Answer also checks
		/// which kind of popup is open.
		/// </summary>
		private static void Answer(bool yes)
		{
			var popup = (PopupYesNoView)Popups.CurrentPopup;
			if (yes) popup.OnConfirmPressed(); else popup.OnCancelPressed();
		}

		[Fact]
		public void SpendingWithdrawsWhatCanBeAffordedAndOtherwiseOffersTheShop()
		{
			using var game = new GameHarness();
			var transactions = GlobalDirector.Service<GameTransactionService>();
			var bank = GlobalDirector.Service<BankService>();
			var scenes = GlobalDirector.Service<SceneService>();
			bool? paid = null;

			transactions.TryToSpend(new TransactionData() { m_currencyID = "premium", m_amount = 4 }, r => paid = r);
			// Spending 4 of the starting 10 premium succeeds and leaves 6.
			Assert.Equal((true, 6), (paid, bank.GetBalance("premium")));

			paid = null;
			transactions.TryToSpend(new TransactionData() { m_currencyID = "premium", m_amount = 7 }, r => paid = r);
			Assert.Equal("CantAffordHeader".LocaliseGame(), Popups.CurrentPopup.HeaderText);
			Answer(true);
			// Seven is more than 6, so the offer leads to the shop. The callback reports false,
			// the balance stays at 6, the shop focuses on premium and no exit scene is set.
			Assert.Equal((false, 6, "premium", ""), (paid, bank.GetBalance("premium"), ShopLocalDirector.s_currencyFocus, ShopLocalDirector.s_exitSceneID));
			game.StepUntil(() => scenes.GetActiveScene() == SceneIdentifiers.k_shop);
			scenes.UnloadScene(null);
			// Leaving the shop after a plain spend opens no further popup.
			Assert.Null(Popups.CurrentPopup);

			// The overload with a popup asks again once the scene it was asked from is active again.
			paid = null;
			transactions.TryToSpend(new PopupData() { m_header = "Boost" }, new TransactionData() { m_currencyID = "premium", m_amount = 9 }, r => paid = r);
			Answer(true);
			// The first yes answers the Boost popup and the second accepts the shop offer for the
			// shortfall.
			Answer(true);
			game.StepUntil(() => scenes.GetActiveScene() == SceneIdentifiers.k_shop);
			bank.Deposit("premium", 5);
			scenes.UnloadScene(null);
			// Once the scene comes back, the Boost popup is asked again and the callback has not
			// fired yet.
			Assert.Equal(("Boost", null), (Popups.CurrentPopup.HeaderText, paid));
			Answer(true);
			// The deposit brings the balance to 6 + 5 = 11, and paying 9 leaves 2.
			Assert.Equal((true, 2), (paid, bank.GetBalance("premium")));

			transactions.TryToSpend(new PopupData(), new TransactionData() { m_currencyID = "premium", m_amount = 1 }, r => paid = r);
			Answer(false);
			// Declining the popup reports false and spends nothing.
			Assert.Equal((false, 2), (paid, bank.GetBalance("premium")));
		}

		[Fact]
		public void UnlocksAreFreeWatchedOrPaidInTheirCurrency()
		{
			using var game = new GameHarness();
			var transactions = GlobalDirector.Service<GameTransactionService>();
			var results = new System.Collections.Generic.List<bool>();

			transactions.TryToUnlock(new UnlockData() { m_unlockType = "free" }, results.Add);
			transactions.TryToUnlock(new UnlockData() { m_unlockType = "ad" }, results.Add);
			// The ad unlock reports later than the free one, so steps run until both results are
			// in.
			game.StepUntil(() => results.Count == 2);
			transactions.TryToUnlock(new UnlockData() { m_unlockType = "credits", m_amount = 150 }, results.Add);

			Assert.Equal(new[] { true, true, true }, results);
			Assert.Contains("Rewarded", AdNetworkStub.s_calls);
			// A 150-credit unlock takes the 200 starting credits down to 50.
			Assert.Equal(50, GlobalDirector.Service<BankService>().GetBalance("credits"));
		}

		[Fact]
		public void SkippingTimeIsFreeWithinTheFreeMinutesAndOtherwisePremiumOrAnAd()
		{
			using var game = new GameHarness();
			var transactions = GlobalDirector.Service<GameTransactionService>();
			var skipped = TimeSpan.MinValue;

			// One minute costs nothing, 90 seconds cost 2 and ten minutes cost 10.
			Assert.Equal(new[] { 0, 2, 10 }, new[] { transactions.GetSkipCost(TimeSpan.FromMinutes(1)), transactions.GetSkipCost(TimeSpan.FromSeconds(90)), transactions.GetSkipCost(TimeSpan.FromMinutes(10)) });

			transactions.TrySkipTime(TimeSpan.FromSeconds(30), t => skipped = t);
			Assert.Equal("SkipTimeFree".LocaliseGame(), Popups.CurrentPopup.BodyText);
			Answer(true);
			// A free skip still asks through a popup and grants the full 30 seconds once
			// confirmed.
			Assert.Equal(TimeSpan.FromSeconds(30), skipped);

			transactions.TrySkipTime(TimeSpan.FromMinutes(25), t => skipped = t);
			((PopupMultiChoiceView)Popups.CurrentPopup).OnChoicePressed("ad");
			// The ad choice grants 10 minutes of the 25 asked for, and it arrives after some
			// frames.
			game.StepUntil(() => skipped == TimeSpan.FromMinutes(10));

			transactions.TrySkipTime(TimeSpan.FromMinutes(5), t => skipped = t);
			((PopupMultiChoiceView)Popups.CurrentPopup).OnChoicePressed("premium");
			// Paying in premium skips the full 5 minutes and takes the balance from 10 to 5.
			Assert.Equal((TimeSpan.FromMinutes(5), 5), (skipped, GlobalDirector.Service<BankService>().GetBalance("premium")));
		}
	}
}
