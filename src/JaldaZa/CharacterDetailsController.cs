/*
 * Drives the character details screen with a state machine: the constructor collects services,
 * finds the requested slot's position in the ordered slot list, registers the state callbacks and
 * fires the Init action. Load chooses what that position shows: the unlock page one past the last
 * slot, a recruit teaser for an empty slot, or the manage view for an existing character. Manage
 * first runs tutorials and a pending ceremony, and only then subscribes the button handlers, which
 * ExitStateManage removes again. Handlers pass data to other scenes through static fields on their
 * local directors before switching scene. m_introShown and m_previousTrainingSpins are static, so
 * their values outlive this controller.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Tween;
using DG.Tweening;
using FrameworkOverlay;
using UnityEngine;

namespace JaldaZa
{
	public sealed class CharacterDetailsController : SceneFSMController
	{
		private const float k_crisisThreshold = 0.35f;
		/// <summary>
		/// Fraction of max HP that one boost grants, before it is capped by the training still
		/// needed; at 1 a character with 80 max HP would get RoundToInt(80) = 80, limited to
		/// whatever is still missing.
		/// </summary>
		private const float k_boostTraining = 1;
		/// <summary>
		/// Resource paths of particle prefabs, created under a view holder by ResourceUtils.
		/// </summary>
		private const string k_fullConfidenceParticles = "Prefabs/Particles/FullConfidence";
		private const string k_boostTrainingParticles = "Prefabs/Particles/BoostTraining";
		private const string k_spinIncreaseParticles = "Prefabs/Particles/SpinIncrease";

		/// <summary>
		/// Formatted with the slot's league ID, so each league has its own teaser prefab.
		/// </summary>
		private const string k_teaserPrefabPath = "Prefabs/Teasers/{0}";

		/// <summary>
		/// Formatted with the training ID to build the localisation key for the training popup
		/// header.
		/// </summary>
		private const string k_trainTitleHeader = "{0}Title";

		/// <summary>
		/// State names; these must match the states the FSM defines, because callbacks are
		/// registered by these strings.
		/// </summary>
		private const string k_stateInitialise = "Initialise";
		private const string k_stateLoad = "Load";
		private const string k_stateUnlock = "Unlock";
		private const string k_stateRecruit = "Recruit";
		private const string k_stateLeagueProgress = "LeagueProgress";
		private const string k_stateManage = "Manage";

		/// <summary>
		/// Action names passed to m_fsm.ExecuteAction; which state each one leads to is decided by
		/// the FSM's own transitions.
		/// </summary>
		private const string k_actionInit = "Init";
		private const string k_actionReload = "Reload";
		private const string k_actionUnlock = "Unlock";
		private const string k_actionRecruit = "Recruit";
		private const string k_actionManage = "Manage";
		private const string k_actionManageIntro = "ManageIntro";
		private const string k_actionProgress = "Progress";

		private CharacterDetailsView m_view;
		private GameProgressService m_gameProgressService;
		private GameSettingsService m_settingsService;
		private GameTransactionService m_transactionService;
		private AchievementService m_achievementService;
		private SlotsService m_slotsService;
		private PopupService m_popupService;
		private LeagueService m_leagueService;
		private OutfitService m_outfitService;
		private RatingService m_ratingService;
		private TrainingService m_trainingService;
		private TutorialService m_tutorialService;
		private MetricsService m_metricsService;
		private BankService m_bankService;

		/// <summary>
		/// Static, so it survives scene switches; it records leagues whose intro snap has already
		/// run, so ManageIntro is only chosen the first time a league is shown.
		/// </summary>
		private static List<String> m_introShown = new List<String>();

		/// <summary>
		/// Slot indexes in display order; m_currentIndex is a position in this list, and a position
		/// equal to Count stands for the unlock page after the last slot.
		/// </summary>
		private List<int> m_slotsOrder = new List<int>();
		/// <summary>
		/// Training items keyed by their training data ID; Load fills it once, on the first pass
		/// where it is empty.
		/// </summary>
		private Dictionary<string, TrainingItemController> m_trainingItems = new Dictionary<string, TrainingItemController>();

		private TrainingFactory m_trainingFactory;
		private CharacterFactory m_characterFactory;
		private CharacterController m_characterController;

		private CharacterModel m_characterModel;
		/// <summary>
		/// Position in m_slotsOrder, not a slot index; it ranges from 0 to m_slotsOrder.Count.
		/// </summary>
		private int m_currentIndex;

		private CharacterData m_recruitData;
		private string m_slotLeagueID = string.Empty;

		private LeagueData m_leagueData;
		/// <summary>
		/// Copied from the director's static flag at construction; while true, the league bar first
		/// shows one fight less and the Progress action animates the rest.
		/// </summary>
		private bool m_delayLeagueProgress;

		/// <summary>
		/// Static spin count that the spin meter last showed; comparing it with
		/// TrainingLocalDirector.s_trainingSpins decides whether the meter animates a gain.
		/// </summary>
		private static int m_previousTrainingSpins = 0;

		/// <summary>
		/// Kept so OnDispose and ExitStateManage can stop them before their callbacks reach a
		/// torn-down view.
		/// </summary>
		private Sequence m_pendingSequence;
		private Coroutine m_coroutine;
		private GameObject m_particles;
		private GameObject m_teaserObject;
		private PopupView m_tutorialPopup;

		public CharacterDetailsController(CharacterDetailsLocalDirector localDirector, CharacterDetailsView view, int characterIndex) : 
			base(localDirector, view, SceneIdentifiers.k_mainMenu)
		{
			m_view = view;
			m_view.OnPreviousRequested += OnPreviousRequested;
			m_view.OnNextRequested += OnNextRequested;

			// Read here because the director clears its static flag right after constructing this
			// controller.
			m_delayLeagueProgress = CharacterDetailsLocalDirector.s_delayLeagueProgress;

			m_achievementService = GlobalDirector.Service<AchievementService>();
			m_gameProgressService = GlobalDirector.Service<GameProgressService>();
			m_settingsService = GlobalDirector.Service<GameSettingsService>();
			m_transactionService = GlobalDirector.Service<GameTransactionService>();
			m_slotsService = GlobalDirector.Service<SlotsService>();
			m_popupService = GlobalDirector.Service<PopupService>();
			m_leagueService = GlobalDirector.Service<LeagueService>();
			m_outfitService = GlobalDirector.Service<OutfitService>();
			m_ratingService = GlobalDirector.Service<RatingService>();
			m_trainingService = GlobalDirector.Service<TrainingService>();
			m_tutorialService = GlobalDirector.Service<TutorialService>();
			m_metricsService = GlobalDirector.Service<MetricsService>();
			m_bankService = GlobalDirector.Service<BankService>();
				
			m_audioService.PlayMusic(AudioIdentifiers.k_musicMenu, true);

			// Translate the requested slot index into a list position; if no entry matches,
			// m_currentIndex keeps its default of 0 and the first slot is shown.
			m_slotsOrder = m_slotsService.GetOrderedSlotIndexes();

			for (int i = 0; i < m_slotsOrder.Count; i++)
			{
				if (m_slotsOrder[i] == characterIndex)
				{
					m_currentIndex = i;
					break;
				}
			}

			m_trainingFactory = localDirector.GetFactory<TrainingFactory>();
			m_characterFactory = GlobalDirector.Factory<CharacterFactory>();

			// Manage, Recruit and Unlock get exit callbacks because they register the back button
			// or subscribe handlers that have to be undone on leaving.
			m_fsm.RegisterStateCallback(k_stateInitialise, EnterStateInitialise);
			m_fsm.RegisterStateCallback(k_stateLoad, EnterStateLoad);
			m_fsm.RegisterStateCallback(k_stateManage, EnterStateManage, null, ExitStateManage);
			m_fsm.RegisterStateCallback(k_stateRecruit, EnterStateRecruit, null, ExitStateRecruit);
			m_fsm.RegisterStateCallback(k_stateUnlock, EnterStateUnlock, null, ExitStateUnlock);
			m_fsm.RegisterStateCallback(k_stateLeagueProgress, EnterStateLeagueProgress);
			m_fsm.ExecuteAction(k_actionInit);
		}

		/// <summary>
		/// Dismisses any tutorial popup and stops the pending coroutine and sequence, so that none
		/// of their callbacks runs against this controller after disposal.
		/// </summary>
		public override void OnDispose()
		{
			if (m_tutorialPopup != null)
			{
				m_tutorialPopup.RequestDismiss();
				m_tutorialPopup = null;
			}

			m_coroutine.Stop();
			m_pendingSequence.Stop();

			base.OnDispose();
		}

		private void EnterStateInitialise()
		{
			Reload();
		}

		private void EnterStateLoad()
		{
			int amount = m_slotsOrder.Count;
			bool isTutorialComplete = m_tutorialService.IsTutorialComplete();

			// Previous is hidden at position 0. Next needs the tutorial to be complete; on the
			// last slot it also needs m_teaseSlot, so with 3 slots position 2 reaches the unlock
			// page only when teasing is on, and at position 3 Next is hidden.
			m_view.ShowPrevious(m_currentIndex != 0);
			m_view.ShowNext(isTutorialComplete && m_currentIndex < amount);
			if (m_currentIndex == (amount - 1))
			{
				m_view.ShowNext(isTutorialComplete && m_settingsService.m_teaseSlot);
			}

			// The model stays null on the unlock page and for an empty slot, and each of those
			// takes its own branch below.
			m_characterModel = null;
			if (m_currentIndex < amount)
			{
				m_characterModel = m_gameProgressService.GetCharacterWithLeague(m_slotsService.GetSlotLeague(m_slotsOrder[m_currentIndex]));
			}

			m_view.Initialise(m_characterModel);

			// The character is reused when the model is unchanged; moving to another slot disposes
			// it so the next block builds the right one.
			if (m_characterController != null && m_characterController.CharacterModel != m_characterModel)
			{
				m_characterController.Dispose();
				m_characterController = null;
			}

			if (m_characterController == null && m_characterModel != null)
			{
				m_characterController = m_characterFactory.CreateCharacter(m_characterModel);
				m_characterController.AttachTo(m_view.CharacterHolder);
			}

			m_view.ShowTrainingBoost(isTutorialComplete);

			// Items are created only once per controller; until the tutorial is complete only the
			// first training ID is added before the loop breaks.
			if (m_trainingItems.Count == 0)
			{
				List<string> trainingIDs = m_trainingFactory.GetTrainingIDs();
				foreach (string id in trainingIDs)
				{
					TrainingItemController trainingItem = m_trainingFactory.CreateTrainingItem(id);

					m_trainingItems.Add(trainingItem.TrainingData.m_id, trainingItem);
					m_view.AddTrainingItem(trainingItem);

					if (!isTutorialComplete)
					{
						break;
					}
				}
			}

			if (m_characterModel == null)
			{
				m_view.SetBoostedHP(0);

				// Position equal to Count is the unlock page; any other null model is an empty
				// slot.
				if (m_currentIndex == amount)
				{
					m_fsm.ExecuteAction(k_actionUnlock);
				}
				else
				{
					// With no unlocked leagues, this slot is recruited at once without showing the
					// teaser or a cost.
					if (m_gameProgressService.UnlockedLeagues.Count == 0)
					{
						m_slotLeagueID = m_slotsService.GetSlotLeague(m_slotsOrder[m_currentIndex]);
						m_recruitData = m_characterFactory.GetRecruitData(m_slotLeagueID);

						RecruitCharacter();
					}
					else
					{
						m_fsm.ExecuteAction(k_actionRecruit);
					}
				}
			}
			else
			{
				InitialiseManage();

				// Camera shouldn't snap to the first training item every time we come back to this scene
				string nextAction = m_introShown.Contains(m_characterModel.m_league) ? k_actionManage : k_actionManageIntro;
				m_fsm.ExecuteAction(nextAction);
			}
		}

		/// <summary>
		/// Resolves the league to show: if GetLeague returns null the previous league is used;
		/// otherwise, if the outfit does not suit it, the first unlocked suit is put on the model
		/// and the character and progress is saved. Buttons stay disabled until the pending
		/// ceremony ends.
		/// </summary>
		private void InitialiseManage()
		{
			m_view.DisableButtons();

			m_leagueData = m_leagueService.GetLeague(m_characterModel.m_league);
			if (m_leagueData == null)
			{
				m_leagueData = m_leagueService.GetPreviousLeague(m_characterModel.m_league);
			}
			else if (!m_leagueService.IsOutfitAppropriate(m_characterModel, m_leagueData.m_id))
			{
				List<OutfitData> unlockedSuits = m_outfitService.GetUnlockedSuits(m_leagueData.m_id);
				m_outfitService.ApplyOutfitPart(m_characterModel, OutfitIdentifiers.k_typeSuit, unlockedSuits.GetFirst().m_index);
				m_characterController.SetSuit(unlockedSuits.GetFirst().m_index);
				m_gameProgressService.RequestSave();
			}

			m_view.SetLeague(m_leagueData, !m_delayLeagueProgress);

			if (m_delayLeagueProgress)
			{
				// Shows progress minus one so the bar starts before the last fight;
				// EnterStateLeagueProgress later passes the full count, so 3 fights of 5 shows 2/5
				// and then animates to 3.
				int leagueFights = m_leagueService.GetLeagueFightsProgress(m_leagueData) - 1;
				int leagueTotal = m_leagueService.GetLeagueFightsAmount(m_leagueData);
				m_view.SetLeagueProgress(leagueFights, leagueTotal);
			}

			// Alert buttons stay hidden until UpdateAlertVisibility runs at the end of the
			// ceremony.
			HideAlertButtons();
			UpdateBoostTrainingText();

			m_view.SetBoostedHP(m_characterModel.m_boostHP);
			m_view.ShowNewOutfits(m_gameProgressService.AreNew(m_characterModel.m_index, m_leagueData.m_id));
		}

		private void EnterStateManage()
		{
			// Marks this league so later visits choose Manage rather than ManageIntro.
			m_introShown.AddUnique(m_characterModel.m_league);
			m_view.SnapToFirstTraining();

			// Waits one frame, then runs the character details tutorial. Its callback enables
			// buttons and fires Progress when league progress was delayed. Otherwise, if there are
			// new suits, it shows the new suit tutorial; if none of these apply, it shows the
			// first training tutorial and runs the pending confidence flow.
			m_coroutine = GlobalDirector.WaitForFrame(() =>
			{
				m_tutorialService.ShowCharacterDetails(() =>
				{
					if (m_delayLeagueProgress)
					{
						m_view.EnableButtons();
						m_delayLeagueProgress = false;
						m_fsm.ExecuteAction(k_actionProgress);
					}
					else if (m_gameProgressService.AreNewSuits(m_characterModel.m_index, m_leagueData.m_id))
					{
						m_tutorialService.ShowNewSuit((bool shown) =>
						{
							if (shown)
							{
								// When the suit tutorial was shown, pending currencies are flushed
								// and the customise scene opens with Suit forced.
								m_bankService.FlushPendingCurrencies();

								CustomiseLocalDirector.s_forceType = "Suit";
								OnCustomiseRequested();
							}
							else
							{
								CheckPendingConfidence();
							}
						});
					}
					else
					{
						m_tutorialPopup = m_tutorialService.ShowFirstTraining();
						CheckPendingConfidence();
					}
				});
			});
		}

		/// <summary>
		/// Full confidence is celebrated only when HP is pending and the model is maxed out;
		/// otherwise the animation is updated now and again once the ceremony finishes.
		/// </summary>
		private void CheckPendingConfidence()
		{
			// Check if the confidence meter needs to go from 0 to 100
			bool showFullConfidence = m_characterModel.m_pendingHP > 0 && m_characterModel.IsMaxedOut();

			if (!showFullConfidence)
			{
				UpdateConfidenceAnimation();
			}

			// Show pending bonuses such as training or medals
			m_pendingSequence = m_view.StartPendingCeremony(() =>
			{
				RegisterBackButton();

				m_view.OnTrainRequested += OnTrainRequested;
				m_view.OnBoostTrainRequested += OnBoostTrainRequested;
				m_view.OnFightRequested += OnFightRequested;
				m_view.OnPromotionRequested += OnPromotionRequested;
				m_view.OnSpinRequested += OnSpinRequested;
				m_view.OnCustomiseRequested += OnCustomiseRequested;
				m_view.OnLeagueChangeRequested += OnLeagueChangeRequested;

				UpdateReminderVisibility();

				// Flush DEF/ATK to display Spend! badge correctly
				m_bankService.FlushPendingCurrencies();
				
				m_view.EnableButtons();

				if (showFullConfidence)
				{
					m_audioService.PlaySFX(AudioIdentifiers.k_sfxConfidenceMaxed);
					CelebrateFullConfidence(k_fullConfidenceParticles, 2);
				}
				else
				{
					UpdateConfidenceAnimation();
				}

				// Snap to a suggested training now everything is ready
				foreach (KeyValuePair<string, TrainingItemController> item in m_trainingItems)
				{
					if (item.Value.CheckUnlock())
					{
						m_view.SnapToTraining(item.Key);
						break;
					}
				}

				UpdateAlertVisibility();

				// Logs current HP as the Confidence achievement value each time the ceremony
				// completes.
				m_achievementService.LogEventWithValue("Confidence", m_characterModel.m_currentHP, 1);
			});
		}

		private void OnCustomiseRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

			CustomiseLocalDirector.s_characterID = m_characterModel.m_id;
			m_sceneService.SwitchToScene(SceneIdentifiers.k_customise);
		}

		/// <summary>
		/// Resets both spin counters to zero, which makes the meter idle, then gives the spin scene
		/// a shuffled copy of the rewards so the settings list keeps its order. OnSceneActive is
		/// subscribed before the additive load so the return to this scene is observed.
		/// </summary>
		private void OnSpinRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
			
			TrainingLocalDirector.s_trainingSpins = 0;
			m_previousTrainingSpins = 0;

			UpdateSpinButton();
			UpdateAlertVisibility();

			SpinLocalDirector.s_rewards = new List<CurrencyItem>(m_settingsService.m_spinRewards);
			SpinLocalDirector.s_rewards.Shuffle();

			m_sceneService.OnSceneActive += OnSceneActive;
			m_sceneService.LoadSceneAdditively(SceneIdentifiers.k_spin, null);
		}

		/// <summary>
		/// Unsubscribes itself the first time the character details scene becomes active again,
		/// then asks for a rating unless one was already requested.
		/// </summary>
		private void OnSceneActive(string sceneName)
		{
			if (sceneName == SceneIdentifiers.k_characterDetails)
			{
				m_sceneService.OnSceneActive -= OnSceneActive;

				if (!m_ratingService.Requested)
				{
					m_ratingService.RequestRating();
				}
			}
		}

		private void OnPromotionRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

			// Promotes the character before the new job scene opens, passing the character ID and
			// next league through that director's statics.
			m_gameProgressService.PromoteCharacter(m_characterModel, m_leagueData.m_nextLeague);

			NewJobLocalDirector.s_characterID = m_characterModel.m_id;
			NewJobLocalDirector.s_leagueID = m_leagueData.m_nextLeague;

			m_sceneService.SwitchToScene(SceneIdentifiers.k_newJob);
		}

		/// <summary>
		/// Training stays disabled until the popup is confirmed or cancelled. On each difficulty
		/// change the chosen difficulty is stored and points are recomputed, capped by the training
		/// needed: a maximum of 30 with 10 needed gives 10, and 0 selects the TrainingPopupBodyMax
		/// text.
		/// </summary>
		private void OnTrainRequested(string trainingID)
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

			m_view.DisableTraining();

			PopupYesNoView popupView = m_trainingFactory.ShowTrainingPanel(PopupIdentifiers.k_popupTrainingPlay, trainingID) as PopupYesNoView;
			popupView.SetHeaderText(string.Format(k_trainTitleHeader, trainingID).LocaliseGame());

			int trainingPoints = 0;
			DifficultyView difficultyView = popupView.GetComponentInChildren<DifficultyView>();
			difficultyView.SetAvailableDifficulties(m_trainingService.GetAvailableDifficulties(trainingID));
			difficultyView.OnDifficultyChanged += (difficulty) =>
			{
				m_trainingService.SetChosenDifficulty(trainingID, difficulty);

				trainingPoints = m_trainingService.GetMaxTrainingPoints(m_leagueData, trainingID, difficulty);
				trainingPoints = Mathf.Min(m_characterModel.GetTrainingNeeded(), trainingPoints);

				string credits = GameTextIdentifiers.GetLocalisedCurrency("credits", m_trainingService.GetMaxCredits(trainingID, difficulty));

				string bodyID = "TrainingPopupBodyMax";
				string trainingCurrency = string.Empty;
				if (trainingPoints > 0)
				{
					bodyID = "TrainingPopupBody";
					trainingCurrency = GameTextIdentifiers.GetLocalisedCurrency("trainingPoints", trainingPoints);
				}

				popupView.SetLocalisedBodyText(bodyID, credits, trainingCurrency);
			};

			// The handler is subscribed before the saved difficulty is selected, so a change event
			// raised by this selection already updates the body text.
			difficultyView.SetSelected(m_trainingService.GetChosenDifficulty(trainingID));
			
			// One training token is charged per session, whatever the difficulty.
			const int trainingCost = 1;
			popupView.SetLocalisedConfirmButtonText("ConfirmTraining", GameTextIdentifiers.GetLocalisedCost("trainingToken", trainingCost));
			popupView.OnPopupConfirmed += () =>
			{
				TransactionData transaction = new TransactionData
				{
					m_currencyID = "trainingToken",
					m_amount = trainingCost
				};

				m_transactionService.TryToSpend(transaction, (bool paid) =>
				{
					// Training is re-enabled whether or not the payment went through; only a
					// successful payment fills the training director's statics and switches scene.
					m_view.EnableTraining();

					if (paid)
					{
						TrainingLocalDirector.s_playerCharacterID = m_characterModel.m_id;
						TrainingLocalDirector.s_trainingID = trainingID;
						TrainingLocalDirector.s_difficulty = m_trainingService.GetChosenDifficulty(trainingID);

						m_sceneService.SwitchToScene(SceneIdentifiers.k_training);
					}
				});
			};

			popupView.OnPopupCancelled += () =>
			{
				m_view.EnableTraining();
			};
		}

		/// <summary>
		/// Points equal max HP capped by the training needed; cost is CeilToInt(m_boostPrice ×
		/// needed percentage), so a price of 10 with 25% needed costs 3 premium.
		/// </summary>
		private void OnBoostTrainRequested()
		{
			int trainingPoints = Mathf.RoundToInt(k_boostTraining * m_characterModel.m_maxHP);
			trainingPoints = Math.Min(m_characterModel.GetTrainingNeeded(), trainingPoints);

			int trainingCost = Mathf.CeilToInt(m_settingsService.m_boostPrice * m_characterModel.GetTrainingNeededPercentage());
			string premium = GameTextIdentifiers.GetLocalisedCost("premium", trainingCost);

			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

			PopupData popupData = new PopupData
			{
				m_header = "BoostTrainingHeader".LocaliseGame(),
				m_body = "BoostTrainingBody".LocaliseGame(premium, trainingPoints)
			};

			m_transactionService.TryToSpend(popupData, new TransactionData
			{
				m_currencyID = "premium",
				m_amount = trainingCost
			}, (bool confirmed) =>
			{
				if (confirmed)
				{
					// The HP actually added is queued as pending HP, and the ceremony started
					// below plays it.
					m_characterModel.m_pendingHP += m_characterModel.IncreaseCurrentHP(trainingPoints);
					m_gameProgressService.RequestSave();

					UpdateBoostTrainingText();
					UpdateReminderVisibility();

					m_pendingSequence = m_view.StartPendingCeremony(() =>
					{
						m_audioService.PlaySFX(AudioIdentifiers.k_sfxConfidenceMaxed);
						UpdateAlertVisibility();
					});

					CelebrateFullConfidence(k_boostTrainingParticles, 3);
				}
			});
		}

		/// <summary>
		/// Spawns the particles, plays the celebration, and after timeToIdle seconds returns the
		/// character to idle and shows the full-confidence tutorial; the coroutine is kept so
		/// exiting Manage or disposing can stop it.
		/// </summary>
		private void CelebrateFullConfidence(string particleID, float timeToIdle)
		{
			m_particles = ResourceUtils.LoadAndInstantiateGameObject(particleID, m_view.ParticlesHolder);

			m_characterController.Celebrate();
			m_coroutine = GlobalDirector.WaitFor(timeToIdle, () =>
			{
				m_characterController.Idle();
				m_tutorialPopup = m_tutorialService.ShowFullConfidence();
			});
		}

		private void OnFightRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

			// Hands the league and character to the fight choice scene through its director's
			// statics.
			FightChoiceLocalDirector.s_leagueID = m_leagueData.m_id;
			FightChoiceLocalDirector.s_playerCharacterID = m_characterModel.m_id;

			m_sceneService.SwitchToScene(SceneIdentifiers.k_fightChoice);
		}

		private void OnLeagueChangeRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

			// Opens the leagues scene on top of this one for this character's slot, with touch
			// turned off there.
			LeaguesLocalDirector.s_slotIndex = m_characterModel.m_index;
			LeaguesLocalDirector.s_allowTouch = false;
			m_sceneService.LoadSceneAdditively(SceneIdentifiers.k_leagues, null);
		}

		/// <summary>
		/// Undoes what the ceremony callback set up and removes the particles, so a later return to
		/// Manage does not subscribe the handlers twice.
		/// </summary>
		private void ExitStateManage()
		{
			UnregisterBackButton();

			m_view.OnTrainRequested -= OnTrainRequested;
			m_view.OnBoostTrainRequested -= OnBoostTrainRequested;
			m_view.OnFightRequested -= OnFightRequested;
			m_view.OnPromotionRequested -= OnPromotionRequested;
			m_view.OnSpinRequested -= OnSpinRequested;
			m_view.OnCustomiseRequested -= OnCustomiseRequested;
			m_view.OnLeagueChangeRequested -= OnLeagueChangeRequested;

			if (m_particles != null)
			{
				GameObject.Destroy(m_particles);
				m_particles = null;
			}

			m_coroutine.Stop();
			m_pendingSequence.Stop();
		}

		/// <summary>
		/// Passes the full fight count as pending progress; InitialiseManage drew the bar one fight
		/// lower when progress was delayed.
		/// </summary>
		private void EnterStateLeagueProgress()
		{
			int leagueFights = m_leagueService.GetLeagueFightsProgress(m_leagueData);
			m_view.SetPendingProgress(leagueFights);
		}

		/// <summary>
		/// Shows the league's teaser prefab for an empty slot; a free recruit shows an empty cost
		/// label, otherwise the localised cost.
		/// </summary>
		private void EnterStateRecruit()
		{
			RegisterBackButton();

			m_slotLeagueID = m_slotsService.GetSlotLeague(m_slotsOrder[m_currentIndex]);

			LeagueData leagueData = m_leagueService.GetLeague(m_slotLeagueID);
			m_view.SetLeague(leagueData, false);

			m_recruitData = m_characterFactory.GetRecruitData(m_slotLeagueID);

			string prefabPath = string.Format(k_teaserPrefabPath, m_slotLeagueID);
			m_teaserObject = ResourceUtils.LoadAndInstantiateGameObject(prefabPath, m_view.TeaserHolder, m_slotLeagueID);
			TeaserSlotView teaserView = m_teaserObject.GetComponent<TeaserSlotView>();

			teaserView.OnRecruitRequested += OnRecruitRequested;

			if (m_recruitData.m_cost.IsFree())
			{
				teaserView.SetCost(string.Empty);
			}
			else
			{
				teaserView.SetCost(GameTextIdentifiers.GetLocalisedCost(m_recruitData.m_cost));
			}
		}

		/// <summary>
		/// A free recruit happens at once; a paid one goes through the spend confirmation and logs
		/// a metrics sink event before recruiting.
		/// </summary>
		private void OnRecruitRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

			if (m_recruitData.m_cost.IsFree())
			{
				RecruitCharacter();
			}
			else
			{
				string cost = GameTextIdentifiers.GetLocalisedCost(m_recruitData.m_cost);
				PopupData popupData = new PopupData
				{
					m_header = "RecruitHeader".LocaliseGame(),
					m_body = "RecruitBodyFormat".LocaliseGame(m_slotLeagueID.LocaliseGame(), cost)
				};

				m_transactionService.TryToSpend(popupData, new TransactionData
				{
					m_currencyID = m_recruitData.m_cost.m_currencyID,
					m_amount = m_recruitData.m_cost.m_value
				}, (bool confirmed) =>
				{
					if (confirmed)
					{
						m_metricsService.LogSinkEvent(m_recruitData.m_cost.m_currencyID, m_recruitData.m_cost.m_value, MetricsIdentifiers.k_recruit, m_recruitData.m_id);
						RecruitCharacter();
					}
				});
			}
		}

		/// <summary>
		/// Creates the character from recruit data with its view hidden, assigns it this slot and
		/// the recruit's HP, adds it to progress and opens the customise scene for it.
		/// </summary>
		private void RecruitCharacter()
		{
			m_characterController = m_characterFactory.CreateCharacter(m_recruitData);
			m_characterController.CharacterView.gameObject.SetActive(false);

			m_characterController.CharacterModel.SetIndex(m_slotsOrder[m_currentIndex]);
			m_characterController.CharacterModel.IncreaseMaxHP(m_recruitData.m_hpYielded);
			m_gameProgressService.AddCharacter(m_characterController.CharacterModel);
				
			CustomiseLocalDirector.s_characterID = m_characterController.CharacterModel.m_id;
			m_sceneService.SwitchToScene(SceneIdentifiers.k_customise);
		}

		/// <summary>
		/// Removes the teaser and the back button that EnterStateRecruit set up.
		/// </summary>
		private void ExitStateRecruit()
		{
			if (m_teaserObject != null)
			{
				GameObject.Destroy(m_teaserObject);
			}

			UnregisterBackButton();
		}

		private void EnterStateUnlock()
		{
			RegisterBackButton();
		}

		private void ExitStateUnlock()
		{
			UnregisterBackButton();
		}

		/// <summary>
		/// Clamps at position 0 and stores the slot index in the director's static so a rebuilt
		/// scene opens on the same slot.
		/// </summary>
		private void OnPreviousRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

			m_currentIndex = Mathf.Max(m_currentIndex - 1, 0);
			CharacterDetailsLocalDirector.s_characterIndex = m_slotsOrder[m_currentIndex];

			Reload();
		}

		private void OnNextRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

			// Clamps at Count, the unlock page; there the static is set to Count because no slot
			// exists, so 3 slots at position 2 move to position 3 and store 3.
			m_currentIndex = Mathf.Min(m_currentIndex + 1, m_slotsOrder.Count);
			if (m_currentIndex >= m_slotsOrder.Count)
			{
				CharacterDetailsLocalDirector.s_characterIndex = m_slotsOrder.Count;
			}
			else
			{
				CharacterDetailsLocalDirector.s_characterIndex = m_slotsOrder[m_currentIndex];
			}

			Reload();
		}

		/// <summary>
		/// Uses the same points and cost formula as OnBoostTrainRequested, so the label matches
		/// what a boost will charge.
		/// </summary>
		private void UpdateBoostTrainingText()
		{
			int trainingPoints = Mathf.RoundToInt(k_boostTraining * m_characterModel.m_maxHP);
			trainingPoints = Math.Min(m_characterModel.GetTrainingNeeded(), trainingPoints);
			m_view.SetBoostTrainingText("ConfidenceReward".LocaliseGame(trainingPoints), Mathf.CeilToInt(m_settingsService.m_boostPrice * m_characterModel.GetTrainingNeededPercentage()));
		}

		private void HideAlertButtons()
		{
			m_view.ShowPromotion(false);
			m_view.ShowFight(false);
			m_view.ShowSpin(false);
		}

		/// <summary>
		/// Only one alert shows: promotion when all league fights are done and a next league
		/// exists, otherwise fight when confidence is maxed, otherwise the spin meter.
		/// </summary>
		private void UpdateAlertVisibility()
		{
			HideAlertButtons();

			int leagueTotal = m_leagueService.GetLeagueFightsAmount(m_leagueData);
			int leagueFights = m_leagueService.GetLeagueFightsProgress(m_leagueData);

			if (leagueFights >= leagueTotal && m_leagueService.GetNextLeague(m_leagueData) != null)
			{
				m_view.ShowPromotion(true);
			}
			else if (m_characterModel.IsMaxedOut())
			{
				m_view.ShowFight(true);
			}
			else
			{
				ShowSpinButton();
			}
		}

		/// <summary>
		/// Sets the meter straight to the previously shown fraction, then animates to the current
		/// count when it changed and the previous count was below the threshold; with m_trainSpin 5
		/// it goes from 2 to 4 as 0.4 to 0.8, then plays the pip and particles.
		/// </summary>
		private void ShowSpinButton()
		{
			m_view.ShowSpin(true);

			int trainSpins = m_leagueData.m_trainSpin;

			m_view.SetSpinFillImmediate(m_previousTrainingSpins / (float)trainSpins);

			// If units where spinned before and pending counter needs update
			if (m_previousTrainingSpins >= trainSpins || TrainingLocalDirector.s_trainingSpins == m_previousTrainingSpins)
			{
				UpdateSpinButton();
			}
			else
			{
				m_view.SetSpinFill(TrainingLocalDirector.s_trainingSpins / (float)trainSpins, () =>
				{
					m_audioService.PlaySFX(AudioIdentifiers.k_pipOn);

					m_particles = ResourceUtils.LoadAndInstantiateGameObject(k_spinIncreaseParticles, m_view.SpinHolder);
					UpdateSpinButton();
				});
			}
		}

		/// <summary>
		/// Pulses the spin button once the training spins reach the league's threshold, and records
		/// the count so the next ShowSpinButton starts from it.
		/// </summary>
		private void UpdateSpinButton()
		{
			int trainSpins = m_leagueData.m_trainSpin;

			if (TrainingLocalDirector.s_trainingSpins >= trainSpins)
			{
				m_view.PulseSpin();
			}
			else
			{
				m_view.IdleSpin();
			}

			m_previousTrainingSpins = TrainingLocalDirector.s_trainingSpins;
		}

		private void UpdateReminderVisibility()
		{
			m_view.ShowTrainingReminder(!m_characterModel.IsMaxedOut());
		}

		/// <summary>
		/// At 0% HP the low-confidence animation plays and below 100% the idle; when full, it
		/// celebrates and, after stopping any earlier coroutine, goes idle after 2 seconds.
		/// </summary>
		private void UpdateConfidenceAnimation()
		{
			if (m_characterModel.GetCurrentHPPercentage() == 0)
			{
				m_characterController.ShowLowConfidence();
			}
			else if (m_characterModel.GetCurrentHPPercentage() < 1)
			{
				m_characterController.Idle();
			}
			else
			{
				m_characterController.Celebrate();
				m_coroutine.Stop();
				m_coroutine = GlobalDirector.WaitFor(2, () => m_characterController.Idle());
			}
		}

		private void Reload()
		{
			m_fsm.ExecuteAction(k_actionReload);
		}
	}
}
