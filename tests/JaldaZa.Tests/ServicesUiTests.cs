/*
 * Tests single services outside the full game. Each test resets EngineLoop, builds the service
 * directly and calls OnCompleteInitialisation where the service has it. It steps EngineLoop so
 * scene loads and input can take effect. The tests cover the scene stack, back button dispatch,
 * the popup queue and the fallback for missing text keys.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using UnityEngine;
using Xunit;

namespace JaldaZa.Tests
{
	public class ServicesUiTests
	{
		[Fact]
		public void UnloadingAnAdditiveSceneActivatesTheSceneBeneath()
		{
			// After the reset, only these two scenes are registered for SceneService to load by
			// name.
			EngineLoop.Reset();
			EngineLoop.RegisterScene("MainMenu");
			EngineLoop.RegisterScene("Shop");
			var scenes = new SceneService();
			scenes.OnCompleteInitialisation();
			var active = new List<string>();
			// Collects every scene name OnSceneActive reports, in order.
			scenes.OnSceneActive += active.Add;

			scenes.SwitchToScene("MainMenu");
			EngineLoop.Step(0.1f);
			scenes.LoadSceneAdditively("Shop");
			EngineLoop.Step(0.1f);
			Assert.Equal("Shop", scenes.GetActiveScene());
			// Passing null unloads the top scene, Shop here. The scene beneath is reported active
			// again and also becomes Unity's active scene.
			scenes.UnloadScene(null);
			EngineLoop.Step(0.1f);

			Assert.Equal(new[] { "MainMenu", "Shop", "MainMenu" }, active);
			Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void TheBackButtonReachesTheNewestListenerOnly()
		{
			EngineLoop.Reset();
			var input = new InputService();
			string pressed = string.Empty;
			Action first = () => pressed += "first ";
			Action second = () => pressed += "second ";
			input.AddBackButtonListener(first);
			// second is the most recently added listener.
			input.AddBackButtonListener(second);

			// Escape held for one step makes ServiceUpdate call only second. After second is
			// removed, OnBackButtonPressed reaches first, which gives the expected order.
			Input.SetKey(KeyCode.Escape, true);
			EngineLoop.Step(0.1f);
			input.ServiceUpdate();
			input.RemoveBackButtonListener(second);
			input.OnBackButtonPressed();

			Assert.Equal("second first ", pressed);
		}

		[Fact]
		public void QueuedPopupsShowOneAtATime()
		{
			EngineLoop.Reset();
			var popups = new PopupService();
			popups.OnCompleteInitialisation();
			// The first queued popup shows at once; the second is created but stays inactive until
			// the first closes.
			var question = (PopupYesNoView)popups.QueuePopup(PopupIdentifiers.k_popupGameQuestion);
			var skipTime = (PopupMultiChoiceView)popups.QueuePopup(PopupIdentifiers.k_popupSkipTime);
			bool? decided = null;
			question.OnPopupDecided += confirmed => decided = confirmed;
			Assert.Same(question, popups.CurrentPopup);
			Assert.False(skipTime.gameObject.activeSelf);

			// Cancel decides false and moves the queue on to the next popup, which becomes active.
			question.OnCancelPressed();

			Assert.False(decided);
			Assert.Same(skipTime, popups.CurrentPopup);
			Assert.True(skipTime.gameObject.activeSelf);
		}

		[Fact]
		public void AKeyWithNoTextComesBackAsTheKey()
		{
			EngineLoop.Reset();
			var localisation = new LocalisationService();
			localisation.OnCompleteInitialisation();

			// A framework key with text returns that text; a game key with none returns the key
			// itself.
			Assert.Equal("Connecting...", localisation.GetFrameworkText("PopupConnecting"));
			Assert.Equal("NoSuchKey", localisation.GetGameText("NoSuchKey"));
		}
	}
}
