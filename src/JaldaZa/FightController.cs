/*
 * Runs one rock-paper-scissors fight scene as a state machine whose states (Start, Choosing,
 * Performing, Checking, Saving, Lost, Win) each register enter and exit callbacks and share
 * StateUpdate for per-frame lighting. The constructor builds both characters, the view and the
 * FSM, then waits for the fight music to be parsed before firing the Start action. Each round goes
 * from a chosen player move, to a biased opponent move, to an optional icon tap that scales
 * damage, to an HP check that loops back, offers a paid revive, or ends the fight. Flags and
 * counters on the controller carry state between rounds, and event subscriptions are added on
 * entering a state and removed on leaving it or inside the handler itself.
 */
using UnityEngine;
using CoreFramework;
using FrameworkOverlay;
using DG.Tweening;
using System.Collections.Generic;

namespace JaldaZa
{
    public sealed class FightController : SceneFSMController
    {
        /// <summary>
        /// Near-white tint applied to every sprite of both fighters once they are created.
        /// </summary>
        private readonly Color k_characterColour = new Color(0.95f, 0.95f, 0.95f, 1.0f);
        
        private const string k_stateStart = "Start";
        private const string k_stateChoosing = "Choosing";
        private const string k_stateChecking = "Checking";
        private const string k_statePerforming = "Performing";
        private const string k_stateSaving = "Saving";
        private const string k_stateLost = "Lost";
        private const string k_stateWin = "Win";

        private const string k_actionStart = "Start";
        private const string k_actionChoose = "Choose";
        private const string k_actionPerform = "Perform";
        private const string k_actionCheck = "Check";
        private const string k_actionSave = "Save";
        private const string k_actionWin = "Win";
        private const string k_actionLose = "Lost";

        /// <summary>
        /// First-encounter key counting finished fights in which no fight icon was tapped;
        /// UpdateTapEncounter writes it and the constructor reads it.
        /// </summary>
        private const string k_encounterNotTapped = "FightIconUntapped";

        private FightView m_fightView = null;
        private FightModel m_fightModel = null;

        // Services
        private BankService m_bankService = null;
        private TutorialService m_tutorialService = null;
        private CharacterFactory m_characterFactory = null;
        private GameSettingsService m_settingsService = null;
        private GameProgressService m_gameProgressService = null;
        private GameTransactionService m_transactionService = null;
        private FirstEncounterService m_firstEncounterService = null;
        private AchievementService m_achievementService = null;
        private AdService m_adService = null;
        private LeagueService m_leagueService = null;
        private LeagueDataLoader m_leagueLoader = null;
        private OutfitService m_outfitService = null;
        private MetricsService m_metricsService = null;
        private PopupService m_popupService = null;
        private TimeService m_timeService = null;

        private MoveType m_lastPlayerMove = MoveType.Undefined;
        private MoveType m_lastOpponentMove = MoveType.Undefined;
        private string m_playerID = string.Empty;
        private Coroutine m_coroutine = null;
        private ResultType m_lastResult = ResultType.Draw;
        private LeagueData m_leagueData = null;
        private LeagueData m_baseLeague = null;
        private GameObject m_propObject = null;
        private PopupView m_tutorialPopup = null;
        /// <summary>
        /// Streak counters that reset to zero on any other result; after Lose, Lose, Win the lose
        /// count goes 1, 2, 0.
        /// </summary>
        private int m_loseCount = 0;
        private int m_drawCount = 0;
        /// <summary>
        /// Opponent starting HP minus player starting HP, e.g. 120 - 100 = 20; on a win it is
        /// logged as the Underdog achievement value.
        /// </summary>
        private int m_hpDifference = 0;
        /// <summary>
        /// Default boost fraction, replaced in the constructor by the settings value; 0.5 turns a
        /// tap into a 1.5 or 0.5 damage multiplier.
        /// </summary>
        private float m_boostDamagePercentage = 0.50f;
        private float m_playerDamageModifier = 1.0f;
        private float m_opponentDamageModifier = 1.0f;
        /// <summary>
        /// Set by any Lose or Draw damage; a win with this still false logs the PerfectWin
        /// achievement.
        /// </summary>
        private bool m_lostHP = false;
        /// <summary>
        /// Tells EnterStateChecking whether an animation event already applied this round's damage,
        /// so it is neither skipped nor applied again by the check.
        /// </summary>
        private bool m_damagesApplied = false;
        /// <summary>
        /// Counts the two attack-finished callbacks: the first sets it and the second moves the
        /// round on.
        /// </summary>
        private bool m_attackFinished = false;
        /// <summary>
        /// After one paid revive, a later depletion of the player goes straight to the Lost action
        /// instead of Saving.
        /// </summary>
        private bool m_revivedOnce = false;
        private bool m_finished = false;
        private bool m_autoFight = false;
        private bool m_autoWin = false;
        private bool m_autoDraw = false;
        private bool m_autoLose = false;
        /// <summary>
        /// Skips the icon tutorial for the next Performing state after the info popup was shown.
        /// </summary>
        private bool m_ignoreIcons = false;
        private bool m_iconsTapped = false;
        /// <summary>
        /// Decided in the constructor: true only once the tutorial is complete and the
        /// untapped-icon encounter has been recorded at least twice.
        /// </summary>
        private bool m_showReminder = true;
        
        //Spotlight
        private Tweener m_spotLightTweener = null;
        /// <summary>
        /// Normalised time fed to the spotlight animator each frame; the progress value is advanced
        /// by the looping tween.
        /// </summary>
        private float m_spotLightTime = 0.0f;
        private float m_spotLightProgress = 0.0f;
        
