using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Backends;
using CoreFramework;
using FrameworkOverlay;
using TMPro;
using UnityEngine;
using Xunit;

namespace JaldaZa.Tests
{
	public class FightTests
	{
		private static T Find<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		private static string Text(Component view, string name)
		{
			return view.transform.Find(name).GetComponent<TextMeshProUGUI>().text;
		}

		/// <summary>
		/// Recruits the slot's first fighter as CharacterDetails does and opens FightChoice as its Fight button does.
		/// </summary>
		private static CharacterModel OpenFightChoice(GameHarness game)
		{
			var progress = GlobalDirector.Service<GameProgressService>();
			var player = GlobalDirector.Factory<CharacterFactory>().CreateCharacter("Model00").CharacterModel;
			player.IncreaseMaxHP(player.m_characterData.m_hpYielded);
			progress.AddCharacter(player);
			FightChoiceLocalDirector.s_leagueID = player.m_league;
			FightChoiceLocalDirector.s_playerCharacterID = player.m_id;
			GlobalDirector.Service<SceneService>().SwitchToScene(SceneIdentifiers.k_fightChoice);
			game.StepFrames(2);
			return player;
		}


		/// <summary>
		/// Recruits the slot's first fighter and hands FightLocalDirector the pair as FightChoice does, then
		/// opens Fight; the characters' animators get the "Attack" sub-state behaviour their controller holds.
		/// </summary>
		private static FightView OpenFight(GameHarness game, string opponentID = "Model01")
		{
			var player = GlobalDirector.Factory<CharacterFactory>().CreateCharacter("Model00").CharacterModel;
			player.IncreaseMaxHP(player.m_characterData.m_hpYielded);
			GlobalDirector.Service<GameProgressService>().AddCharacter(player);
			FightLocalDirector.s_playerCharacterID = player.m_id;
			FightLocalDirector.s_opponentCharacterID = opponentID;
			GlobalDirector.Service<SceneService>().SwitchToScene(SceneIdentifiers.k_fight);
			game.StepFrames(1);
			var view = Find<FightView>();
			foreach (var animator in Animators())
			{
				typeof(SubStateEventsBehaviour).GetField("m_stateName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(animator.GetBehaviour<SubStateEventsBehaviour>(), "Attack");
			}
			return view;
		}

		private static IEnumerable<Animator> Animators()
		{
			return UnityEngine.Object.FindObjectsOfType<CharacterView>().Select(c => c.transform.Find("animator").GetComponent<Animator>());
		}

		private static int HP(FightView view, string fighter)
		{
			return int.Parse(Text(view, fighter + "view/hp").Split(' ')[^3]);
		}

		/// <summary>
		/// One round from Choosing: the move button, Performing (tap, if any, within the tap time), both attack
		/// sub-states left, Checking; returns the action Checking took.
		/// </summary>
		private static string Round(GameHarness game, FightView view, Action move, Action tap = null)
		{
			var fsm = view.FSMAnimator;
			fsm.Play("Choosing");
			move();
			Assert.Equal("Perform", fsm.TriggerHistory.Last());
			fsm.Play("Performing");
			tap?.Invoke();
			game.StepSeconds(1.1f);
			foreach (var animator in Animators())
			{
				animator.Play("Attack.Move");
				animator.Play("Idle");
			}
			Assert.Equal("Check", fsm.TriggerHistory.Last());
			fsm.Play("Checking");
			game.StepSeconds(1.1f);
			return fsm.TriggerHistory.Last();
		}

		[Fact]
		public void FightChoiceRevealsTheFirstUndefeatedOpponentAndHandsTheFightOver()
		{
			using var game = new GameHarness();
			var player = OpenFightChoice(game);
			var view = Find<FightChoiceView>();
			var animator = view.FSMAnimator;
			Assert.True(animator.IsTriggerSet("Next"));
			animator.Play("Initialise");
			Assert.True(animator.IsTriggerSet("Reveal"));
			Assert.False(animator.GetBool("Boss"));
			Assert.Equal("Prize: +75 credits", Text(view, "victoryPrizeText"));
			Assert.Equal("Last year's winner", Text(view, "topModelTitle"));
			animator.Play("Reveal");
			view.TriggerRevealDone();
			view.OnContinuePressed();
			animator.Play("Regular");
			view.OnFightPressed();
			Assert.Equal(player.m_id, FightLocalDirector.s_playerCharacterID);
			Assert.Equal("Model01", FightLocalDirector.s_opponentCharacterID);
			game.StepFrames(1);
			Assert.Equal(SceneIdentifiers.k_fight, GameHarness.ActiveScene);
		}
	
		private static void NoErrors(GameHarness game)
		{
			// The placeholder character prefab has no sprite renderers for its outfit sheets.
			var errors = game.m_errors.Where(e => !e.StartsWith("No sprite renderers")).ToList();
			Assert.True(errors.Count == 0, string.Join("\n", errors));
		}

		/// <summary>
		/// Opens the fight, waits for the music to be read, and dismisses the first fight's two popups.
		/// </summary>
		private static FightView StartFight(GameHarness game, string opponentID = "Model01")
		{
			var view = OpenFight(game, opponentID);
			view.FSMAnimator.Play("Start");
			view.FSMAnimator.Play("Choosing");
			var popups = GlobalDirector.Service<PopupService>();
			popups.CurrentPopup.RequestDismiss();
			popups.CurrentPopup.RequestDismiss();
			return view;
		}

		[Fact]
		public void AFightStartsOnceTheMusicIsReadAndRoundsDealTheLeagueDamageWithItsOverrides()
		{
			using var game = new GameHarness();
			GlobalDirector.Service<GameProgressService>().SetTutorialCompleted();
			var view = OpenFight(game);
			var fsm = view.FSMAnimator;
			Assert.False(fsm.IsTriggerSet("Start"));
			game.StepFrames(3);
			Assert.True(fsm.IsTriggerSet("Start"));
			fsm.Play("Start");
			fsm.Play("Choosing");
			var popups = GlobalDirector.Service<PopupService>();
			Assert.Equal("Tutorial_Fight", popups.CurrentPopupID);
			popups.CurrentPopup.RequestDismiss();
			Assert.Equal(PopupIdentifiers.k_popupFightInfo, popups.CurrentPopupID);
			popups.CurrentPopup.RequestDismiss();

			view.OnAutoLoseToggled(true);
			for (int i = 0; i < 3; ++i)
			{
				Assert.Equal("Choose", Round(game, view, view.OnRockPressed));
			}
			Assert.Equal((200, 400), (HP(view, "player"), HP(view, "opponent")));
			view.OnAutoLoseToggled(false);
			Round(game, view, view.OnPaperPressed, view.OnPlayerIconPressed);
			Assert.Equal((200, 250), (HP(view, "player"), HP(view, "opponent")));
			view.OnAutoDrawToggled(true);
			Round(game, view, view.OnScissorsPressed, view.OnOpponentIconPressed);
			Assert.Equal((125, 200), (HP(view, "player"), HP(view, "opponent")));
			view.OnAutoDrawToggled(false);
			Round(game, view, view.OnScissorsPressed);
			int hp = HP(view, "player");
			Assert.True(hp == 25 ^ HP(view, "opponent") == 100);
			NoErrors(game);

			game.Restart();
			Assert.Equal(hp, GlobalDirector.Service<GameProgressService>().GetCharacter("Model00").m_currentHP);
		}
	}
}
