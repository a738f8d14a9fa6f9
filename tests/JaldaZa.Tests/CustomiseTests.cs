using System.Linq;
using Backends;
using CoreFramework;
using FrameworkOverlay;
using UnityEngine;
using TMPro;
using Xunit;

namespace JaldaZa.Tests
{
	public class CustomiseTests
	{
		internal static T Find<T>() where T : Object
		{
			return Object.FindObjectOfType<T>();
		}

		/// <summary>
		/// Plays the state the scene's animator controller reaches on the trigger just fired.
		/// </summary>
		internal static void Play(SceneFSMView view, string trigger, string state)
		{
			Animator animator = view.FSMAnimator;
			Assert.True(animator.IsTriggerSet(trigger), trigger + " not set; history: " + string.Join(",", animator.TriggerHistory));
			animator.ResetTrigger(trigger);
			animator.Play(state);
		}

		/// <summary>
		/// Reload leaves Change for a state of its own and comes back to Change.
		/// </summary>
		internal static void Reload(SceneFSMView view, string state = "Change")
		{
			Play(view, "Reload", "Reload");
			view.FSMAnimator.Play(state);
		}

		internal static bool Shown(Component holder, string child)
		{
			return holder.transform.Find(child).gameObject.activeSelf;
		}

		/// <summary>
		/// Answers yes to the popup once it shows, tutorial popups before it dismissed.
		/// </summary>
		internal static void Yes(GameHarness game, string header)
		{
			var popups = GlobalDirector.Service<PopupService>();
			game.StepUntil(() =>
			{
				if (popups.CurrentPopup is PopupYesNoView yesNo && yesNo.HeaderText == header) return true;
				popups.CurrentPopup?.RequestDismiss();
				return false;
			}, 30);
			((PopupYesNoView)popups.CurrentPopup).OnConfirmPressed();
		}

		/// <summary>
		/// From the menu into the hub, whose first visit recruits the first fighter and opens Customise.
		/// </summary>
		internal static CustomiseView EnterCustomise(GameHarness game)
		{
			Find<MainMenuView>().OnCharacterPressed();
			GlobalDirector.Service<PopupService>().CurrentPopup.RequestDismiss();
			game.StepUntil(() => GameHarness.ActiveScene == SceneIdentifiers.k_characterDetails);
			game.StepFrames(1);
			var hub = Find<CharacterDetailsView>();
			Play(hub, "Init", "Initialise");
			Play(hub, "Reload", "Load");
			game.StepUntil(() => GameHarness.ActiveScene == SceneIdentifiers.k_customise);
			game.StepFrames(1);
			var view = Find<CustomiseView>();
			Play(view, "Next", "Intro");
			return view;
		}

		internal static CharacterModel Opponent(string id)
		{
			var model = new CharacterModel();
			model.SetCharacterData(GlobalDirector.Service<MetadataService>().GetLoader<CharacterData>().GetItem(id));
			return model;
		}