        // Ambient light lerp
        private AudioParser m_audioParser = new AudioParser();
        private const float k_sampleThreshold = 0.2f;
        /// <summary>
        /// Previous frame's ambient alpha, which decays by the frame's delta time so the light
        /// falls off instead of snapping down.
        /// </summary>
        private float m_lastAmbientAlpha = 0.0f;

        /// <summary>
        /// Builds everything before the first frame; the Start action is not fired here but from
        /// the audio parser's callback, so no state runs until parsing reports done.
        /// </summary>
        public FightController(LocalDirector localDirector, FightView view, string playerID, string opponentID)
            : base(localDirector, view, SceneIdentifiers.k_characterDetails)
        {
            m_playerID = playerID;
            m_fightView = view;
            
            m_characterFactory  = GlobalDirector.Factory<CharacterFactory>();
            m_transactionService = GlobalDirector.Service<GameTransactionService>();
            m_bankService = GlobalDirector.Service<BankService>();
            m_metricsService = GlobalDirector.Service<MetricsService>();
            m_tutorialService = GlobalDirector.Service<TutorialService>();
            m_achievementService = GlobalDirector.Service<AchievementService>();
            m_firstEncounterService = GlobalDirector.Service<FirstEncounterService>();
            m_adService = GlobalDirector.Service<AdService>();
            m_leagueService = GlobalDirector.Service<LeagueService>();
            m_outfitService = GlobalDirector.Service<OutfitService>();
            m_popupService = GlobalDirector.Service<PopupService>();
            m_timeService = GlobalDirector.Service<TimeService>();
            m_settingsService = GlobalDirector.Service<GameSettingsService>();
            m_gameProgressService = GlobalDirector.Service<GameProgressService>();
            m_leagueLoader = GlobalDirector.Service<MetadataService>().GetLoader<LeagueData>() as LeagueDataLoader;

            m_audioService.SetMusicVolume(1.0f);
            m_audioService.PlayMusicFade(AudioIdentifiers.k_musicFight);

            // If the player has repeatedly left the fight icons untapped
            m_showReminder = m_tutorialService.IsTutorialComplete() && (m_firstEncounterService.GetNumberOfTimesEcountered(k_encounterNotTapped) >= 2);

            m_boostDamagePercentage = m_settingsService.m_boostFight;

            // A supplied opponent model is used unless it is null or a progression character, in
            // which case the opponent is created from opponentID.
            CharacterController opponent = null;

            // Use the given opponent model unless it is a progression character
            if (FightLocalDirector.s_opponentModel != null && !FightLocalDirector.s_opponentModel.m_progressionCharacter) 
            {
                opponent = m_characterFactory.CreateCharacter(FightLocalDirector.s_opponentModel);
            }
            else
            {
                opponent = m_characterFactory.CreateCharacter(opponentID);
            }

            m_fightModel = new FightModel();
            var player = m_gameProgressService.GetCharacter(m_playerID);

            var playerController = m_characterFactory.CreateCharacter(player);
            m_fightModel.Initialise(playerController, opponent);
 
            playerController.CharacterView.ColourAllSprites(k_characterColour);
            opponent.CharacterView.ColourAllSprites(k_characterColour);

            m_fightView.Initialise(m_fightModel);

            // Disable autofight buttons if in tutorial mode
            if (!m_tutorialService.IsTutorialComplete())
            {
                m_fightView.ShowAutoFight(false);
                m_fightView.ShowFastforward(false);
            }

            // Initialise spotlight tween
            float spotLightAnimLength = m_fightView.SpotLightAnimator.GetAnimationLength("Idle");

            // Drives m_spotLightProgress from 0 to 1 linearly over the length of the spotlight's
            // Idle animation and loops forever; StateUpdate reads the value.
            m_spotLightTweener = DOTween.To(() => { return m_spotLightProgress;}, value => { m_spotLightProgress = value;}, 1.0f, spotLightAnimLength).SetEase(Ease.Linear).SetLoops(-1);

            // Both league records are read from the opponent's league, so damage, tap time and
            // prizes follow the opponent, not the player.
            m_leagueData = m_leagueLoader.GetItem(opponent.CharacterModel.m_league);
            m_baseLeague = m_leagueService.GetBaseLeague(m_leagueData);
            m_hpDifference = opponent.CharacterModel.m_currentHP - player.m_currentHP;

            // All states share StateUpdate for lighting; Checking, Lost and Win have no exit
            // callback.
            m_fsm.RegisterStateCallback(k_stateStart, EnterStateStart, StateUpdate, ExitStateStart);
            m_fsm.RegisterStateCallback(k_stateChoosing, EnterStateChoosing, StateUpdate,  ExitStateChoosing);
            m_fsm.RegisterStateCallback(k_statePerforming, EnterStatePerforming, StateUpdate, ExitStatePerforming);
            m_fsm.RegisterStateCallback(k_stateChecking, EnterStateChecking, StateUpdate, null);
            m_fsm.RegisterStateCallback(k_stateSaving, EnterStateSaving, StateUpdate, ExitStateSaving);
            m_fsm.RegisterStateCallback(k_stateLost, EnterStateLost, StateUpdate, null);
            m_fsm.RegisterStateCallback(k_stateWin, EnterStateWin, StateUpdate, null);

            // Starts dark; StateUpdate raises the alpha to at least the 0.2 threshold on the first
            // frame.
            m_fightView.AmbientLight.SetAlpha(0.0f);

            // Stored so OnDispose can stop it if the scene closes before parsing ends.
            m_coroutine = m_audioParser.ParseAudio(m_audioService.Music, () => {
                m_fsm.ExecuteAction(k_actionStart);
            });
        }

