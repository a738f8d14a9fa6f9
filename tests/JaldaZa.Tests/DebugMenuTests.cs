/*
 * Checks, in one harness game, that each debug menu button changes what the bank, progress,
 * first-encounter, metadata and achievement services then report. The steps share state and run in
 * order. Later asserts rely on the effects of earlier buttons, and the final clear-data step must
 * undo all of them at once.
 */
using System.Linq;

using Backends;
using CoreFramework;
using FrameworkOverlay;
using TMPro;
using UnityEngine.SceneManagement;
using Xunit;

namespace JaldaZa.Tests
{
	public class DebugMenuTests
	{
		[Fact]
		public void EachDebugActionChangesWhatTheServicesReport()
		{
			using var game = new GameHarness();
			// The debug view is a root object of the main menu scene and starts inactive;
			// OnDebugPressed is what shows it.
			var debug = SceneManager.GetSceneByName(SceneIdentifiers.k_mainMenu).GetRootGameObjects().First(root => root.name == nameof(DebugMenuView)).GetComponent<DebugMenuView>();
			Assert.False(debug.gameObject.activeSelf);
			debug.OnDebugPressed();
			Assert.True(debug.gameObject.activeSelf);

			var bank = GlobalDirector.Service<BankService>();
			// Always read in the order credits, premium, training tokens, matching the expected
			// arrays below.
			int[] Balances() => new[] { bank.GetBalance("credits"), bank.GetBalance("premium"), bank.GetBalance("trainingToken") };
			debug.OnAddCredits();
			debug.OnAddPremium();
			debug.OnAddTokens();
			Assert.Equal(new[] { 300, 20, 12 }, Balances());

			var progress = GlobalDirector.Service<GameProgressService>();
			var encounters = GlobalDirector.Service<FirstEncounterService>();
			debug.OnSkipTutorial();
			Assert.True(progress.TutorialDone);
			encounters.SetEncountered(FirstEncountersIdentifiers.k_menu);
			debug.OnResetTutorial();
			// Reset must clear both the tutorial flag and the menu's first encounter; the OR fails
			// if either survives.
			Assert.False(progress.TutorialDone || encounters.IsEncountered(FirstEncountersIdentifiers.k_menu));

			debug.OnSkipLeague();
			debug.OnSkipLeague();
			// Each skip unlocks the next league in turn, and the label shows the last one
			// unlocked.
			Assert.Equal(new[] { "League00", "League01" }, progress.UnlockedLeagues);
			Assert.Equal("League01", debug.transform.Find("leagueText").GetComponent<TextMeshProUGUI>().text);

			debug.OnUnlockAll();
			var outfits = GlobalDirector.Service<MetadataService>().GetLoader<OutfitData>().GetAllItems();
			// An outfit of type Body must be among the unlocked bodies, Hair among the hairs, and
			// every other type among the suits.
			Assert.All(outfits, outfit => Assert.Contains(outfit.m_index, outfit.m_type == "Body" ? progress.UnlockedBodies : outfit.m_type == "Hair" ? progress.UnlockedHairs : progress.UnlockedSuits));

			debug.OnClearCurrencies();
			Assert.Equal(new[] { 0, 0, 0 }, Balances());

			debug.OnAddCredits();
			debug.OnSkipTutorial();
			encounters.SetEncountered(FirstEncountersIdentifiers.k_menu);
			debug.OnClearDataPressed();
			Assert.Equal(new[] { 0, 0, 0 }, Balances());
			Assert.False(progress.TutorialDone || encounters.IsEncountered(FirstEncountersIdentifiers.k_menu));
			Assert.Empty(progress.UnlockedLeagues);
			Assert.Empty(progress.UnlockedSuits);
			Assert.Equal("ResetAll", PlatformAchievementsStub.s_calls.Last());
		}
	}
}
