/*
 * Runs the game headless up to its main menu. Save data goes to a UnityData folder beside the
 * program unless UNITY_DATA_PATH is already set. Scenes are then registered and booted, and the
 * engine is stepped at 30 frames a second. Once the main menu is the active scene, it prints the
 * player ID and three balances and returns 0; otherwise it returns 1.
 */
using System;
using System.IO;

using UnityEngine;
using UnityEngine.SceneManagement;

using CoreFramework;
using FrameworkOverlay;

namespace Example
{
	/// <summary>
	/// Boots the game as the engine would, runs the frame loop and prints what happens, up to the main menu.
	/// </summary>
	public static class Program
	{
		private const int k_maxFrames = 3000;

		public static int Main()
		{
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_DATA_PATH")))
			{
				Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "UnityData"));
			}
			Console.WriteLine("Data folder: " + Application.persistentDataPath);

			GameScenes.Register();
			// The hook is added before Boot, so a scene that Boot loads is printed too.
			SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("Frame " + Time.frameCount + ": scene " + scene.name + " loaded");
			GameScenes.Boot();

			// 3000 frames of 1/30 s give the game 100 seconds of game time to reach the menu.
			for (int frame = 0; frame < k_maxFrames; ++frame)
			{
				EngineLoop.Step(1f / 30f);

				if (SceneManager.GetActiveScene().name == SceneIdentifiers.k_mainMenu)
				{
					var bankService = GlobalDirector.Service<BankService>();
					Console.WriteLine("Player: " + GlobalDirector.Service<LoginService>().m_playFabID);
					Console.WriteLine("Balances: credits " + bankService.GetBalance(OverlayBankIdentifiers.k_currencyCredits)
						+ ", premium " + bankService.GetBalance(OverlayBankIdentifiers.k_currencyPremium)
						+ ", training tokens " + bankService.GetBalance(OverlayBankIdentifiers.k_currencyTrainingToken));
					Console.WriteLine("Main menu shown.");
					return 0;
				}
			}

			Console.WriteLine("The main menu was not reached.");
			return 1;
		}
	}
}
