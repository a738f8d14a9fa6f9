/*
 * Drives the Toybox photo scene. It also keeps helpers that the Trophies tests reuse: AddFighter
 * recruits a fighter into a slot, FromMenu completes the tutorial and enters a scene through a
 * menu button, and EnterToybox plays the view into its Far state. The tests cycle poses, frames
 * and backdrops, zoom in and out, page between fighters past an empty slot, save and share a
 * snapshot, and take a hair pick through Customise and back. Static handoffs such as
 * CustomiseLocalDirector.s_forceHairIndex carry data between scenes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Backends;
using CoreFramework;
using FrameworkOverlay;
using UnityEngine;
using Xunit;
using static JaldaZa.Tests.CustomiseTests;

namespace JaldaZa.Tests
{
	public class ToyboxTests
	{
		/// <summary>
		/// A fighter of the given character in the given slot, as recruiting leaves it.
		/// </summary>
		internal static CharacterModel AddFighter(string id, int slot)
		{
			// The fighter is built from Opponent and then given a slot, so the same character can
			// stand as a recruited fighter.
			var model = Opponent(id);
			model.SetIndex(slot);
			GlobalDirector.Service<GameProgressService>().AddCharacter(model);
			return model;
		}

		/// <summary>
		/// With the tutorial done, back to the menu and through one of its buttons.
		/// </summary>
		internal static T FromMenu<T>(GameHarness game, Action<MainMenuView> press, string scene) where T : SceneFSMView
		{
			GlobalDirector.Service<GameProgressService>().SetTutorialCompleted();
			GlobalDirector.Service<SceneService>().SwitchToScene(SceneIdentifiers.k_mainMenu);
			// Two frames let the menu scene load so that its view can be found.
			game.StepFrames(2);
			press(Find<MainMenuView>());
			// The scene switch is not bound to a frame count, so the helper steps until the target
			// scene is active, then one frame more so its view exists for Find.
			game.StepUntil(() => GameHarness.ActiveScene == scene);
			game.StepFrames(1);
			return Find<T>();
		}

		internal static ToyboxView EnterToybox(GameHarness game)
		{
			// The view has to reach Far before its buttons are pressed, and every test here starts
			// from there.
			var view = FromMenu<ToyboxView>(game, menu => menu.OnToyboxPressed(), SceneIdentifiers.k_toybox);
			Play(view, "Next", "Intro");
			Play(view, "Next", "Far");
			return view;
		}

		private static string Child(Transform holder)
		{
			// Single throws unless the holder has exactly one child, so each step of a cycle also
			// checks that one item is shown at a time.
			return holder.Cast<Transform>().Single().name;
		}

		/// <summary>
		/// The holder's child names after each press, the first before any.
		/// </summary>
		private static List<string> Cycle(GameHarness game, Transform holder, Action press, int presses)
		{
			var names = new List<string> { Child(holder) };
			for (int i = 0; i < presses; ++i)
			{
				press();
				game.StepFrames(1);
				// Instantiated objects carry a "(Clone)" suffix, which is stripped so the names
				// compare with prefab names.
				names.Add(Child(holder).Replace("(Clone)", ""));
			}
			// The first name is read before any press and gets the same stripping here.
			names[0] = names[0].Replace("(Clone)", "");
			return names;
		}

		[Fact]
		public void PosesFramesAndBackdropsCycleFightersPageAndCloseAndFarZoom()
		{
			using var game = new GameHarness();
			AddFighter("Model00", 0);
			// Slot 1 stays empty.
			AddFighter("Model03", 2);
			var view = EnterToybox(game);
			var animator = Find<CharacterView>().transform.Find("animator").GetComponent<Animator>();

			var poses = new List<int>();
			for (int i = 0; i < 10; ++i)
			{
				view.OnPosePressed();
				poses.Add(animator.GetInteger("Variant"));
			}
			// Ten presses give variants 1 to 9 and then wrap to 0, so there are ten poses and 0 is
			// the one shown on entry.
			Assert.Equal(Enumerable.Range(1, 9).Append(0), poses);
			Assert.True(animator.GetBool("Success") && animator.TriggerHistory.Last() == "Snap");

			var frames = Cycle(game, view.FrameHolder, view.OnFramePressed, 3);
			// Three different frames come first and the fourth equals the first, so three frames
			// cycle.
			Assert.Equal(new[] { 3, 0 }, new[] { frames.Take(3).Distinct().Count(), frames.IndexOf(frames[3]) });
			var backdrops = Cycle(game, view.BackdropHolder, view.OnBackdropPressed, 8);
			// Eight backdrops come up once each, and the ninth press wraps back to the first.
			Assert.Equal(new[] { "Backdrop", "City", "League00Fight", "League01Fight", "Outdoor", "RedCarpet", "Sea", "Trophies" }, backdrops.Take(8).OrderBy(name => name, StringComparer.Ordinal));
			Assert.Equal(backdrops[0], backdrops[8]);

			view.OnClosePressed();
			Play(view, "ZoomIn", "ZoomIn");
			// The extra time lets the zoom finish before the scale and group alphas are read.
			game.StepSeconds(1.1f);
			// Zooming in scales the player to 1.2, hides the far controls and shows the close
			// ones; zooming out reverses both and scales the player to 0.6.
			Assert.Equal(new[] { 1.2f, 0f, 1f }, new[] { view.PlayerHolder.localScale.x, view.FarGroup.alpha, view.CloseGroup.alpha });
			view.FSMAnimator.Play("Close");
			view.OnFarPressed();
			Play(view, "ZoomOut", "ZoomOut");
			game.StepSeconds(1.1f);
			Assert.Equal(new[] { 0.6f, 1f, 0f }, new[] { view.PlayerHolder.localScale.x, view.FarGroup.alpha, view.CloseGroup.alpha });
			view.FSMAnimator.Play("Far");

			// The fighters sit in slots 0 and 2, so on the first one only the next button shows.
			Assert.Equal(new[] { false, true }, new[] { Shown(view.NavigationItem, "previousButton"), Shown(view.NavigationItem, "nextButton") });
			view.NavigationItem.OnNextPressed();
			game.StepFrames(2);
			// Next skips the empty slot 1 and lands on the slot 2 fighter. The scene is rebuilt,
			// so the view is found again and played back to Far.
			Assert.Equal("Model03", Find<CharacterView>().name);
			view = Find<ToyboxView>();
			Play(view, "Next", "Intro");
			Play(view, "Next", "Far");
			Assert.Equal(new[] { true, false }, new[] { Shown(view.NavigationItem, "previousButton"), Shown(view.NavigationItem, "nextButton") });
			view.NavigationItem.OnPreviousPressed();
			game.StepFrames(2);
			Assert.Equal("Model00", Find<CharacterView>().name);
		}

		[Fact]
		public void SnapWritesThePngToTheCacheAndShareHandsItToNativeShare()
		{
			using var game = new GameHarness();
			AddFighter("Model00", 0);
			var view = EnterToybox(game);
			// The share step needs the snapshot's absolute path in the cache folder.
			string file = FileSystem.GetAbsolutePath("JaldaZaScreenshot.png", FileSystem.Location.Cache);
			var logs = new List<string>();
			// The share call shows up only as a log line, so log messages are collected and the
			// handler is removed in finally so later tests do not add to the list.
			Application.LogCallback log = (condition, stackTrace, type) => logs.Add(condition);
			Application.logMessageReceived += log;
			try
			{
				view.OnSnapPressed();
				Play(view, "Snap", "Snap");
				// Share waits for the file.
				view.OnSharePressed();
				// The first share press, made before the file exists, sets no Share trigger.
				Assert.False(view.FSMAnimator.IsTriggerSet("Share"));
				game.StepFrames(2);
				// After two frames the file exists and begins with the PNG signature.
				Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(file).Take(4));

				view.OnSharePressed();
				Play(view, "Share", "Share");
				Assert.Contains("Design ShareSnap,", AnalyticsStub.s_calls);
				// The share carries the cached PNG with its image type, a subject and a text.
				Assert.Contains("NativeShare: files [" + file + " (image/png)], subject \"My model\", text \"Look at my model! https://jaldaza.example\"", logs);
				view.OnBackTapped();
				// Back from the snapshot sends the view to ZoomOut.
				Assert.True(view.FSMAnimator.IsTriggerSet("ZoomOut"));
			}
			finally
			{
				Application.logMessageReceived -= log;
			}
		}
	
		[Fact]
		public void AStudioHairIsHandedBackToToyboxAndNotSavedOnTheFighter()
		{
			using var game = new GameHarness();
			var fighter = AddFighter("Model00", 0);
			var view = EnterToybox(game);
			view.OnHairPressed();
			game.StepUntil(() => GameHarness.ActiveScene == SceneIdentifiers.k_customise);
			game.StepFrames(1);

			var customise = Find<CustomiseView>();
			Play(customise, "Next", "Intro");
			Play(customise, "StudioHair", "StudioHair");
			// The previous item and the second colour of Hair1 are picked in the studio mode, and
			// each change is reloaded before the confirm.
			customise.ChangeItem.OnPreviousPressed();
			Reload(customise, "StudioHair");
			// Hair1's second colour.
			customise.OnVariantPressed(1);
			Reload(customise, "StudioHair");
			customise.OnConfirmPressed();
			game.StepUntil(() => GameHarness.ActiveScene == SceneIdentifiers.k_toybox);
			game.StepFrames(1);

			// The fighter keeps hair index 1, because the studio pick is not written to the
			// fighter's outfit.
			Assert.Equal(1, fighter.Outfit.m_hairIndex);
			view = Find<ToyboxView>();
			Play(view, "Next", "Intro");
			Play(view, "Next", "Far");
			view.OnHairPressed();
			// The studio pick is handed back through the static, set to 3 here when hair is
			// pressed again in Toybox.
			Assert.Equal(3, CustomiseLocalDirector.s_forceHairIndex);
			// Customise takes its handoff.
			game.StepUntil(() => CustomiseLocalDirector.s_forceHairIndex < 0);
		}
	}
}