        public override void Update()
        {
            m_fsm.Update();
        }

        /// <summary>
        /// During a fight the game time is paused and a yes/no forfeit popup is queued; once the
        /// fight has finished the back press saves and leaves after an interstitial without asking.
        /// </summary>
        protected override void OnBackButtonRequest()
        {
            if (!m_finished)
            {
                m_timeService.Pause();

                var popup = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion, true) as PopupYesNoView;
                popup.SetHeaderText("ForfeitHeader".LocaliseGame());
                popup.SetBodyText("ForfeitBody".LocaliseGame());

                // Time resumes whatever the answer; only a confirmation records the forfeit on
                // both the character and global stats, saves, and runs the base back handling
                // after the ad callback.
                popup.OnPopupDecided += (bool confirmed) =>
                {
                    m_timeService.Resume();
                    if (confirmed)
                    {
                        m_fightModel.PlayerModel.Stats.AddForfeit();
                        m_gameProgressService.Stats.AddForfeit();

                        SavePlayerHealth();
                        m_adService.ShowInterstitial(() => {
                            base.OnBackButtonRequest();
                        });
                    }
                };
            }
            else
            {
                SavePlayerHealth();
                m_adService.ShowInterstitial(() => {
                    base.OnBackButtonRequest();
                });
            }
        }

        /// <summary>
        /// Dismisses any tutorial popup and stops the spotlight tween, fast motion and the current
        /// timer or audio coroutine before base cleanup.
        /// </summary>
        public override void OnDispose()
        {
            if (m_tutorialPopup != null)
            {
                m_tutorialPopup.RequestDismiss();
            }

            TweenUtils.Stop(m_spotLightTweener, false);
            StopFastforward();
            m_coroutine.Stop();
            base.OnDispose();
        }

        private void EnterStateStart()
        {
            // The back button is only registered once the fight starts, so it cannot forfeit
            // during audio parsing.
            RegisterBackButton();

            var fightParallax = m_leagueService.GetLeagueBackgroundFight(m_leagueData.m_id);
            fightParallax.transform.SetParent(m_fightView.BackgroundHolder.transform, false);

            m_metricsService.LogProgressStartEvent(m_baseLeague.m_id, m_fightModel.OpponentModel.m_id);

            m_fightView.EnableChoice(false);
            // These toggle handlers are subscribed once here and stay for the whole fight; the
            // Choosing state adds OnAutoFightStarted separately.
            m_fightView.OnAutoFightChanged += OnAutoFightRequested;
            m_fightView.OnAutoWinChanged += OnAutoWinRequested;
            m_fightView.OnAutoDrawChanged += OnAutoDrawRequested;
            m_fightView.OnAutoLoseChanged += OnAutoLoseRequested;
            m_fightView.OnFastForwardChanged += OnFastForwardChanged;
            m_fightView.OnInfoRequested += OnInfoRequested;
        }

        /// <summary>
        /// Per-frame music-driven lighting shared by every state: the absolute audio sample drives
        /// ambient alpha, spotlight animation time, bloom intensity and colour changes.
        /// </summary>
        private void StateUpdate()
        {
            // Ambient light bass changes
            float sample = m_audioParser.GetCurrentSampleAbs();
            // Doubling and clamping maps samples of 0.5 and above to full alpha; e.g. a sample of
            // 0.3 gives 0.6.
            float targetAlpha = Mathf.Clamp01(2.0f * sample);

            // Holding the previous alpha makes peaks decay slowly: with 0.6 now and 0.7 last frame
            // the target stays 0.7.
            targetAlpha = Mathf.Max(targetAlpha, m_lastAmbientAlpha);

            // The light never drops below the 0.2 threshold, even in silence.
            m_fightView.AmbientLight.SetAlpha(Mathf.Max(k_sampleThreshold, targetAlpha));
            // Decays by one frame of time; at 0.7 and a 0.016 s frame the next floor is 0.684.
            m_lastAmbientAlpha = Mathf.Clamp01(targetAlpha - Time.deltaTime);

            // Spotlight movement
            m_spotLightTime = MathsUtils.Mod(m_spotLightProgress + targetAlpha * 0.1f, 1.0f);
            // Loud frames push the spotlight ahead by up to 0.1 of its cycle, wrapped into 0..1;
            // progress 0.95 plus 0.7 * 0.1 gives 0.02.
            m_fightView.SpotLightAnimator.Play(0, 0, m_spotLightTime);

            // Bloom goes from 0.2 in silence up to 1.2 at full alpha; skipped when the view has no
            // post-processing camera.
            if (m_fightView.PostProcessingCamera != null) m_fightView.PostProcessingCamera.bloom.bloom.intensity = 0.2f + targetAlpha;

            // Ambient light colour change
            if (sample >= k_sampleThreshold)
            {
                // The colour changes only on frames whose raw sample reaches the 0.2 threshold,
                // not on decaying alpha.
                m_fightView.AmbientLight.UpdateColour();
            }
        }

        private void OnAutoFightRequested(bool enabled)
        {
            m_autoFight = enabled;
        }
        
        private void OnAutoWinRequested(bool enabled)
        {
            m_autoWin = enabled;
        }
        
        private void OnAutoDrawRequested(bool enabled)
        {
            m_autoDraw = enabled;
        }
        
