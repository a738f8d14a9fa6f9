/*
 * Runs the screen that shows the player's next league opponent before a fight. The constructor
 * resolves services and loads the league and player, then moves the index past fight choices that
 * are already defeated. It registers the state callbacks and fires the first action.
 * EnterStateInit builds the opponent and the prize text, then fires Reveal. The reveal callbacks
 * wait for the view's OnRevealed event before they accept continue input. The idle callbacks wait
 * for a fight request, which passes the IDs to the fight scene through FightLocalDirector's static
 * fields.
 */
using System;
using System.Collections.Generic;

using CoreFramework;

using FrameworkOverlay;

namespace JaldaZa
{
    public sealed class FightChoiceController : SceneFSMController
    {
        private const string k_actionNext       = "Next";
        private const string k_actionEmpty      = "Empty";
        private const string k_actionReveal     = "Reveal";

        /// <summary>
        /// Name of the FSM bool that EnterStateInit sets from the opponent's m_champion flag. It is
        /// set before the Reveal action fires.
        /// </summary>
        private const string k_boolBoss         = "Boss";

        private const string k_stateInit        = "Initialise";
        private const string k_stateEmpty       = "Empty";
        private const string k_stateRegular     = "Regular";
        private const string k_stateReveal      = "Reveal";
        private const string k_stateBoss        = "Boss";
        private const string k_stateBossReveal  = "BossReveal";
        private const float k_musicVolume       = 0.25f;

        private FightChoiceView m_view = null;

        private CharacterFactory m_characterFactory = null;
        private GameProgressService m_gameProgressService = null;
        private LeagueService m_leagueService = null;

        private CharacterController m_opponentController = null;
        private CharacterModel m_playerModel = null;
        private LeagueData m_leagueData = null;

        /// <summary>
        /// Ordered opponents for the league; m_currentIndex points at the first one not yet
        /// defeated, or equals Count when all are beaten.
        /// </summary>
        private List<CharacterData> m_fightChoices = new List<CharacterData>();
        private int m_currentIndex = 0;

        public FightChoiceController(LocalDirector localDirector, FightChoiceView view, string playerID, string leagueID) : base(localDirector, view, SceneIdentifiers.k_characterDetails)
        {
            m_view                  = view;
            m_gameProgressService   = GlobalDirector.Service<GameProgressService>();
            m_leagueService         = GlobalDirector.Service<LeagueService>();
            m_characterFactory      = GlobalDirector.Factory<CharacterFactory>();

            m_leagueData = m_leagueService.GetLeague(leagueID);

            m_audioService.SetMusicVolume(k_musicVolume);

            m_playerModel = m_gameProgressService.GetCharacter(playerID);
            CharacterController player = m_characterFactory.CreateCharacter(m_playerModel);
            m_view.SetPlayer(player);
            m_view.SetLeague(m_leagueData);

            m_fightChoices = m_characterFactory.GetFightChoices(m_leagueData.m_id);
            m_currentIndex = 0;

            // Stops at the first undefeated choice. For example, if A and B are defeated and C is
            // not, the index ends at 2. If every choice is defeated, the index ends at Count, and
            // EnterStateInit treats that as the end-game case.
            while (m_currentIndex < m_fightChoices.Count)
            {
                if (!m_gameProgressService.IsDefeated(m_fightChoices[m_currentIndex].m_id))
                {
                    break;
                }

                m_currentIndex++;
            }

            // All callbacks are registered before ExecuteAction below, so entering a state on that
            // first action already runs its handler.
            m_fsm.RegisterStateCallback(k_stateInit, EnterStateInit);
            m_fsm.RegisterStateCallback(k_stateEmpty, EnterStateEmpty, null, ExitStateEmpty);
            m_fsm.RegisterStateCallback(k_stateReveal, EnterStateReveal, null, ExitStateReveal);
            // BossReveal shares the Reveal handlers, and Boss shares the Regular handlers, so the
            // same event wiring serves the boss and regular states.
            m_fsm.RegisterStateCallback(k_stateBossReveal, EnterStateReveal, null, ExitStateReveal);
            m_fsm.RegisterStateCallback(k_stateRegular, EnterStateIdle, null, ExitStateIdle);            
            m_fsm.RegisterStateCallback(k_stateBoss, EnterStateIdle, null, ExitStateIdle);
            m_fsm.ExecuteAction(k_actionNext);
        }

        public override void Update()
        {
            m_fsm.Update();
        }

        public override void OnDispose()
        {
            base.OnDispose();
        }

