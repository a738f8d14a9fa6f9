/*
 * Runs the trophies scene. Each unlocked league shows its accepted suits as mannequins, and the
 * player pages between leagues with arrow buttons or a horizontal drag. The league index is
 * static, so it survives between visits, and TrophiesLocalDirector.s_leagueID can override it on
 * entry. InitialiseLeague rebuilds the display for the current index, both from the constructor
 * and when the view raises OnInitialiseRequested. Input handlers are attached only while the FSM
 * is in the idle state. Tapping a mannequin opens the toybox for an unlocked suit, or the
 * customise scene to buy a locked one, passing the choice through those directors' static fields.
 */
using System.Collections.Generic;
using FrameworkOverlay;
using CoreFramework;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace JaldaZa
{ 
    public sealed class TrophiesController : SceneFSMController
    {
        private const string k_actionIdle = "Idle";
        private const string k_actionNext = "Next";
        private const string k_actionPrevious = "Previous";

        private const string k_stateIntro = "Intro";
        private const string k_stateIdle = "Idle";

        /// <summary>
        /// Horizontal offset at which a drag changes league. It is also the drag's maximum, so
        /// reaching it means the drag hit its end.
        /// </summary>
        private const float k_dragThreshold = 2.0f;

        private TrophiesView m_view = null;

        private SlotsService m_slotsService = null;
        private OutfitService m_outfitService = null;
        private LeagueService m_leagueService = null;
        private CharacterFactory m_characterFactory = null;
        private GameProgressService m_gameProgressService = null;

        private LeagueData m_leagueData = null;

        private List<LeagueData> m_leagues = new List<LeagueData>();

        private GameObject m_background = null;

        private Tweener m_dragTween = null;

        /// <summary>
        /// Cleared while a drag is in progress, so releasing a drag over a mannequin isn't read as
        /// a tap.
        /// </summary>
        private bool m_canTapMannequin = true;

        public TrophiesController(LocalDirector localDirector, TrophiesView view) : base(localDirector, view, SceneIdentifiers.k_mainMenu)
        {
            m_view = view;

            m_view.ShowCompleted(false);

            // Drag stays off until InitialiseLeague has built the first league.
            m_view.Draggable.m_allowDrag = false;

            m_view.Draggable.m_maxDrag = new Vector2(k_dragThreshold, 0.0f);

            m_view.OnInitialiseRequested += InitialiseLeague;

            m_gameProgressService = GlobalDirector.Service<GameProgressService>();
            m_characterFactory = GlobalDirector.Factory<CharacterFactory>();

            m_slotsService = GlobalDirector.Service<SlotsService>();
            m_outfitService = GlobalDirector.Service<OutfitService>();
            m_leagueService = GlobalDirector.Service<LeagueService>();

            m_leagues = m_leagueService.GetUnlockedLeagues();
            m_background = m_leagueService.GetLeagueBackgroundTrophies();
            m_background.transform.SetParent(m_view.BackgroundHolder.transform, false);

            // Starts on the league named by the caller. Otherwise the index kept from the last
            // visit is used.
            if (TrophiesLocalDirector.s_leagueID != string.Empty)
            {
                m_currentLeagueIndex = m_leagues.FindIndex((data) => data.m_id == TrophiesLocalDirector.s_leagueID);
            }

            InitialiseLeague();

            m_fsm.RegisterStateCallback(k_stateIdle, EnterStateIdle, null, ExitStateIdle);
            // The idle callbacks are registered before this action, so entering idle attaches all
            // input handlers.
            m_fsm.ExecuteAction(k_actionIdle);
        }

        public override void OnDispose()
        {
            TweenUtils.Stop(m_dragTween);

            base.OnDispose();
        }

        private void EnterStateIdle()
        {
            RegisterBackButton();

            m_view.LeagueItem.OnNextRequested += OnNextLeagueRequested;
            m_view.LeagueItem.OnPreviousRequested += OnPreviousLeagueRequested;

            m_view.OnSuitSelected += OnMannequinTapped;

            m_view.Draggable.OnMovingStart += OnMovingStart;
            m_view.Draggable.OnMoving += OnMoving;
            m_view.Draggable.OnMovingEnd += OnMovingEnd;
        }

        private void OnMovingStart()
        {
            m_canTapMannequin = false;
        }

        private void OnMoving(Vector3 position)
        {
            TweenUtils.Stop(m_dragTween);

            // Dragging right reaches +2 and goes to the previous league, dragging left goes to the
            // next, each only if that neighbour exists. Drag is switched off so one gesture
            // changes league only once, and InitialiseLeague switches it back on.
            if(position.x >= k_dragThreshold && m_currentLeagueIndex > 0)
            {
                m_view.Draggable.m_allowDrag = false;
                OnPreviousLeagueRequested();
            }
            else if(position.x <= -k_dragThreshold && m_currentLeagueIndex < (m_leagues.Count - 1))
            {
                m_view.Draggable.m_allowDrag = false;
                OnNextLeagueRequested();
            }
        }

        private void OnMovingEnd()
        {
            // Eases the offset back to zero over 0.5 s. Taps are re-enabled only when the tween
            // completes.
            m_dragTween = DOTween.To(delegate
            {
                return m_view.Draggable.Offset;
            }, delegate (Vector3 value)
            {
                m_view.Draggable.SetOffset(value);
            }, Vector3.zero, 0.5f).OnComplete(delegate
            {
                m_canTapMannequin = true;
            });
        }

        private void OnMannequinTapped(int suitIndex)
        {
            if (m_canTapMannequin == true)
            {
                if (m_outfitService.IsUnlocked("Suit", suitIndex) == true)
                {
                    OnSuitSelected(suitIndex);
                }
                else
                {
                    OnPurchaseRequested(suitIndex);
                }
            }
        }

        private void OnPurchaseRequested(int suitIndex)
        {
            // The fighter whose slot matches the league's base league is the one sent to the
            // customise scene to buy the suit.
            LeagueData baseLeague = m_leagueService.GetBaseLeague(m_leagueData);

            int slotIndex = m_slotsService.GetSlotIndex(baseLeague.m_id);

            CharacterModel character = m_gameProgressService.GetCharacterWithIndex(slotIndex);

            CustomiseLocalDirector.s_exitSceneID = SceneIdentifiers.k_trophies;
            CustomiseLocalDirector.s_characterID = character.m_id;
            CustomiseLocalDirector.s_forceLeague = m_leagueData.m_id;
            CustomiseLocalDirector.s_forceType = "Suit";
            CustomiseLocalDirector.s_forceSuitIndex = suitIndex;
            CustomiseLocalDirector.s_isPurchase = true;

            m_sceneService.SwitchToScene(SceneIdentifiers.k_customise);
        }

        private void OnSuitSelected(int suitIndex)
        {
            ToyboxLocalDirector.s_suitIndex = suitIndex;

            // When the trophies scene was itself entered from the toybox, the toybox's exit scene
            // is left as it is rather than pointed back here.
            if (m_exitSceneID != SceneIdentifiers.k_toybox)
            {
                ToyboxLocalDirector.s_exitSceneID = SceneIdentifiers.k_trophies;
            }

            m_sceneService.SwitchToScene(SceneIdentifiers.k_toybox);
        }

        private void OnPreviousLeagueRequested()
        {
            // Clamped at the first league. The FSM action then leaves idle, which detaches input
            // until the next rebuild.
            m_currentLeagueIndex = Mathf.Max(0, m_currentLeagueIndex - 1);
            m_fsm.ExecuteAction(k_actionPrevious);
        }

        private void OnNextLeagueRequested()
        {
            m_currentLeagueIndex = Mathf.Min(m_currentLeagueIndex + 1, m_leagues.Count - 1);
            m_fsm.ExecuteAction(k_actionNext);
        }

        private void ExitStateIdle()
        {
            UnregisterBackButton();

            m_view.LeagueItem.OnNextRequested -= OnNextLeagueRequested;
            m_view.LeagueItem.OnPreviousRequested -= OnPreviousLeagueRequested;

            m_view.OnSuitSelected -= OnMannequinTapped;

            m_view.Draggable.m_allowDrag = false;

            m_view.Draggable.OnMovingStart -= OnMovingStart;
            m_view.Draggable.OnMoving -= OnMoving;
            m_view.Draggable.OnMovingEnd -= OnMovingEnd;
        }

        private void SetLeagueData(LeagueData leagueData)
        {
            // The league item view is re-initialised only when the league actually changes, so a
            // rebuild of the same league skips it.
            if(m_leagueData == null ||
                m_leagueData.m_id != leagueData.m_id)
            {
                m_leagueData = leagueData;

                m_view.LeagueItemView.Initialise(m_leagueData, true);
            }
        }

        private void InitialiseLeague()
        {
            // Arrows are shown only where a neighbour exists. Drag and taps are re-enabled and any
            // return tween is stopped, then every mannequin is rebuilt from scratch.
            SetLeagueData(m_leagues[m_currentLeagueIndex]);

            m_view.LeagueItem.ShowPrevious(m_currentLeagueIndex > 0);
            m_view.LeagueItem.ShowNext(m_currentLeagueIndex < (m_leagues.Count - 1));

            TweenUtils.Stop(m_dragTween);

            m_view.Draggable.m_allowDrag = true;
            m_view.Draggable.SetOffset(Vector3.zero);

            m_canTapMannequin = true;

            m_view.DestroyMannequins();

            // Stays true only if every accepted suit is unlocked, which shows the completed panel.
            bool success = true;

            int[] suits = m_leagueData.m_acceptedSuits.ToArray();

            for (int a = 0; a < suits.Length; a++)
            {
                int suit = suits[a];

                bool revealed = true;

                MannequinView mannequin = m_characterFactory.CreateMannequin();

                if (m_outfitService.IsUnlocked("Suit", suit) == true)
                {
                    mannequin.ForceSuit(suit);
                }
                else
                {
                    // A locked suit that is unrevealed but worn by an opponent shows as a
                    // silhouette and cannot be tapped. Every other locked suit shows greyed with
                    // its price and stays tappable for purchase.
                    if (m_outfitService.IsRevealed("Suit", suit) == false && m_outfitService.IsWornByOpponent("Suit", suit) == true)
                    {
                        revealed = false;
                        success = false;

                        mannequin.ShowSilhouette();
                    }
                    else
                    {
                        success = false;

                        mannequin.SetRevealed();

                        // New suits are kept per fighter slot: the slot of the league's base league.
                        if (m_outfitService.IsNew("Suit", m_slotsService.GetSlotIndex(m_leagueService.GetBaseLeague(m_leagueData).m_id), suit) == true)
                        {
                            mannequin.SetNew();
                        }
                    }
                }

                m_view.AttachMannequin(mannequin, suit, revealed);
            }

            // Pads the display to eight mannequins with invisible, untappable fillers. A league
            // with 5 suits gets 3 fillers, and one with 8 or more gets none.
            for (int a = m_leagueData.m_acceptedSuits.Count; a < 8; a++)
            {
                MannequinView mannequin = m_characterFactory.CreateMannequin();

                mannequin.ColourAllSprites(Color.clear);

                m_view.AttachMannequin(mannequin, 0, false);
            }

            m_view.ShowCompleted(success);
        }

        /// <summary>
        /// Static, so the selected league persists across scene loads and controller instances.
        /// </summary>
        private static int m_currentLeagueIndex = 0;
    }
}
