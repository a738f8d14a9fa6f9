/*
 * Drives the main menu through a GameHarness. Each test starts a fresh game and reads which named
 * children of MainMenuView are active. It plays states on the view's FSMAnimator by hand, then
 * checks the trigger history, popups and scene loads. ReopenMenu is the shared setup, and the
 * settings and shop tests use it too. It marks the tutorial completed, sets the log date, switches
 * to the main menu scene and steps frames so the reloaded view exists. Callers then look the view
 * up again through View.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Backends;
using CoreFramework;
using FrameworkOverlay;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace JaldaZa.Tests
{
	public class MainMenuTests
	{
		/// <summary>
		/// Menu children that are hidden before the tutorial and shown after it; Gated reports
		/// their activeSelf in this same order.
		/// </summary>
		private static readonly string[] k_gated = { "trophyButton", "toyboxButton", "shopButton", "settingsButton", "crossPromoHolder" };

		/// <summary>
		/// Looked up anew on every access, so it follows each scene reload instead of holding an
		/// earlier instance.
		/// </summary>
		private static MainMenuView View
		{
			get { return UnityEngine.Object.FindObjectOfType<MainMenuView>(); }
		}

		private static bool[] Gated()
		{
			// If a named child is missing, Find returns null and reading gameObject throws,
			// failing the test rather than reporting false.
			return k_gated.Select(name => View.transform.Find(name).gameObject.activeSelf).ToArray();
		}

		/// <summary>
		/// Marks the tutorial done (and the log date as given) and opens the menu again.
		/// </summary>
		internal static void ReopenMenu(GameHarness game, DateTime? logDate = null)
		{
			var progress = GlobalDirector.Service<GameProgressService>();
			progress.SetTutorialCompleted();
			// With no date given the log date is now, so the daily spin is not due; the third test
			// shows it first offered at eight hours.
			progress.LogDate = logDate ?? DateTime.Now;
			GlobalDirector.Service<SceneService>().SwitchToScene(SceneIdentifiers.k_mainMenu);
			// Callers look up the new MainMenuView right after this returns, so the frames are
			// stepped here before returning.
			game.StepFrames(2);
		}

		[Fact]
		public void BeforeTheTutorialTheMenuHidesItsButtonsAndCharacterGoesThroughTheTutorialPopup()
		{
			using var game = new GameHarness();
			// At this point a fresh game has asked the ad network only for the banner.
			Assert.Equal(new[] { "Banner" }, AdNetworkStub.s_calls);
			Assert.All(Gated(), shown => Assert.False(shown));

			// Before the tutorial the character press shows the game-started popup first;
			// dismissing it and stepping one frame leads to character details.
			View.OnCharacterPressed();
			var popups = GlobalDirector.Service<PopupService>();
			Assert.Equal(FirstEncountersIdentifiers.k_gameStarted, popups.CurrentPopupID);
			popups.CurrentPopup.RequestDismiss();
			game.StepFrames(1);
			Assert.Equal(SceneIdentifiers.k_characterDetails, GameHarness.ActiveScene);
		}

		[Fact]
		public void AfterTheTutorialIdleTurnsToAttractAndTheButtonsOpenTheirScenes()
		{
			// The news shown first is BootTests.AfterTheTutorialTheMainMenuShowsTheServersNewsFirst.
			using var game = new GameHarness();
			ReopenMenu(game);
			Assert.All(Gated(), shown => Assert.True(shown));

			var animator = View.FSMAnimator;
			var popups = GlobalDirector.Service<PopupService>();
			// Entering Idle shows the menu's first-encounter popup, which is dismissed before
			// timing the idle wait.
			animator.Play("Idle");
			Assert.Equal(FirstEncountersIdentifiers.k_menu, popups.CurrentPopupID);
			popups.CurrentPopup.RequestDismiss();
			// Attract is not set after 14.5 seconds of idle but is after 15.5, so the idle timeout
			// lies between the two.
			game.StepSeconds(14.5f);
			Assert.False(animator.IsTriggerSet("Attract"));
			game.StepSeconds(1f);
			Assert.True(animator.IsTriggerSet("Attract"));
			animator.Play("Attract");
			// The back button in the Attract state sends the animator back to Idle.
			GlobalDirector.Service<InputService>().OnBackButtonPressed();
			Assert.Equal("Idle", animator.TriggerHistory.Last());

			var loads = new List<string>();
			// Each load is recorded as name and mode. The expected list shows Shop and Settings
			// loading additively over the menu, while Trophies and Toybox replace it, all in press
			// order within one frame.
			SceneManager.sceneLoaded += (scene, mode) => loads.Add(scene.name + " " + mode);
			View.OnShopPressed();
			View.OnSettingsPressed();
			View.OnTrophiesPressed();
			View.OnToyboxPressed();
			game.StepFrames(1);
			Assert.Equal(new[] { "Shop Additive", "Settings Additive", "Trophies Single", "Toybox Single" }, loads);
		}
			[Fact]
		public void TheDailySpinIsOfferedADailyPeriodAfterTheLogDateAndSpinOrBackStampsIt()
		{
			using var game = new GameHarness();
			var progress = GlobalDirector.Service<GameProgressService>();
			// A fresh game stamps the log date as now, so no Back trigger (the spin offer) is set.
			Assert.True(DateTime.Now - progress.LogDate < TimeSpan.FromMinutes(1));
			Assert.False(View.FSMAnimator.IsTriggerSet("Back"));
			// At 7.9 hours the spin is still not offered; 8 hours, below, is the first case that
			// offers it.
			ReopenMenu(game, DateTime.Now.AddHours(-7.9));
			Assert.False(View.FSMAnimator.IsTriggerSet("Back"));

			ReopenMenu(game, DateTime.Now.AddHours(-8));
			var animator = View.FSMAnimator;
			animator.Play("Back");
			// Spinning stamps the log date to now. It gives SpinLocalDirector a separate
			// collection with the same currency and value pairs as the daily rewards. The spin
			// scene becomes active with the menu still loaded beneath it.
			View.OnSpinPressed();
			Assert.True(DateTime.Now - progress.LogDate < TimeSpan.FromMinutes(1));
			var daily = GlobalDirector.Service<GameSettingsService>().m_dailyRewards;
			var rewards = SpinLocalDirector.s_rewards;
			Assert.NotSame(daily, rewards);
			// Pairs are compared as currency id and value joined into one string, then sorted, so
			// the copy's order does not matter.
			Assert.Equal(daily.Select(r => r.m_currencyID + r.m_value).OrderBy(r => r), rewards.Select(r => r.m_currencyID + r.m_value).OrderBy(r => r));
			game.StepFrames(1);
			Assert.Equal(SceneIdentifiers.k_spin, GameHarness.ActiveScene);
			Assert.True(SceneManager.GetSceneByName(SceneIdentifiers.k_mainMenu).isLoaded);

			ReopenMenu(game, DateTime.Now.AddHours(-9));
			View.FSMAnimator.Play("Back");
			// Back while the spin is offered fires Bypass instead of spinning, and the new log
			// date stamp is still there after a restart.
			GlobalDirector.Service<InputService>().OnBackButtonPressed();
			Assert.Equal("Bypass", View.FSMAnimator.TriggerHistory.Last());
			game.StepFrames(1);
			game.Restart();
			Assert.True(DateTime.Now - GlobalDirector.Service<GameProgressService>().LogDate < TimeSpan.FromMinutes(1));
		}
	}
}