        private void OnAutoLoseRequested(bool enabled)
        {
            m_autoLose = enabled;
        }
        
        /// <summary>
        /// Only switches the global time speed; StopFastforward resets both time and the view
        /// toggle.
        /// </summary>
        private void OnFastForwardChanged(bool enabled)
        {
            if (enabled)
            {
                m_timeService.FastMotion();
            }
            else
            {
                m_timeService.RegularMotion();
            }
        }

        /// <summary>
        /// Auto fight and fast-forward are switched off through the view before the info popup; the
        /// tutorial path reuses this too.
        /// </summary>
        private void OnInfoRequested()
        {
            m_fightView.SetAutoFight(false);
            m_fightView.SetFastforward(false);
            m_popupService.QueuePriorityPopup(PopupIdentifiers.k_popupFightInfo);
        }

        private void ExitStateStart()
        {
            m_fightView.TriggerIdle();
        }

        /// <summary>
        /// Choice buttons and move handlers are enabled only after the tutorial callback runs, so
        /// no move can be picked while its popup decides.
        /// </summary>
        private void EnterStateChoosing()
        {
            // Show tutorial
            m_tutorialService.ShowFight((bool shown) =>
            {
                // When the tutorial was shown, the info popup follows and the icon tutorial is
                // skipped for the coming round.
                if (shown)
                {
                    OnInfoRequested();
                    m_ignoreIcons = true;
                }

                // ExitStateChoosing removes these again; removing a handler that was never added
                // is a no-op for C# events, so leaving early is harmless.
                m_fightView.EnableChoice(true);
                m_fightView.OnAutoFightChanged += OnAutoFightStarted;
                m_fightView.OnMoveChosen += OnMoveChosen;
            });
        }

        /// <summary>
        /// Picks a random move for the player and runs it as a normal choice; EnterStateChecking
        /// also calls this directly to chain auto rounds.
        /// </summary>
        private void OnAutoFightStarted(bool enabled)
        {
            m_fightView.EnableChoice(false);
            MoveType autoMove = MoveType.Undefined;
            // Redraws until the random value is not Undefined, so only real moves are played.
            while (autoMove == MoveType.Undefined)
            {
                autoMove = RandomUtils.RandomEnum<MoveType>();
            }

            OnMoveChosen(autoMove);
        }

        /// <summary>
        /// Stores the move for EnterStatePerforming, which reads it to choose the opponent's move
        /// and the result.
        /// </summary>
        private void OnMoveChosen(MoveType chosenMove)
        {
            m_lastPlayerMove = chosenMove;

            m_fsm.ExecuteAction(k_actionPerform);
        }

        private void ExitStateChoosing()
        {
            m_fightView.EnableChoice(false);
            m_fightView.OnMoveChosen -= OnMoveChosen;
            m_fightView.OnAutoFightChanged -= OnAutoFightStarted;
        }

        /// <summary>
        /// Resets the damage flag, subscribes to icon taps and both characters' animation events,
        /// applies icon tutorials, picks the opponent's move, starts the animations, and starts the
        /// tap timer if no tutorial popup is up.
        /// </summary>
        private void EnterStatePerforming()
        {
            m_damagesApplied = false;

            m_fightView.OnFightIconTapped += OnFightIconTapped;
            m_fightModel.PlayerController.CharacterView.AnimationListener.OnDamagesRequested += OnDamagesRequested;
            m_fightModel.OpponentController.CharacterView.AnimationListener.OnDamagesRequested += OnDamagesRequested;

            m_fightModel.PlayerController.CharacterView.AnimationListener.OnCharacterFell += OnCameraShakeRequested;
            m_fightModel.OpponentController.CharacterView.AnimationListener.OnCharacterFell += OnCameraShakeRequested;

            // Check tutorial
            if (!m_ignoreIcons && !m_tutorialService.IsTutorialComplete())
            {
                // The win-icon tutorial forces a win for this round; if it is not shown, the
                // lose-icon tutorial is tried and forces a loss.
                m_tutorialPopup = m_tutorialService.ShowFightIconWin();
                if (m_tutorialPopup != null)
                {
                    m_autoWin = true;
                }
                else
                {
                    m_tutorialPopup = m_tutorialService.ShowFightIconLose();

                    if (m_tutorialPopup != null)
                    {
                        m_autoLose = true;

                        // Set tutorial completed after losing the first game
                        m_gameProgressService.SetTutorialCompleted();
                    }
                }
            }

            // Cleared after one use, so the skip covers a single round only.
            m_ignoreIcons = false;
            
            // Generate random opponent move
            List<MoveType> moves = new List<MoveType>{ MoveType.Paper, MoveType.Rock, MoveType.Scissors };

            //Compute override moves
            if (!IsLosingAllowed())
            {
                // Once the lose streak reaches the allowed count, the only candidate is the same
                // override autoWin uses; otherwise a draw streak or low HP removes the draw.
                moves.Clear();
                moves.Add(m_lastPlayerMove.GetLosingMove());
            }
            else if (!IsDrawAllowed())
            {
                moves.Remove(m_lastPlayerMove);
            }

            // Auto overrides are applied after the streak rules, so they win over them; autoWin is
            // checked first, then autoDraw, then autoLose.
            if (m_autoWin)
            {
                moves.Clear();
                moves.Add(m_lastPlayerMove.GetLosingMove());
            }
            else if (m_autoDraw)
            {
                moves.Clear();
                moves.Add(m_lastPlayerMove);
            }
            else if (m_autoLose)
            {
                moves.Clear();
                moves.Add(m_lastPlayerMove.GetWinningMove());
            }

            m_lastOpponentMove = moves.GetRandom();
            // The result comes from the fixed lookup table keyed by player move then opponent
            // move.
            m_lastResult = FightUtils.k_results[m_lastPlayerMove][m_lastOpponentMove];

            //Start performing
            m_fightView.StartMoves(m_lastPlayerMove, m_lastOpponentMove);

            m_loseCount = (m_lastResult == ResultType.Lose) ? (m_loseCount + 1) : 0;
            m_drawCount = (m_lastResult == ResultType.Draw) ? (m_drawCount + 1) : 0;

            // Show tutorial reminder if not showing any tutorial popups
            if (m_tutorialPopup == null)
            {
                // The reminder is not shown on draws, and all of this is skipped while a tutorial
                // popup is up, so such a round waits for a tap instead of timing out.
                if (m_lastResult != ResultType.Draw)
                {
                    m_fightView.ShowIconReminder(m_showReminder);
                }

                // Gives the player the league's tap time to hit a fight icon; OnFightIconTapped
                // stops this timer if a tap comes first.
                m_coroutine = GlobalDirector.WaitFor(m_leagueData.m_tapTime, () => {
                    OnTappedTimeDone();
                });
            }
        }

