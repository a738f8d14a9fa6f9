using System;
using System.Reflection;
using System.Threading;

using CoreFramework;
using CoreFramework.Json;
using FrameworkOverlay;
using TMPro;
using UnityEngine;
using Xunit;

namespace JaldaZa.Tests
{
	public class EnergyTests
	{
		private static int Tokens { get { return GlobalDirector.Service<BankService>().GetBalance("trainingToken"); } }

		// Moves the saved last drop of the training tokens back, as if the game had been closed that long.
		private static void CloseFor(GameHarness game, int seconds)
		{
			var serverData = GlobalDirector.Service<ServerDataService>();
			serverData.RetrievePlayerUserData("Energies", energies =>
			{
				energies["trainingToken"].AsDictionary()["DropTime"] = DateTime.Now.AddSeconds(-seconds).ToString();
				serverData.UpdateUserData("Energies", energies);
			});
			game.Restart();
		}

		private static EnergyComponent CreateEnergyComponent(TextMeshProUGUI amount, TextMeshProUGUI timeLeft)
		{
			var go = new GameObject("Energy");
			go.SetActive(false);
			var component = go.AddComponent<EnergyComponent>();
			var fields = BindingFlags.Instance | BindingFlags.NonPublic;
			typeof(EnergyComponent).GetField("m_energyID", fields).SetValue(component, "trainingToken");
			typeof(EnergyComponent).GetField("m_timeLeftText", fields).SetValue(component, timeLeft);
			typeof(LocalisedTextUI).GetField("m_text", fields).SetValue(component, amount);
			go.SetActive(true);
			return component;
		}

		[Fact]
		public void TokensDropEvery450SecondsUpToFiveIntoTheBankAndCatchUpForTimeClosed()
		{
			using var game = new GameHarness();
			Assert.Equal(2, Tokens);

			// Two drops fell due while closed; the third is due within two seconds (the saved time
			// keeps whole seconds only).
			CloseFor(game, 2 * 450 + 448);
			Assert.Equal(4, Tokens);
			var amount = new GameObject().AddComponent<TextMeshProUGUI>();
			var timeLeft = new GameObject().AddComponent<TextMeshProUGUI>();
			CreateEnergyComponent(amount, timeLeft);
			game.StepFrames(1);
			Assert.Equal(("0", "00:00:0"), (amount.text, timeLeft.text.Substring(0, 7)));
			Thread.Sleep(2100);
			game.StepSeconds(2.2f);
			Assert.Equal((5, "Full"), (Tokens, timeLeft.text));

			// Held at five; spending one restarts the clock.
			GlobalDirector.Service<BankService>().Withdraw("trainingToken", 1);
			game.StepFrames(1);
			Assert.StartsWith("00:07:2", timeLeft.text);

			CloseFor(game, 100 * 450);
			Assert.Equal(5, Tokens);

			// Tokens over the cap, as a reward gives, are kept however long the game was closed.
			GlobalDirector.Service<BankService>().Deposit("trainingToken", 2);
			game.StepFrames(1);
			CloseFor(game, 100 * 450);
			Assert.Equal(7, Tokens);
		}

		[Fact]
		public void EnergyComponentShowsTheAmountHeldOnceTheServiceConnects()
		{
			// The saved container holds three uncollected units.
			using var game = new GameHarness();
			var serverData = GlobalDirector.Service<ServerDataService>();
			serverData.RetrievePlayerUserData("Energies", energies =>
			{
				energies["trainingToken"].AsDictionary()["Current"] = 3;
				serverData.UpdateUserData("Energies", energies);
			});

			// Shown before the service has connected, so the base first shows amount zero.
			game.Restart(false);
			var amount = new GameObject().AddComponent<TextMeshProUGUI>();
			UnityEngine.Object.DontDestroyOnLoad(amount.gameObject);
			UnityEngine.Object.DontDestroyOnLoad(CreateEnergyComponent(amount, null).gameObject);
			game.RunToMainMenu();
			Assert.Equal("3", amount.text);
		}
	}
}
