/*
 * Runs a spin from the menu to the wheel and back. The harness reopens the menu, the menu's spin
 * button loads the wheel scene, and the test drives the wheel's animator states by hand, calling
 * each view callback in the order its clips would. Rewards are read from the director's static
 * list, which sets both the section order and the index of the reward the wheel lands on.
 */
using System;
using System.Linq;

using CoreFramework;
using FrameworkOverlay;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace JaldaZa.Tests
{
	public class SpinTests
	{
		[Fact]
		public void TheWheelHasASectionPerRewardAndASpinDepositsTheChosenOneThenTheMenuMovesOn()
		{
			using var game = new GameHarness();
			// The menu is reopened with a time eight hours back before its spin button is pressed.
			MainMenuTests.ReopenMenu(game, DateTime.Now.AddHours(-8));
			var menu = UnityEngine.Object.FindObjectOfType<MainMenuView>();
			menu.FSMAnimator.Play("Back");
			menu.OnSpinPressed();
			var rewards = SpinLocalDirector.s_rewards;
			game.StepFrames(2);

			var view = UnityEngine.Object.FindObjectOfType<SpinView>();
			foreach (string currency in new[] { "credits", "trainingToken", "premium" })
			{
				// Every currency maps to the same section prefab, so whichever currencies the
				// rewards use, a section can be built for each.
				view.SectionPrefabs[currency] = Resources.Load<GameObject>("Prefabs/SpinSection");
			}
			var animator = view.FSMAnimator;
			animator.Play("Intro");
			view.OnCreateRewards();
			game.StepSeconds(1.5f);
			Assert.Equal(new[] { "Next", "Next" }, animator.TriggerHistory);

			int count = rewards.Count;
			float angle = 360f / count;
			Assert.Equal(count, view.SectionsHolder.childCount);
			for (int i = 0; i < count; ++i)
			{
				// With eight rewards the step is 45 degrees: section 0 sits at 0, section 1 at 315
				// and section 2 at 270, so the sections run clockwise from the top.
				Assert.Equal((360f - angle * i) % 360f, view.SectionsHolder.GetChild(i).localEulerAngles.z, 2);
				Assert.Equal(Vector3.one, view.SectionsHolder.GetChild(i).localScale);
			}
			// The section width follows the wheel's arc: half of sin(angle / 2) on each side of the middle.
			Assert.Equal(0.5f - 0.5f * (float)Math.Sin(angle * 0.5f * Math.PI / 180f), view.SectionsHolder.anchorMin.x, 4);

			animator.Play("Idle");
			view.OnSpinPressed();
			Assert.Equal("Spin", animator.TriggerHistory.Last());
			animator.Play("Spin");
			view.OnChooseReward();
			game.StepSeconds(1.1f);
			// The landed reward is the wheel angle over the section step, rounded: with eight
			// sections at 45 degrees, z = 90 picks index 2, and z close to 360 rounds to 8, which
			// the modulo turns into 0.
			var reward = rewards[Mathf.RoundToInt(view.WheelHolder.localEulerAngles.z / angle) % count];
			var bank = GlobalDirector.Service<BankService>();
			// The balance is read before the Reward state is entered, so the deposit happens when
			// that state plays and not when the choice is made.
			int before = bank.GetBalance(reward.m_currencyID);
			animator.Play("Reward");
			Assert.Equal(before + reward.m_value, bank.GetBalance(reward.m_currencyID));

			view.OnContinuePressed();
			animator.Play("End");
			// Only the menu triggers fired after this count are compared, so the menu's earlier
			// triggers do not count.
			int menuTriggers = menu.FSMAnimator.TriggerHistory.Count;
			view.OnExitScreen();
			game.StepFrames(1);
			Assert.False(SceneManager.GetSceneByName(SceneIdentifiers.k_spin).isLoaded);
			Assert.Equal(SceneIdentifiers.k_mainMenu, GameHarness.ActiveScene);
			// Leaving the wheel unloads its scene and sends exactly one Next to the menu's
			// animator.
			Assert.Equal(new[] { "Next" }, menu.FSMAnimator.TriggerHistory.Skip(menuTriggers));
			Assert.Empty(game.m_errors);
		}
	}
}
