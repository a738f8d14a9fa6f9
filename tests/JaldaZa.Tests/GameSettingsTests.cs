/*
 * Checks that each tuning value of the game settings service is read from the settings data the
 * harness loads.
 */
using System.Linq;

using CoreFramework;
using Xunit;

namespace JaldaZa.Tests
{
	public class GameSettingsTests
	{
		[Fact]
		public void TheGameSettingsAreLoadedFromTheSettingsData()
		{
			using var game = new GameHarness(false);
			// The cast yields null if the registered settings service is of another type, and the
			// first read then fails.
			var settings = GlobalDirector.Service<SettingsService>() as GameSettingsService;

			Assert.Equal(new[] { 0, 1.0, 1.5, 2.0 }, settings.m_prizeBrackets);
			Assert.Equal(new[] { 1.25, 1.0, 0.75, 0.5 }, settings.m_prizeAdjustments);
			// Values are grouped by type, so a mismatch is reported by its position in this order.
			Assert.Equal(new[] { 1, 1, 10, 1, 3, 10, 8, 1, 3, 3 }, new[] { settings.m_hurryCost, settings.m_hurryMinutes, settings.m_adMinutes, settings.m_freeMinutes, settings.m_trainingAds, settings.m_boostPrice, settings.m_dailyRewardHours, settings.m_drawCountAllowed, settings.m_loseCountAllowed, settings.m_saveFightCost });
			Assert.Equal(new[] { 0.5f, 0.8f, 1.1f, 0.05f, 1f, 1.2f }, new[] { settings.m_boostFight, settings.m_scaleMin, settings.m_scaleMax, settings.m_scaleStep, settings.m_randomHPMin, settings.m_randomHPMax });
			Assert.True(settings.m_teaseSlot);
			Assert.Equal(new[] { "League00" }, settings.m_baseLeagues);
			Assert.Equal("credits 100, credits 200, credits 500, credits 1000, trainingToken 1, trainingToken 2, premium 2", string.Join(", ", settings.m_spinRewards.Select(r => r.m_currencyID + " " + r.m_value)));
			Assert.Equal(10, settings.m_dailyRewards.Count);
			// The game name and the share link both come from the game data.
			Assert.Equal(("JaldaZa", "https://jaldaza.example"), (GameSettings.Instance().GetGameData().m_name, GameSettings.Instance().GetShareURL()));
		}
	}
}