		[Fact]
		public void SuitsListRevealedOnesOfTheLeagueAndALockedOneUnlocksWithItsBoost()
		{
			using var game = new GameHarness();
			var view = EnterCustomise(game);
			Play(view, "Idle", "Idle");
			var progress = GlobalDirector.Service<GameProgressService>();
			var fighter = progress.GetCharacter("Model00");

			// Suit2 is worn by Cleo, not yet beaten: League00's list holds Suit1 only.
			view.OnSuitPressed();
			Play(view, "Change", "Change");
			Assert.False(Shown(view.ChangeItem, "nextButton"));
			view.OnRevertPressed();
			Play(view, "Idle", "Idle");

			progress.SetDefeated(fighter, Opponent("Model02"));
			Assert.True(progress.IsNew("Suit", fighter.m_index, 2));
			view.OnSuitPressed();
			Play(view, "Change", "Change");
			view.ChangeItem.OnNextPressed();
			Reload(view);
			Assert.False(progress.IsNew("Suit", fighter.m_index, 2));
			// Suit3 belongs to League01.
			Assert.False(Shown(view.ChangeItem, "nextButton"));

			var bank = GlobalDirector.Service<BankService>();
			bank.Deposit("credits", 300);
			int hp = fighter.m_currentHP, max = fighter.m_maxHP;
			view.OnConfirmPressed();
			Yes(game, "Unlock");
			Play(view, "Idle", "Idle");
			Assert.Equal(2, fighter.Outfit.m_suitIndex);
			Assert.Equal(new[] { hp + 100, max + 100 }, new[] { fighter.m_currentHP, fighter.m_maxHP });
			Assert.Equal(200, bank.GetBalance("credits"));
			Assert.Contains("Design Outfits,Suit2", AnalyticsStub.s_calls);

			// Back to the free Suit1: the boost goes with Suit2.
			view.OnSuitPressed();
			Play(view, "Change", "Change");
			view.ChangeItem.OnPreviousPressed();
			Reload(view);
			view.OnConfirmPressed();
			Play(view, "Idle", "Idle");
			Assert.Equal(new[] { 1, hp, max }, new[] { fighter.Outfit.m_suitIndex, fighter.m_currentHP, fighter.m_maxHP });

			game.StepFrames(1);
			game.Restart();
			Assert.Equal(1, GlobalDirector.Service<GameProgressService>().GetCharacter("Model00").Outfit.m_suitIndex);
			Assert.True(GlobalDirector.Service<OutfitService>().IsUnlocked("Suit", 2));
		}
	
		[Fact]
		public void BodyScaleMovesByItsStepWithinTheRangeAHairColourIsWornAndRevertRestores()
		{
			using var game = new GameHarness();
			var view = EnterCustomise(game);
			Play(view, "Idle", "Idle");
			var fighter = GlobalDirector.Service<GameProgressService>().GetCharacter("Model00");

			view.OnHairPressed();
			Play(view, "Change", "Change");
			view.ChangeItem.OnNextPressed();
			Reload(view);
			view.OnRevertPressed();
			Play(view, "Idle", "Idle");

			view.OnBodyPressed();
			Play(view, "Change", "Change");
			for (int i = 0; i < 3; ++i) view.ScaleItem.OnNextPressed();
			Assert.False(Shown(view.ScaleItem, "nextButton"));
			view.ScaleItem.OnPreviousPressed();
			view.ChangeItem.OnNextPressed();
			Reload(view);
			view.OnConfirmPressed();
			Play(view, "Idle", "Idle");
			// Taller stops at 1.1, Smaller takes 0.05 off; the reverted hair is not worn.
			Assert.Equal(1.05f, fighter.m_scale, 4);
			Assert.Equal(new[] { 2, 1 }, new[] { fighter.Outfit.m_bodyIndex, fighter.Outfit.m_hairIndex });

			// Hair1's second colour is Hair3.
			view.OnHairPressed();
			Play(view, "Change", "Change");
			view.OnVariantPressed(1);
			Reload(view);
			view.OnConfirmPressed();
			Play(view, "Idle", "Idle");
			Assert.Equal(3, fighter.Outfit.m_hairIndex);
		}

