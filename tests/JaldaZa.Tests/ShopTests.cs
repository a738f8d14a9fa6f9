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

		private static object Field(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		private static string Text(string key, params object[] args)
		{
			return string.Format(GlobalDirector.Service<LocalisationService>().GetGameText(key), args);
		}

		[Fact]
		public void TheShopListsTheStoreProductsScrollsToTheFocusAndAPaidPurchaseCreditsAndHidesTheAdFreeOffer()
		{
			using var game = new GameHarness();
			ShopLocalDirector.s_currencyFocus = "credits";
			var view = OpenShop(game);
			// The scene's scroll list: the rows' holder is the scroll content, laid out by a horizontal group.
			var holder = Child<RectTransform>(view, "iapHolder");
			var snap = Child<ScrollSnap>(view, "scrollSnap");
			Child<ScrollRect>(snap, "scrollRect").content = holder;
			typeof(ScrollSnap).GetField("m_layoutGroup", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(snap, holder.gameObject.AddComponent<HorizontalLayoutGroup>());
			string snapped = null;
			snap.OnSnapped += row => snapped = row.name;
			var animator = view.FSMAnimator;
			animator.Play("Idle");
			game.StepSeconds(0.6f);
			Assert.Equal("credits_pack", snapped);

			var rows = holder.GetComponentsInChildren<IAPProductView>();
			Assert.Equal(new[] { "premium_small", "premium_medium", "premium_large", "credits_pack", "tokens_pack" }, rows.Select(row => row.name));
			Assert.Equal(new[] { "Pocket of Premium", "50 premium", "$0.99", Text("PremiumReward", 50) },
				new[] { "name", "description", "cost", "reward" }.Select(text => Child<TextMeshProUGUI>(rows[0], text).text));
			Assert.True(Child<Transform>(view, "adFreeObject").gameObject.activeSelf);

			var bank = GlobalDirector.Service<BankService>();
			var popups = GlobalDirector.Service<PopupService>();
			rows[0].OnProductTapped();
			Assert.Equal("Purchase", animator.TriggerHistory.Last());
			animator.Play("Purchase");
			Assert.Equal(Text("IAPFailedNoCharge"), popups.CurrentPopup.BodyText);
			Assert.Equal(10, bank.GetBalance("premium"));
			popups.CurrentPopup.RequestDismiss();
			Assert.Equal("Next", animator.TriggerHistory.Last());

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

			Object.FindObjectOfType<MainMenuView>().OnShopPressed();
			game.StepFrames(2);
			Assert.False(Child<Transform>(Object.FindObjectOfType<ShopView>(), "adFreeObject").gameObject.activeSelf);
			Assert.Empty(game.m_errors);
		}
	}
}