        /// <summary>
        /// True while the lose streak is below the allowed setting; with an allowance of 3, the
        /// fourth round after three losses is forced.
        /// </summary>
        private bool IsLosingAllowed()
        {
            return (m_loseCount < m_settingsService.m_loseCountAllowed);
        }

        /// <summary>
        /// A draw needs the draw streak below its allowance and both fighters' HP above the
        /// league's draw damage.
        /// </summary>
        private bool IsDrawAllowed()
        {
            bool allowed = (m_drawCount < m_settingsService.m_drawCountAllowed);
            
            if (allowed)
            {
                // Uses <=, so with draw damage 3 a fighter on exactly 3 HP already blocks draws.
                bool playerDangerLow = (m_fightModel.PlayerModel.m_currentHP <= m_leagueData.m_drawDamage);
                bool opponentDangerLow = (m_fightModel.OpponentModel.m_currentHP <= m_leagueData.m_drawDamage);
                allowed = !playerDangerLow && !opponentDangerLow;
            }

            return allowed;
        }

        /// <summary>
        /// Reached either from the tap timer or from the boost text callback after a tap; ends the
        /// tap window, shows the result and, half a second later, starts the attack animations.
        /// </summary>
        private void OnTappedTimeDone()
        {
            // Stops whichever timer is pending so the round cannot start twice.
            m_coroutine.Stop();

            m_fightView.ShowIconReminder(false);
            m_fightView.OnFightIconTapped -= OnFightIconTapped;
            m_fightView.StartResult(m_lastResult);

            // m_attackFinished is reset and both attack handlers are subscribed inside this delay,
            // just before the animations that raise them start.
            m_coroutine = GlobalDirector.WaitFor(0.5f, () => {

                m_attackFinished = false;
                m_fightModel.PlayerController.CharacterView.OnAttackFinished += OnPlayerAttackFinished;
                m_fightModel.OpponentController.CharacterView.OnAttackFinished += OnOpponentAttackFinished;
                m_fightView.ForegroundView.OnResultTextRequested += OnResultRequested;

                // The foreground action name joins both move names, player first.
                m_fightView.PerformForegroundAction(m_lastPlayerMove.ToString() + m_lastOpponentMove.ToString());

                // Trigger custom animations for draws
                if (m_lastResult == ResultType.Draw)
                {
                    // Both draw triggers come from one list of the draw variant indices, 0 up to
                    // the variant count.
                    int drawVariants = AnimationIdentifiers.GetVariantAmount(AnimationIdentifiers.k_boolDraw);
                    List<int> triggers = List.GenerateSerie(0, drawVariants);

                    int playerTrigger = List.ExtractRandom(triggers);
                    int opponentTrigger = List.ExtractRandom(triggers);

                    m_fightModel.PlayerController.PerformDraw(m_lastPlayerMove, playerTrigger);
                    m_fightModel.OpponentController.PerformDraw(m_lastOpponentMove, opponentTrigger);

                    // A prop is spawned only for scissors draws; TryFinishPerform destroys it.
                    if (m_lastPlayerMove == MoveType.Scissors)
                    {
                        var propPath = FightUtils.k_props.GetRandom();
                        m_propObject = ResourceUtils.LoadAndInstantiateGameObject(propPath, m_fightView.PropHolder);
                    }
                }
                else
                {
                    // The flag passed to each character is whether that side won.
                    m_fightModel.PlayerController.PerformMove(m_lastPlayerMove, (m_lastResult == ResultType.Win));
                    m_fightModel.OpponentController.PerformMove(m_lastOpponentMove, (m_lastResult == ResultType.Lose));
                }
            });
        }

