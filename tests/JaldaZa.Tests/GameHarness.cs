using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.SceneManagement;

using Backends;
using Example;
using FrameworkOverlay;

namespace JaldaZa.Tests
{
	/// <summary>
	/// Boots the game as the start program does, in a fresh data folder, and runs it to the main menu.
	/// One per test: <c>using var game = new GameHarness();</c> (or <c>new GameHarness(false)</c> to
	/// stop right after the boot, then RunToMainMenu()). Restart() starts the app again on the same
	/// data (Restart(false) stops right after the boot). Errors and exceptions the engine logs are kept
	/// in m_errors; reaching the menu throws if any.
	/// </summary>
	public sealed class GameHarness : IDisposable
	{
		public const float k_frameSeconds = 1f / 30f;

		public readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "JaldaZaTests", Guid.NewGuid().ToString("N"));
		public readonly List<string> m_errors = new List<string>();

		public GameHarness(bool runToMainMenu = true)
		{
			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", m_dataPath);
			Application.logMessageReceived += OnLog;
			ClearServerAndStore();
			Start(runToMainMenu);
		}

		public static string ActiveScene
		{
			get { return SceneManager.GetActiveScene().name; }
		}

		/// <summary>
		/// A second start of the app: the engine and the stand-ins' records are cleared; the data, the
		/// server's news and the billing answer are kept.
		/// </summary>
		public void Restart(bool runToMainMenu = true)
		{
			Start(runToMainMenu);
		}

		/// <summary>
		/// Steps until MainMenu is active, then one frame more so its director has started.
		/// </summary>
		public void RunToMainMenu()
		{
			StepUntil(() => ActiveScene == SceneIdentifiers.k_mainMenu);
			StepFrames(1);
			if (m_errors.Count > 0)
			{
				throw new InvalidOperationException("Errors logged:\n" + string.Join("\n", m_errors));
			}
		}

		public void StepFrames(int frames)
		{
			for (int i = 0; i < frames; ++i)
			{
				EngineLoop.Step(k_frameSeconds);
			}
		}

		public void StepSeconds(float seconds)
		{
			StepFrames(Mathf.CeilToInt(seconds / k_frameSeconds));
		}

		/// <summary>
		/// Steps until the condition holds; throws after maxFrames.
		/// </summary>
		public void StepUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; !condition(); ++i)
			{
				if (i == maxFrames)
				{
					throw new TimeoutException("Not met after " + maxFrames + " frames; errors:\n" + string.Join("\n", m_errors));
				}
				EngineLoop.Step(k_frameSeconds);
			}
		}

		public void Dispose()
		{
			Application.logMessageReceived -= OnLog;
			EngineLoop.Reset();
			ClearRecords();
			ClearServerAndStore();
			if (Directory.Exists(m_dataPath))
			{
				Directory.Delete(m_dataPath, true);
			}
		}

		private void Start(bool runToMainMenu)
		{
			EngineLoop.Reset();
			ClearRecords();
			m_errors.Clear();
			GameScenes.Register();
			GameScenes.Boot();
			if (runToMainMenu)
			{
				RunToMainMenu();
			}
		}

		private void OnLog(string condition, string stackTrace, LogType type)
		{
			if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
			{
				m_errors.Add(condition);
			}
		}

		private static void ClearServerAndStore()
		{
			BillingStub.s_testAnswer = BillingStub.Answer.NotPaid;
			GameServerStub.s_news.Clear();
			AdNetworkStub.s_testHoldRewarded = false;
		}

		private static void ClearRecords()
		{
			AdNetworkStub.s_calls.Clear();
			AnalyticsStub.s_calls.Clear();
			BillingStub.s_calls.Clear();
			NotificationsStub.s_calls.Clear();
			PlatformAchievementsStub.s_calls.Clear();
			StoreRatingStub.s_calls.Clear();
		}
	}
}