		[Fact]
		public void RandomGivesAForenameAndLastNameConfirmSavesItAndAnEmptyNameKeepsTheCurrentOne()
		{
			using var game = new GameHarness();
			var view = EnterCustomise(game);
			Play(view, "Idle", "Idle");
			var fighter = GlobalDirector.Service<GameProgressService>().GetCharacter("Model00");
			var field = view.transform.Find("editName").GetComponent<TMP_InputField>();

			view.OnEditNamePressed();
			Play(view, "Name", "Editing");
			view.FSMAnimator.Play("EditName");
			Assert.Equal("Ava", field.text);
			view.OnRandomNamePressed();
			string name = field.text;
			Assert.Matches("^(Alex|Billie|Charlie|Dana|Jordan|Robin|Sam|Taylor) (Abbott|Bennett|Carter|Dawson|Ellis|Foster|Graham|Hughes)$", name);
			view.OnConfirmNamePressed();
			Play(view, "Idle", "Idle");
			Assert.Equal(name, fighter.m_name);
			Assert.Equal(name, view.transform.Find("characterName").GetComponent<TextMeshProUGUI>().text);

			view.OnEditNamePressed();
			Play(view, "Name", "Editing");
			view.FSMAnimator.Play("EditName");
			field.text = "";
			view.OnNameEdited("");
			Assert.Equal(name, field.text);
			view.OnConfirmNamePressed();
			Play(view, "Idle", "Idle");

			game.StepFrames(1);
			game.Restart();
			Assert.Equal(name, GlobalDirector.Service<GameProgressService>().GetCharacter("Model00").m_name);
		}
	
		[Fact]
		public void AFighterInASuitNoLeagueAcceptsOpensIdleAndBrowsesEverySuit()
		{
			using var game = new GameHarness();
			// A save without a suit loads suit 0, which no league accepts.
			var fighter = ToyboxTests.AddFighter("Model00", 0);
			fighter.Outfit.m_suitIndex = 0;
			CustomiseLocalDirector.s_characterID = fighter.m_id;
			GlobalDirector.Service<SceneService>().SwitchToScene(SceneIdentifiers.k_customise);
			game.StepFrames(2);
			var view = Find<CustomiseView>();
			Play(view, "Next", "Intro");
			Play(view, "Idle", "Idle");

			view.OnSuitPressed();
			Play(view, "Change", "Change");
			Assert.Equal(new[] { false, true }, new[] { Shown(view, "leagueItemView"), Shown(view.ChangeItem, "nextButton") });
			Assert.DoesNotContain(game.m_errors, e => !e.StartsWith("No sprite renderers"));
		}

		[Fact]
		public void VariantsShareTheirBasesUnlockAndRevealComesFromADefeatedOpponent()
		{
			using var game = new GameHarness();
			var outfits = GlobalDirector.Service<OutfitService>();
			var progress = GlobalDirector.Service<GameProgressService>();
			var fighter = ToyboxTests.AddFighter("Model00", 0);

			// Hair2 has no Unlock: free. Hair3 is the free Hair1's colour.
			Assert.Equal(new[] { true, true, false }, new[] { outfits.IsUnlocked("Hair", 2), outfits.IsUnlocked("Hair", 3), outfits.IsRevealed("Suit", 4) });
			Assert.Equal(outfits.GetDisplayUnlockAction("Hair", 1), outfits.GetDisplayUnlockAction("Hair", 3));
			// A new list drops the variant chosen in the last: Body1 has none.
			var list = new OutfitListContainer();
			list.SetListData(outfits.GetRevealedOutfits("Hair"));
			list.m_currentVariant = 1;
			list.SetListData(outfits.GetRevealedOutfits("Body"));
			Assert.Equal(1, list.GetCurrentOutfitIndex());

			progress.SetDefeated(fighter, Opponent("Model04"));
			Assert.True(outfits.IsRevealed("Suit", 4) && !outfits.IsUnlocked("Suit", 4));
			Assert.Equal(new[] { "League00", "League01" }, new[] { outfits.GetSuitLeague(2).m_id, outfits.GetSuitLeague(4).m_id });

			bool? paid = null;
			outfits.RequestUnlock("Suit", 4, result => paid = result);
			Yes(game, "Unlock");
			Assert.True(paid);
			Assert.Equal(5, GlobalDirector.Service<BankService>().GetBalance("premium"));
			Assert.Contains("Sink premium,5,Outfits,Suit4", AnalyticsStub.s_calls);
			Assert.True(outfits.IsUnlocked("Suit", 4) && !progress.IsRevealed("Suit", 4));
		}
	}
}