        /// <summary>
        /// Handles the first icon tap of the round: stops the timer, ends any tutorial popup and
        /// forced result, sets a damage multiplier from the result and the tapped side, then shows
        /// the boost text whose callback continues the round.
        /// </summary>
        private void OnFightIconTapped(FighterType fighterType)
        {
            m_coroutine.Stop();

            m_fightView.ShowIconReminder(false);
            // Unsubscribing here means only the first tap in a round counts.
            m_fightView.OnFightIconTapped -= OnFightIconTapped;

            m_showReminder = false;
            m_iconsTapped = true;

            // Close tutorial popup, if any
            if (m_tutorialPopup != null)
            {
                // Tapping during a tutorial clears the forced result for later rounds.
                m_autoWin = false;
                m_autoLose = false;
                m_tutorialPopup.RequestDismiss();
                m_tutorialPopup = null;
            }

            bool opponentTapped = false;
            switch (m_lastResult)
            {
                // On a win the multiplier applies to the opponent's damage: tapping the player
                // gives 1 + boost and counts as an opponent tap for the view, tapping the opponent
                // gives 1 - boost.
                case ResultType.Win:
                    if (fighterType == FighterType.Player)
                    {
                        m_opponentDamageModifier = 1.0f + m_boostDamagePercentage;
                        opponentTapped = true;
                    }
                    else
                    {
                        m_opponentDamageModifier = 1.0f - m_boostDamagePercentage;
                    }
                    break;
                // On a loss the multiplier applies to the player's damage: tapping the player
                // gives 1 + boost, tapping the opponent gives 1 - boost and counts as an opponent
                // tap.
                case ResultType.Lose:
                    if (fighterType == FighterType.Player)
                    {
                        m_playerDamageModifier = 1.0f + m_boostDamagePercentage;
                    }
                    else
                    {
                        m_playerDamageModifier = 1.0f - m_boostDamagePercentage;
                        opponentTapped = true;
                    }
                    break;
                // On a draw either icon raises only the player's multiplier; the opponent's stays
                // at 1.
                case ResultType.Draw:
                    m_playerDamageModifier = 1.0f + m_boostDamagePercentage;
                    break;
            }

            // Shown as a whole percent, rounded up: 0.5 gives 50, 0.333 gives 34.
            int percentage = Mathf.CeilToInt(m_boostDamagePercentage * 100);

            m_fightView.ShowBoostText(opponentTapped, percentage, m_lastResult, () => { 
                OnTappedTimeDone(); 
            });
        }

        private void OnPlayerAttackFinished()
        {
            m_fightModel.PlayerController.CharacterView.OnAttackFinished -= OnPlayerAttackFinished;
            TryFinishPerform();
        }

        private void OnOpponentAttackFinished()
        {
            m_fightModel.OpponentController.CharacterView.OnAttackFinished -= OnOpponentAttackFinished;
            TryFinishPerform();
        }

        private void OnResultRequested()
        {
            m_fightView.ShowResultText(m_lastPlayerMove, m_lastOpponentMove);
        }

        /// <summary>
        /// Runs once for each fighter's attack-finished event; only the second call removes the
        /// result handler, destroys any prop and fires the Check action.
        /// </summary>
        private void TryFinishPerform()
        {
            if (m_attackFinished)
            {
                m_fightView.ForegroundView.OnResultTextRequested -= OnResultRequested;

                GameObject.Destroy(m_propObject);
                m_propObject = null;
                m_fsm.ExecuteAction(k_actionCheck);
            }
            else
            {
                m_attackFinished = true;
            }
        }

        private void OnCameraShakeRequested()
        {
            m_fightView.TriggerCameraShake();
        }

        /// <summary>
        /// Applies one round of damage: the loser takes base damage times its multiplier, or both
        /// take draw damage times their own multipliers on a draw, rounding up, then refreshes
        /// stats and saves.
        /// </summary>
        private void OnDamagesRequested()
        {
            int playerDamage = 0;
            int opponentDamage = 0;
            m_damagesApplied = true;
            
            switch (m_lastResult)
            {
                case ResultType.Win:
                    // With base damage 10 and a 1.5 multiplier the opponent loses 15; with 0.5 it
                    // loses 5.
                    opponentDamage = Mathf.CeilToInt(m_leagueData.m_baseDamage * m_opponentDamageModifier);
                    break;
                    
                case ResultType.Lose:
                    m_lostHP = true;
                    playerDamage = Mathf.CeilToInt(m_leagueData.m_baseDamage  * m_playerDamageModifier);
                    break;                    

                case ResultType.Draw:
                    m_lostHP = true;
                    // A boosted draw with draw damage 3 costs the player ceil(4.5) = 5 while the
                    // opponent loses 3.
                    playerDamage = Mathf.CeilToInt(m_leagueData.m_drawDamage * m_playerDamageModifier);
                    opponentDamage = Mathf.CeilToInt(m_leagueData.m_drawDamage * m_opponentDamageModifier);
                    break;
            }
            
            m_fightModel.PlayerModel.DecreaseCurrentHP(playerDamage);
            m_fightModel.OpponentModel.DecreaseCurrentHP(opponentDamage);

            m_fightView.UpdateStats();
            SavePlayerHealth();
        }

        /// <summary>
        /// Damage and fall handlers are removed here; the icon, attack and result handlers are
        /// removed by their own handlers.
        /// </summary>
        private void ExitStatePerforming()
        {
            m_fightModel.PlayerController.CharacterView.AnimationListener.OnDamagesRequested -= OnDamagesRequested;
            m_fightModel.OpponentController.CharacterView.AnimationListener.OnDamagesRequested -= OnDamagesRequested;

            m_fightModel.PlayerController.CharacterView.AnimationListener.OnCharacterFell -= OnCameraShakeRequested;
            m_fightModel.OpponentController.CharacterView.AnimationListener.OnCharacterFell -= OnCameraShakeRequested;

            m_fightView.TriggerIdle();
        }

