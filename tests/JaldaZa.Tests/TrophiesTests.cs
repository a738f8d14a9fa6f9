/*
 * Drives the Trophies scene, where each unlocked league has a page of suit mannequins.
 * EnterTrophies sets the league static, enters through the menu and, by reflection, supplies the
 * holders and changes the mannequin prefab. Mannequins and Tap then read and touch the first two.
 * A tap opens Toybox for an owned suit or Customise for a purchase, and the purchase returns to
 * Trophies.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CoreFramework;
using FrameworkOverlay;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static JaldaZa.Tests.CustomiseTests;
using static JaldaZa.Tests.ToyboxTests;

namespace JaldaZa.Tests
{
	public class TrophiesTests
	{
		private const BindingFlags k_private = BindingFlags.NonPublic | BindingFlags.Instance;

		/// <summary>
		/// Opens Trophies on the league as a caller would, with the scene's eight mannequin holders, and
		/// the mannequin prefab as in the asset: sparkles and "new" sticker hidden, the touch on its root.
		/// </summary>
		internal static TrophiesView EnterTrophies(GameHarness game, string leagueID)
		{
			TrophiesLocalDirector.s_leagueID = leagueID;
			var view = FromMenu<TrophiesView>(game, menu => menu.OnTrophiesPressed(), SceneIdentifiers.k_trophies);
			// Holders are added to the view's private list before the scene builds its mannequins,
			// so the mannequins are built into these holders.
			var holders = (List<Transform>)typeof(TrophiesView).GetField("m_mannequinHolders", k_private).GetValue(view);
			for (int i = 0; i < 8; ++i) holders.Add(new GameObject("Holder" + i).transform);
			var prefab = Resources.Load<GameObject>("Prefabs/Mannequin").GetComponent<MannequinView>();
			// The loaded prefab is changed itself, so every mannequin made from it starts with the
			// sticker and sparkles hidden and gets a touch component on its root.
			prefab.transform.Find("newSticker").gameObject.SetActive(false);
			prefab.transform.Find("sparkles").gameObject.SetActive(false);
			// The field is declared on CharacterView, so reflection goes through that type.
			typeof(CharacterView).GetField("m_touchComponent", k_private).SetValue(prefab, prefab.gameObject.AddComponent<TouchComponent>());
			return view;
		}

		/// <summary>
		/// The first two mannequins: "Priced" when sparkling (locked, revealed), "New" when the sticker shows.
		/// </summary>
		internal static string[] Mannequins(TrophiesView view)
		{
			var holders = (List<Transform>)typeof(TrophiesView).GetField("m_mannequinHolders", k_private).GetValue(view);
			return holders.Take(2).Select(holder =>
			{
				var mannequin = holder.GetChild(0).GetComponent<MannequinView>();
				// An empty string means neither the sparkles nor the sticker show.
				return (mannequin.transform.Find("sparkles").gameObject.activeSelf ? "Priced" : "") + (mannequin.transform.Find("newSticker").gameObject.activeSelf ? "New" : "");
			}).ToArray();
		}

		internal static void Tap(TrophiesView view, int holder)
		{
			var holders = (List<Transform>)typeof(TrophiesView).GetField("m_mannequinHolders", k_private).GetValue(view);
			// A pointer-up on the touch component counts as a tap.
			holders[holder].GetChild(0).GetComponent<MannequinView>().TouchComponent.OnPointerUp(new PointerEventData(null));
		}

		/// <summary>
		/// A page turn: the trigger, the clip's OnInitialiseEvent, then Idle again.
		/// </summary>
		private static void Turn(GameHarness game, TrophiesView view, string trigger)
		{
			// The clip's event is raised by hand and Idle is played again, so the page refreshes
			// as a real turn would.
			Play(view, trigger, trigger);
			view.OnInitialiseEvent();
			view.FSMAnimator.Play("Idle");
			game.StepFrames(1);
		}

		[Fact]
		public void PagesShowEachUnlockedLeaguesSuitsAndATapOpensToyboxOrThePurchase()
		{
			using var game = new GameHarness();
			var fighter = AddFighter("Model00", 0);
			var progress = GlobalDirector.Service<GameProgressService>();
			progress.SetLeagueUnlocked("League01");
			progress.SetDefeated(fighter, Opponent("Model02"));
			var view = EnterTrophies(game, "League00");
			Play(view, "Idle", "Idle");
			view.OnInitialiseEvent();
			// After beating Model02, the second League00 mannequin is priced and new.
			Assert.Equal(new[] { "", "PricedNew" }, Mannequins(view));
			Assert.False(Shown(view, "completedPanel"));

			view.LeagueItem.OnNextPressed();
			Turn(game, view, "Next");
			// Suit4 is Eve's, not yet beaten.
			Assert.Equal(new[] { "", "" }, Mannequins(view));
			// League01 is the last unlocked league, so no next button shows.
			Assert.False(Shown(view.LeagueItem, "nextButton"));
			Tap(view, 1);
			// Tapping a suit that is neither owned nor revealed leaves the scene as it is.
			Assert.Equal(SceneIdentifiers.k_trophies, GameHarness.ActiveScene);

			progress.SetDefeated(fighter, Opponent("Model04"));
			view.Draggable.OnBeginDrag(new PointerEventData(null));
			// Dragging 384 to the right turns back to the previous page.
			view.Draggable.OnDrag(new PointerEventData(null) { delta = new Vector2(384f, 0f) });
			Turn(game, view, "Previous");
			Assert.Equal(new[] { "", "PricedNew" }, Mannequins(view));
			view.LeagueItem.OnNextPressed();
			Turn(game, view, "Next");
			// Beating Model04 reveals League01's second suit as well.
			Assert.Equal(new[] { "", "PricedNew" }, Mannequins(view));

			Tap(view, 0);
			// Tapping an owned suit hands Toybox suit index 3 and Trophies as the scene to go back
			// to.
			Assert.Equal(new object[] { 3, SceneIdentifiers.k_trophies }, new object[] { ToyboxLocalDirector.s_suitIndex, ToyboxLocalDirector.s_exitSceneID });
			game.StepFrames(1);
			Assert.Equal(SceneIdentifiers.k_toybox, GameHarness.ActiveScene);
		}

		[Fact]
		public void ALockedSuitIsBoughtForTheLeaguesFighterWhoKeepsTheirOutfit()
		{
			using var game = new GameHarness();
			var fighter = AddFighter("Model00", 0);
			GlobalDirector.Service<GameProgressService>().SetDefeated(fighter, Opponent("Model02"));
			var view = EnterTrophies(game, "League00");
			Play(view, "Idle", "Idle");
			view.OnInitialiseEvent();
			Tap(view, 1);
			game.StepUntil(() => GameHarness.ActiveScene == SceneIdentifiers.k_customise);
			game.StepFrames(1);

			var customise = Find<CustomiseView>();
			Play(customise, "Next", "Intro");
			// The Purchase state of Customise is entered with 300 credits added, so the suit can
			// be afforded.
			Play(customise, "Purchase", "Purchase");
			GlobalDirector.Service<BankService>().Deposit("credits", 300);
			customise.OnConfirmPressed();
			Yes(game, "Unlock");
			game.StepUntil(() => GameHarness.ActiveScene == SceneIdentifiers.k_trophies);
			game.StepFrames(1);

			Assert.True(GlobalDirector.Service<OutfitService>().IsUnlocked("Suit", 2));
			// The fighter keeps suit index 1 and gets no HP boost, and 200 credits remain after
			// the purchase.
			Assert.Equal(new[] { 1, 0, 200 }, new[] { fighter.Outfit.m_suitIndex, fighter.m_boostHP, GlobalDirector.Service<BankService>().GetBalance("credits") });
			Assert.Contains("Progress ReachSuits 2", Backends.PlatformAchievementsStub.s_calls);
			// Both of League00's suits are now unlocked.
			Assert.True(Shown(Find<TrophiesView>(), "completedPanel"));
		}
	}
}
