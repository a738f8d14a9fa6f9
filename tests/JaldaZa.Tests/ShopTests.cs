/*
 * Opens the shop from the main menu and checks the product list, the scroll focus, failed and paid
 * purchases, rewarded ads and currency conversion. Helpers find named children, read a private
 * field by reflection and format localised game text, so expected strings follow the localisation
 * data. The asserted sums show the starting balances: 10 premium becomes 60 after a 50 purchase,
 * and 200 credits becomes 210 or 250.
 */
using System.Linq;
using System.Reflection;

using Backends;
using CoreFramework;
using FrameworkOverlay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace JaldaZa.Tests
{
	public class ShopTests
	{
		private static ShopView OpenShop(GameHarness game)
		{
			MainMenuTests.ReopenMenu(game);
			Object.FindObjectOfType<MainMenuView>().OnShopPressed();
			game.StepFrames(2);
			return Object.FindObjectOfType<ShopView>();
		}

		private static T Child<T>(Component parent, string name) where T : Component
		{
			return parent.transform.Find(name).GetComponent<T>();
		}

		/// <summary>
		/// Reads a private instance field; if the runtime type has none by that name, GetField
		/// returns null and the call throws.
		/// </summary>
		private static object Field(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		private static string Text(string key, params object[] args)
		{
			// The localised text is a format string whose placeholders are filled from args.
			return string.Format(GlobalDirector.Service<LocalisationService>().GetGameText(key), args);
		}

		[Fact]
		public void TheShopListsTheStoreProductsScrollsToTheFocusAndAPaidPurchaseCreditsAndHidesTheAdFreeOffer()
		{
			using var game = new GameHarness();
			// Set before opening, so the shop loads focused on the training token row.
			ShopLocalDirector.s_currencyFocus = "trainingToken";
			var view = OpenShop(game);
			// The scene's scroll list: the rows' holder is the scroll content, laid out by a horizontal group.
			var holder = Child<RectTransform>(view, "iapHolder");
			var snap = Child<ScrollSnap>(view, "scrollSnap");
			Child<ScrollRect>(snap, "scrollRect").content = holder;
			// Gives the ScrollSnap's private layout group a new horizontal group on the holder, so
			// the snap and the scroll content share one row holder.
			typeof(ScrollSnap).GetField("m_layoutGroup", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(snap, holder.gameObject.AddComponent<HorizontalLayoutGroup>());
			string snapped = null;
			snap.OnSnapped += row => snapped = row.name;
			var animator = view.FSMAnimator;
			animator.Play("Idle");
			// By 0.6 seconds after Idle, the snap has landed on the focused row.
			game.StepSeconds(0.6f);
			Assert.Equal("trainingToken_pack", snapped);

			var rows = holder.GetComponentsInChildren<IAPProductView>();
			// Rows follow the store products. The first row's name, description and cost come from
			// its product, and its reward line is PremiumReward formatted with 50.
			Assert.Equal(new[] { "premium_small", "premium_medium", "premium_large", "credits_pack", "trainingToken_pack" }, rows.Select(row => row.name));
			Assert.Equal(new[] { "Pocket of Premium", "50 premium", "$0.99", Text("PremiumReward", 50) },
				new[] { "name", "description", "cost", "reward" }.Select(text => Child<TextMeshProUGUI>(rows[0], text).text));
			Assert.True(Child<Transform>(view, "adFreeObject").gameObject.activeSelf);

			var bank = GlobalDirector.Service<BankService>();
			var popups = GlobalDirector.Service<PopupService>();
			// Before s_testAnswer is set, the tap fires Purchase. Playing Purchase shows the
			// no-charge failure popup and leaves premium at 10, and dismissing the popup fires
			// Next.
			rows[0].OnProductTapped();
			Assert.Equal("Purchase", animator.TriggerHistory.Last());
			animator.Play("Purchase");
			Assert.Equal(Text("IAPFailedNoCharge"), popups.CurrentPopup.BodyText);
			Assert.Equal(10, bank.GetBalance("premium"));
			popups.CurrentPopup.RequestDismiss();
			Assert.Equal("Next", animator.TriggerHistory.Last());

			// With a Paid answer the purchase succeeds: 10 + 50 = 60 premium.
			BillingStub.s_testAnswer = BillingStub.Answer.Paid;
			animator.Play("Idle");
			rows[0].OnProductTapped();
			animator.Play("Purchase");
			Assert.Equal(Text("IAPSuccessBody"), popups.CurrentPopup.BodyText);
			Assert.Equal(60, bank.GetBalance("premium"));
			popups.CurrentPopup.RequestDismiss();
			animator.Play("Idle");
			view.OnBackTapped();
			game.StepFrames(1);
			Assert.Equal(SceneIdentifiers.k_mainMenu, GameHarness.ActiveScene);

			// After a paid purchase, reopening hides the ad-free offer, and the harness logged no
			// errors during the run.
			Object.FindObjectOfType<MainMenuView>().OnShopPressed();
			game.StepFrames(2);
			Assert.False(Child<Transform>(Object.FindObjectOfType<ShopView>(), "adFreeObject").gameObject.activeSelf);
			Assert.Empty(game.m_errors);
		}
			[Fact]
		public void AWatchedAdDepositsTheViewsRewardAndASecondRequestWhileItPlaysIsIgnored()
		{
			using var game = new GameHarness();
			OpenShop(game).FSMAnimator.Play("Idle");
			var watch = Object.FindObjectOfType<WatchForRewardView>();
			// The reward is set through the view's private currency item, so the deposit is 50
			// credits: 200 + 50 = 250.
			var reward = (CurrencyItem)Field(watch, "m_currencyItem");
			reward.m_currencyID = "credits";
			reward.m_value = 50;
			var popups = GlobalDirector.Service<PopupService>();
			// Holding the rewarded ad keeps it playing after confirm. The second OnWatchAd then
			// shows no popup and adds no second Rewarded call.
			AdNetworkStub.s_testHoldRewarded = true;
			watch.OnWatchAd();
			Assert.Equal(PopupIdentifiers.k_popupGameQuestion, popups.CurrentPopupID);
			((PopupYesNoView)popups.CurrentPopup).OnConfirmPressed();
			watch.OnWatchAd();
			Assert.Null(popups.CurrentPopup);
			Assert.Single(AdNetworkStub.s_calls, "Rewarded");

			// Finishing with true deposits the reward, logs a source event tagged ShopAd and shows
			// the reward popup with the amount text.
			AdNetworkStub.FinishRewarded(true);
			Assert.Equal(250, GlobalDirector.Service<BankService>().GetBalance("credits"));
			Assert.Equal("Source credits,50,Reward,ShopAd", AnalyticsStub.s_calls.Last());
			Assert.Equal(Text("VideoRewardBodyFormat", "50 credits"), popups.CurrentPopup.BodyText);
		}

		[Fact]
		public void OnePremiumConvertsToTenCreditsOnYesAndWithoutPremiumNothingChanges()
		{
			using var game = new GameHarness();
			OpenShop(game);
			var convert = Object.FindObjectOfType<ConvertCurrencyView>();
			var bank = GlobalDirector.Service<BankService>();
			var popups = GlobalDirector.Service<PopupService>();
			// The conversion asks first. Confirming sinks 1 premium and sources 10 credits, giving
			// 200 + 10 = 210 credits and 10 - 1 = 9 premium, and logs the two events in that
			// order.
			convert.OnConvertRequested();
			Assert.Equal(Text("ConversionBody", Text("PremiumCost", 1), Text("CreditDisplay", 10)), popups.CurrentPopup.BodyText);
			((PopupYesNoView)popups.CurrentPopup).OnConfirmPressed();
			Assert.Equal(new[] { 210, 9 }, new[] { bank.GetBalance("credits"), bank.GetBalance("premium") });
			Assert.Equal(new[] { "Sink premium,1,Conversion,credits", "Source credits,10,Conversion,premium" }, AnalyticsStub.s_calls.TakeLast(2));

			// With zero premium, confirming shows the can't-afford popup and leaves both balances
			// unchanged.
			bank.SetBalance("premium", 0);
			convert.OnConvertRequested();
			((PopupYesNoView)popups.CurrentPopup).OnConfirmPressed();
			Assert.Equal(Text("CantAffordBodyNoShop", Text("PremiumCost", 1)), popups.CurrentPopup.BodyText);
			Assert.Equal(new[] { 210, 0 }, new[] { bank.GetBalance("credits"), bank.GetBalance("premium") });
		}
	}
}
