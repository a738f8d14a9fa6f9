/*
 * Opens settings over the main menu by way of MainMenuTests.ReopenMenu and reads the view's named
 * children. It checks the mute toggles, the support mail link, the rate popup and unloading on
 * back. It also checks that the mute choices persist across a restart. OpenSettings steps two
 * frames after the press and plays Idle on the view's animator before returning it.
 */
using System;

using CoreFramework;
using FrameworkOverlay;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace JaldaZa.Tests
{
	public class SettingsTests
	{
		private static SettingsView OpenSettings(GameHarness game)
		{
			MainMenuTests.ReopenMenu(game);
			UnityEngine.Object.FindObjectOfType<MainMenuView>().OnSettingsPressed();
			game.StepFrames(2);
			var view = UnityEngine.Object.FindObjectOfType<SettingsView>();
			view.FSMAnimator.Play("Idle");
			return view;
		}

		/// <summary>
		/// Finds a child by name under the view; if it is missing, Find returns null and
		/// GetComponent throws.
		/// </summary>
		private static T Child<T>(Component view, string name) where T : Component
		{
			return view.transform.Find(name).GetComponent<T>();
		}

		[Fact]
		public void SettingsMuteAndRememberShowTheVersionAndPlayerMailSupportRateAndUnload()
		{
			using var game = new GameHarness();
			var view = OpenSettings(game);
			string player = GlobalDirector.Service<LoginService>().m_playFabID;
			Assert.Equal(Application.version, Child<TextMeshProUGUI>(view, "versionText").text);
			Assert.Equal(player, Child<TextMeshProUGUI>(view, "playfabIDText").text);
			// Music starts unmuted. The toggle shows the mute state, which is why it is on after
			// muting and a restart.
			Assert.False(Child<Toggle>(view, "musicToggle").isOn);

			view.OnMusicPressed(true);
			view.OnSFXPressed(true);
			var audio = GlobalDirector.Service<AudioService>();
			Assert.True(audio.MusicMuted && audio.SFXMuted);
			view.OnSFXPressed(false);
			Assert.False(audio.SFXMuted);

			view.OnSupportPressed();
			// The subject is the game name, app version and login id. The opened URL has no
			// spaces, yet it unescapes back to this plain text.
			string subject = GameSettings.Instance().GetGameData().m_name + " Support - Version: " + Application.version + " - UserID: " + player;
			Assert.Equal("mailto:gamesupport@studio.example?subject=" + subject + "&body=", Uri.UnescapeDataString(Application.LastOpenedURL));
			Assert.DoesNotContain(" ", Application.LastOpenedURL);

			view.OnRatePressed();
			Assert.Equal(PopupIdentifiers.k_popupGameRate, GlobalDirector.Service<PopupService>().CurrentPopupID);

			// Back unloads the additively loaded settings scene, and the main menu is active
			// again.
			view.OnBackTapped();
			game.StepFrames(1);
			Assert.False(SceneManager.GetSceneByName(SceneIdentifiers.k_settings).isLoaded);
			Assert.Equal(SceneIdentifiers.k_mainMenu, GameHarness.ActiveScene);

			game.Restart();
			view = OpenSettings(game);
			// After the restart music stays muted and SFX stays unmuted, matching the last two
			// presses.
			Assert.True(Child<Toggle>(view, "musicToggle").isOn);
			Assert.False(Child<Toggle>(view, "sfxToggle").isOn);
		}
	}
}
