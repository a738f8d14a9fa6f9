/*
 * Writes each kind of progress through GameProgressService, steps a frame and restarts the
 * harness. It then checks that every value is read back from the reloaded service. The frame is
 * stepped before Restart so the writes are in place first.
 */
using System;

using CoreFramework;
using Xunit;

namespace JaldaZa.Tests
{
	public class ProgressTests
	{
		[Fact]
		public void WhatProgressWritesIsReadBackAfterARestart()
		{
			using var game = new GameHarness();
			var progress = GlobalDirector.Service<GameProgressService>();
			var characters = GlobalDirector.Service<MetadataService>().GetLoader<CharacterData>();
			var player = new CharacterModel();
			player.SetCharacterData(characters.GetItem("Model00"));
			player.SetIndex(1);
			var opponent = new CharacterModel();
			opponent.SetCharacterData(characters.GetItem("Model01"));
			progress.AddCharacter(player);
			progress.SetDefeated(player, opponent);
			progress.PromoteCharacter(player, "League01");
			progress.SetTrainingUnlocked("Train02");
			progress.SetBodyUnlocked(2);
			progress.SetHairUnlocked(2);
			progress.SetSuitUnlocked(3);
			progress.LogDate = new DateTime(2026, 3, 4, 5, 6, 7);
			game.StepFrames(1);
			game.Restart();

			// Fetched again after Restart so the assertions read the reloaded service, not the
			// instance that was written to.
			progress = GlobalDirector.Service<GameProgressService>();
			var loaded = progress.GetCharacterWithLeague("League00");
			// The reloaded character keeps its id, index and league, and also has 600 max HP and
			// one victory. That victory comes from SetDefeated and shows in the overall Stats as
			// well.
			Assert.Equal(("Model00", 1, "League01", 600, 1), (loaded.m_id, loaded.m_index, loaded.m_league, loaded.m_maxHP, loaded.Stats.m_victories));
			Assert.True(progress.IsDefeated("Model01"));
			// League00 is listed before the promoted League01.
			Assert.Equal(new[] { "League00", "League01" }, progress.UnlockedLeagues);
			Assert.Equal(new[] { "Train02" }, progress.UnlockedTrainings);
			Assert.Equal(1, progress.Stats.m_victories);
			Assert.Equal((true, true, true), (progress.UnlockedBodies.Contains(2), progress.UnlockedHairs.Contains(2), progress.UnlockedSuits.Contains(3)));
			Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7), progress.LogDate);
		}
	}
}