        private void EnterStateInit()
        {
            int victoryPrize = 0;
            bool isBoss = false;

            // Covers both an empty choice list and a fully defeated one. In that case a random
            // character is generated for the league, it earns the league's m_endGamePrize, and it
            // is never treated as a boss.
            if (m_fightChoices.Count == 0 || m_currentIndex == m_fightChoices.Count)
            {
                m_opponentController = m_characterFactory.CreateRandomCharacter(m_playerModel, m_leagueData.m_id);
                victoryPrize    = m_leagueData.m_endGamePrize;
            }
            else
            {
                CharacterData characterData = m_fightChoices[m_currentIndex];
                m_opponentController    = m_characterFactory.CreateCharacter(characterData);
                victoryPrize            = FightUtils.GetVictoryPrize(m_playerModel, characterData);
                isBoss = characterData.m_champion;
            } 
            
            // The opponent starts as a silhouette; the view's reveal tween later tints it back to
            // full colour.
            m_opponentController.CharacterView.ShowSilhouette();
            m_view.SetOpponent(m_opponentController);
            // The prize is localised in two steps: first the amount is formatted into
            // "CreditReward", then that string is formatted into "PrizeFormat".
            string prizeText = "CreditReward".LocaliseGame(victoryPrize);
            string prizeTextFormat = "PrizeFormat".LocaliseGame(prizeText);
            m_view.SetPrize(prizeTextFormat);
            m_view.SetModelHeader(m_leagueData.m_id.LocaliseGame());
            UpdateOpponentTitle();
            // The bool is written before the Reveal action fires, so the FSM has it in place when
            // the action is processed.
            m_fsm.SetBool(k_boolBoss, isBoss);
            m_fsm.ExecuteAction(k_actionReveal);
        }

        private void EnterStateReveal()
        {
            // Continue input is not wired here, only after the view reports OnRevealed. Pressing
            // continue or back during the reveal animation therefore has no effect from this
            // controller.
            m_view.OnRevealed += OnRevealed;
        }

        private void OnRevealed()
        {
            // The back button is mapped to the same handler as the continue button, so both
            // advance with the Next action.
            RegisterBackButton(OnContinueRequested);
            m_view.OnContinueRequested += OnContinueRequested;
        }

        private void OnContinueRequested()
        {
            m_fsm.ExecuteAction(k_actionNext);
        }

        /// <summary>
        /// Removes all three hookups, whether or not OnRevealed ever fired; removing a handler that
        /// was never added is a no-op for C# events. The opponent is then put into its idle
        /// animation.
        /// </summary>
        private void ExitStateReveal()
        {
            UnregisterBackButton(OnContinueRequested);
            m_view.OnContinueRequested -= OnContinueRequested;
            m_view.OnRevealed -= OnRevealed;

            m_opponentController.Idle();
        }

        private void EnterStateIdle()
        {
            RegisterBackButton();
            m_view.OnFightRequested += OnFightRequested;
        }

        private void ExitStateIdle()
        {
            UnregisterBackButton();
            m_view.OnFightRequested -= OnFightRequested;
        }

        private void EnterStateEmpty()
        {
            RegisterBackButton();
        }

        private void ExitStateEmpty()
        {
            UnregisterBackButton();
        }

        /// <summary>
        /// Picks the title by distance from the end of the list. With Count 5, index 4 gets
        /// "TopModelTitle", index 3 gets "LastYearTitle", and indices 0 to 2 get "ModelTitle". The
        /// end-game index (Count) and an empty list both fall through to "ModelTitle".
        /// </summary>
        private void UpdateOpponentTitle()
        {
            if (m_currentIndex == m_fightChoices.Count - 1)
            {
                m_view.SetOpponentTitle("TopModelTitle".LocaliseGame());
            }
            else if(m_currentIndex == m_fightChoices.Count - 2)
            {
                m_view.SetOpponentTitle("LastYearTitle".LocaliseGame());
            }
            else
            {
                m_view.SetOpponentTitle("ModelTitle".LocaliseGame());
            }
        }

        private void OnFightRequested(string opponentID)
        {
            // FightLocalDirector reads these statics when the fight scene starts and then clears
            // them, so they must be set before SwitchToScene.
            FightLocalDirector.s_playerCharacterID = m_playerModel.m_id;
            FightLocalDirector.s_opponentCharacterID = opponentID;
            // The model object is handed over only when the opponent lacks m_progressionCharacter;
            // progression opponents are passed by ID alone.
            if (!m_opponentController.CharacterModel.m_progressionCharacter)
            {
                FightLocalDirector.s_opponentModel = m_opponentController.CharacterModel;
            }

            m_sceneService.SwitchToScene(SceneIdentifiers.k_fight);
        }
    }
}