        /// <summary>
        /// Makes sure damage was applied, clears the tap multipliers for the next round, and after
        /// a pause picks the next action from both HP values.
        /// </summary>
        private void EnterStateChecking()
        {
            //Apply missed damages
            if (!m_damagesApplied)
            {
                OnDamagesRequested();
            }

            m_playerDamageModifier = 1.0f;
            m_opponentDamageModifier = 1.0f;

            //Check fight status
            float timeDead = 1.0f;

            // The pause is shorter, 0.4 s instead of 1 s, when either fighter is depleted.
            if (m_fightModel.PlayerModel.IsDepleted() || m_fightModel.OpponentModel.IsDepleted())
            {
                timeDead = 0.4f;
            }

            m_coroutine = GlobalDirector.WaitFor(timeDead, () => {

                // Player depletion is checked first, so if both fall together the player loses or
                // is offered a revive rather than winning.
                if (m_fightModel.PlayerModel.IsDepleted())
                {
                    if (m_revivedOnce)
                    {
                        m_fsm.ExecuteAction(k_actionLose);
                    }
                    else
                    {
                        m_fsm.ExecuteAction(k_actionSave);
                    }
                }
                else if (m_fightModel.OpponentModel.IsDepleted())
                {
                    m_fsm.ExecuteAction(k_actionWin); 
                }
                else if (m_autoFight)
                {
                    // With auto fight on, the next move is chosen here without firing the Choose
                    // action.
                    OnAutoFightStarted(m_autoFight);
                }
                else
                {
                    m_fsm.ExecuteAction(k_actionChoose);
                }
            });
        }

        /// <summary>
        /// Stops fast motion and auto fight, plays the player's end animation, shows the revive
        /// price and waits for either button.
        /// </summary>
        private void EnterStateSaving()
        {
            StopFastforward();
            m_fightView.SetAutoFight(false);
            m_fightModel.PlayerController.EndGame(false);

            int reviveCostAmount = m_settingsService.m_saveFightCost;
            string localisedReviveCost = GameTextIdentifiers.GetLocalisedCost("premium", reviveCostAmount);

            m_fightView.SetReviveText("ButtonRevive".LocaliseGame(localisedReviveCost));

            m_fightView.OnReviveRequested += OnReviveRequested;
            m_fightView.OnLoseRequested += OnLostRequested;
        }

        /// <summary>
        /// Asks the transaction service to spend the revive price; if the payment fails nothing
        /// changes and the revive and lose buttons stay bound.
        /// </summary>
        private void OnReviveRequested()
        {
            int price = m_settingsService.m_saveFightCost;
            string localisedAmount = GameTextIdentifiers.GetLocalisedCost("premium", price);
            // The revive heals one base hit plus one draw hit, e.g. 10 + 3 = 13 HP.
            int healedHP = m_leagueData.m_baseDamage + m_leagueData.m_drawDamage;

            m_transactionService.TryToSpend(new PopupData { m_header = "ReviveHeader".LocaliseGame(), m_body = "ReviveBody".LocaliseGame(healedHP, localisedAmount) } , new TransactionData { m_currencyID = "premium", m_amount = price }, (bool paid) => {
                if (paid)
                {
                    m_revivedOnce = true;

                    m_fightModel.PlayerController.IdleFight();

                    m_fightView.ShowResultText("Revived".LocaliseGameRandom(m_fightModel.PlayerModel.m_name));
                    m_fightModel.PlayerModel.IncreaseCurrentHP(healedHP);
                    m_fightModel.PlayerModel.Stats.AddRevive();

                    m_gameProgressService.Stats.AddRevive();
                    m_metricsService.LogEvent(MetricsIdentifiers.k_revive);
                    m_metricsService.LogSinkEvent("premium", price, MetricsIdentifiers.k_fight, MetricsIdentifiers.k_revive);

                    // Revive opponent in case it is depleted
                    if (m_fightModel.OpponentModel.IsDepleted())
                    {
                        // A depleted opponent gets back one draw hit of HP so the fight can go on
                        // instead of ending at the next check.
                        int hp = m_leagueData.m_drawDamage;
                        m_fightModel.OpponentModel.IncreaseCurrentHP(hp);
                    }

                    m_fightView.UpdateStats();
                    SavePlayerHealth();

                    // Goes back to choosing; the Saving exit removes the button handlers.
                    m_fsm.ExecuteAction(k_actionChoose);
                }
            });
        }

        private void OnLostRequested()
        {
            m_fsm.ExecuteAction(k_actionLose);
        }

        private void ExitStateSaving()
        {
            m_fightView.OnReviveRequested -= OnReviveRequested;
            m_fightView.OnLoseRequested -= OnLostRequested;
        }

        /// <summary>
        /// Saves the whole game progress; the name only reflects that health is part of it.
        /// </summary>
        private void SavePlayerHealth()
        {
            m_gameProgressService.RequestSave();
        }

        /// <summary>
        /// Records the defeat in metrics, encounter and stats, plays the end animations, saves, and
        /// after one second brings the back button back with its default handler, which leaves the
        /// scene once m_finished is set.
        /// </summary>
        private void EnterStateLost()
        {
            UnregisterBackButton();
            m_fightView.ShowLost("FightLost".LocaliseGameRandom(m_fightModel.PlayerModel.m_name, m_fightModel.OpponentModel.m_name));
            m_metricsService.LogProgressFailEvent(m_baseLeague.m_id, m_fightModel.OpponentModel.m_id);

            UpdateTapEncounter();

            // Marks the fight finished so a back press leaves without the forfeit popup.
            m_finished = true;
            m_fightView.Disable();
            m_fightModel.PlayerModel.Stats.AddDefeat();
            m_gameProgressService.Stats.AddDefeat();

            StopFastforward();

            m_fightModel.PlayerController.EndGame(false);
            m_fightModel.OpponentController.EndGame(true);
            SavePlayerHealth();

            m_coroutine = GlobalDirector.WaitFor(1.0f, () => {
                RegisterBackButton();
            });
        }

        /// <summary>
        /// Ends the fight as a win: plays the end animations, builds rewards, pays credits, records
        /// defeat and achievements, sets the rewards scene inputs, and after one second binds the
        /// back button to ShowRewards.
        /// </summary>
        private void EnterStateWin()
        {
            UnregisterBackButton();
            m_finished = true;
            m_fightView.Disable();
            m_fightView.ShowWon("FightLost".LocaliseGameRandom(m_fightModel.OpponentModel.m_name, m_fightModel.PlayerModel.m_name));

            StopFastforward();

            m_fightModel.PlayerController.EndGame(true);
            m_fightModel.OpponentController.EndGame(false);

            m_metricsService.LogProgressCompleteEvent(m_baseLeague.m_id, m_fightModel.OpponentModel.m_id);

            UpdateTapEncounter();

            var rewards = new RewardsContainer();

            int winCreditsReward = 0;

            // Progression opponents pay a computed prize and, on a first defeat only, HP
            // potential, pending max HP and an unrevealed suit; other opponents pay the league's
            // fixed prize.
            if (m_fightModel.OpponentModel.m_progressionCharacter)
            {
                winCreditsReward = FightUtils.GetVictoryPrize(m_fightModel.PlayerModel, m_fightModel.OpponentModel.m_characterData);

                // Must be read before SetDefeated below, or first-defeat rewards would never be
                // granted.
                if (!m_gameProgressService.IsDefeated(m_fightModel.OpponentModel.m_id))
                {
                    CharacterDetailsLocalDirector.s_delayLeagueProgress = true;

                    rewards.m_currencies.Add("potential", m_fightModel.OpponentModel.m_characterData.m_hpYielded);
                    m_fightModel.PlayerModel.m_pendingMaxHP = m_fightModel.OpponentModel.m_characterData.m_hpYielded;

                    if (!m_outfitService.IsRevealed("Suit", m_fightModel.OpponentModel.Outfit.m_suitIndex))
                    {
                        rewards.m_currencies.Add("Suit", 1);
                    }
                }
            }
            else
            {
                winCreditsReward = m_leagueData.m_endGamePrize;
            }

            m_gameProgressService.SetDefeated(m_fightModel.PlayerModel, m_fightModel.OpponentModel);

            rewards.m_currencies.Add("credits", winCreditsReward);
            // Credits are deposited now and also registered as pending.
            m_bankService.Deposit("credits", winCreditsReward);

            m_bankService.AddPending("credits", winCreditsReward);

            m_metricsService.LogSourceCreditsEvent(winCreditsReward, MetricsIdentifiers.k_typeGameplay, MetricsIdentifiers.k_fight);
            SavePlayerHealth();

            if (!m_lostHP)
            {
                m_achievementService.LogEvent("PerfectWin", 1);
            }

            string sceneID = SceneIdentifiers.k_characterDetails;

            // Beating a champion progression opponent sends the rewards screen on to the
            // league-done scene instead of character details.
            if (m_fightModel.OpponentModel.m_progressionCharacter && m_fightModel.OpponentModel.m_characterData.m_champion)
            {
                LeagueDoneLocalDirector.s_characterID = m_fightModel.PlayerModel.m_id;
                LeagueDoneLocalDirector.s_leagueID = m_fightModel.OpponentModel.m_league;
                sceneID = SceneIdentifiers.k_leagueDone;
            }

            m_achievementService.LogEventWithValue("Underdog", m_hpDifference, 1);
            RewardsLocalDirector.s_exitScene = sceneID;
            RewardsLocalDirector.s_rewards = rewards;
            RewardsLocalDirector.s_characterID = m_fightModel.PlayerModel.m_id;
            RewardsLocalDirector.s_showInterstitial = true;

            // The one-second delay keeps the rewards screen from opening through a back press
            // right after the final blow.
            m_coroutine = GlobalDirector.WaitFor(1.0f, () => {
                RegisterBackButton(ShowRewards);
            });
        }

        /// <summary>
        /// Unbinds itself so the rewards scene loads once, then disables post-processing once a
        /// scene becomes active.
        /// </summary>
        private void ShowRewards()
        {
            UnregisterBackButton(ShowRewards);
            m_sceneService.OnSceneActive += OnSceneActive;
            m_sceneService.LoadSceneAdditively(SceneIdentifiers.k_rewards);
        }

        private void OnSceneActive(string sceneName)
        {
            m_sceneService.OnSceneActive -= OnSceneActive;
            m_fightView.PostProcessingCamera.DisableBehaviour();
        }

        private void StopFastforward()
        {
            m_timeService.RegularMotion();
            m_fightView.SetFastforward(false);
        }

        /// <summary>
        /// A tap resets the untapped-icon encounter; a fight without one, after the tutorial,
        /// records it, and two such records turn the reminder on.
        /// </summary>
        private void UpdateTapEncounter()
        {
            if (m_iconsTapped)
            {
                m_firstEncounterService.RemoveEncounter(k_encounterNotTapped);
            }
            else if (m_tutorialService.IsTutorialComplete() && !m_iconsTapped)
            {
                m_firstEncounterService.SetEncountered(k_encounterNotTapped);
            }
        }
    }
}
