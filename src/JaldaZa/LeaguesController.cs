/*
 * Builds and runs the league selection list for one save slot. Entering Intro starts a coroutine
 * that walks the league chain from the slot's starting league through GetNextLeague, creating one
 * LeagueItemController per league at 0.1 second intervals. It then focuses the view on the last
 * unlocked league and fires Idle. In Idle it listens to every item's OnLeagueRequested. A request
 * either becomes OnLeagueChosen, or, when outfit checks are on and the character's outfit does not
 * fit, a popup offering to open the customise scene with the Suit category forced.
 */
namespace JaldaZa
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using CoreFramework;
    using FrameworkOverlay;
    using UnityEngine;

    public sealed class LeaguesController : SceneFSMController
    {
        private const string k_leagueItemPath = "Prefabs/LeagueItem";

        private const string k_actionIdle = "Idle";
        private const string k_actionNext = "Next";

        private const string k_stateIntro = "Intro";
        private const string k_stateIdle = "Idle";

        public event Action<string> OnLeagueChosen;

        private LeaguesView m_view;

        private SlotsService m_slotsService;
        private PopupService m_popupService;
        private LeagueService m_leagueService;
        private LeagueDataLoader m_leagueDataLoader;
        private GameProgressService m_gameProgressService;

        private CharacterModel m_playerModel;

        private Coroutine m_coroutine;

        private int m_slotIndex;
        private bool m_checkOutfit;

        private List<LeagueItemController> m_items = new List<LeagueItemController>();
        private string m_chosenLeague = string.Empty;

        private bool m_allowTouch = true;

        public LeaguesController(LocalDirector localDirector, LeaguesView view, int slotIndex, bool checkOutfit) : base(localDirector, view, string.Empty)
        {
            m_view = view;
            m_slotIndex = slotIndex;
            m_checkOutfit = checkOutfit;
            // Copied once from the static flag on LeaguesLocalDirector, so later changes to that
            // flag do not affect items this controller creates.
            m_allowTouch = LeaguesLocalDirector.s_allowTouch;

            m_slotsService = GlobalDirector.Service<SlotsService>();
            m_popupService = GlobalDirector.Service<PopupService>();
            m_leagueService = GlobalDirector.Service<LeagueService>();
            m_gameProgressService = GlobalDirector.Service<GameProgressService>();

            m_leagueDataLoader = GlobalDirector.Service<MetadataService>().GetLoader<LeagueData>() as LeagueDataLoader;

            m_playerModel = m_gameProgressService.GetCharacterWithIndex(m_slotIndex);

            m_fsm.RegisterStateCallback(k_stateIntro, EnterStateIntro);
            m_fsm.RegisterStateCallback(k_stateIdle, EnterStateIdle, null, ExitStateIdle);

            m_fsm.ExecuteAction(k_actionNext);
        }

        public override void OnDispose()
        {
            // Stopping the coroutine keeps it from creating items or firing Idle after the
            // controller is disposed.
            m_coroutine.Stop();
            base.OnDispose();
        }

        protected override void OnBackButtonRequest()
        {
            // Back is reported as a choice of the empty string before the base handling runs.
            OnLeagueChosen.SafeInvoke(string.Empty);
            base.OnBackButtonRequest();
        }

        #region States

        private void EnterStateIntro()
        {
            m_coroutine = GlobalDirector.ExecuteCoroutine(StaggerCreateLeagues(delegate () {
                m_fsm.ExecuteAction(k_actionIdle);
            }));
        }

        private System.Collections.IEnumerator StaggerCreateLeagues(Action callback)
        {
            // Stays empty when no league in the chain is unlocked, and FocusOnLeague then receives
            // an empty id.
            string lastUnlocked = string.Empty;
            string leagueID = m_slotsService.GetSlotLeague(m_slotIndex);
            LeagueData leagueData = m_leagueDataLoader.GetItem(leagueID);
            // The loop ends when GetItem or GetNextLeague yields null. With three linked leagues
            // there are three 0.1 second waits, so the focus and the Idle callback come about 0.3
            // seconds after Intro starts.
            while (leagueData != null)
            {
                LeagueItemController leagueItem = CreateLeagueItem(leagueData);
                m_view.AddLeagueItem(leagueItem.LeagueItemView);
                m_items.Add(leagueItem);

                // Later unlocked leagues overwrite earlier ones, so the focus lands on the
                // furthest unlocked league in chain order.
                if (m_gameProgressService.IsLeagueUnlocked(leagueData.m_id))
                {
                    lastUnlocked = leagueData.m_id;
                }

                leagueData = m_leagueService.GetNextLeague(leagueData);
                yield return new WaitForSeconds(0.1f);
            }

            m_view.FocusOnLeague(lastUnlocked);

            callback.SafeInvoke();
        }

        private void EnterStateIdle()
        {
            RegisterBackButton();
            // The items all exist by now, because Idle is only fired from the callback that runs
            // after the Intro loop finishes.
            foreach (var leagueItem in m_items)
            {
                leagueItem.OnLeagueRequested += OnLeagueRequested;
            }
        }

        private void OnLeagueRequested(string leagueID)
        {
            if (!m_checkOutfit || m_leagueService.IsOutfitAppropriate(m_playerModel, leagueID))
            {
                OnLeagueChosen.SafeInvoke(leagueID);
            }
            else
            {
                // Stored so the popup body can name the league.
                m_chosenLeague = leagueID;
                ShowWrongOutfitPopup();
            }
        }

        private void ExitStateIdle()
        {
            UnregisterBackButton();
        }

        #endregion

        #region Element methods

        private LeagueItemController CreateLeagueItem(LeagueData leagueData)
        {
            GameObject goLeagueItem = ResourceUtils.LoadAndInstantiateGameObject(k_leagueItemPath, leagueData.m_id);
            LeagueItemView viewLeague = goLeagueItem.GetComponent<LeagueItemView>();
            viewLeague.Initialise(leagueData);
            // Initialise leaves the card untouchable, so it is enabled only when the static
            // allow-touch flag was set.
            if (m_allowTouch)
            {
                viewLeague.EnableTouch();
            }

            LeagueItemController leagueItem = new LeagueItemController(m_localDirector, viewLeague, leagueData);
            return leagueItem;
        }

        private void ShowWrongOutfitPopup()
        {
            PopupYesNoView popup = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion, true) as PopupYesNoView;
            popup.SetLocalisedHeaderText("WrongOutfitHeader");
            popup.SetLocalisedBodyText("WrongOutfitBody", new object[] { LocalisationExtension.LocaliseGame(m_chosenLeague) });
            // Confirming sends the player to the customise scene for this character, with the Suit
            // category forced.
            popup.OnPopupConfirmed += delegate() {
                CustomiseLocalDirector.s_characterID = m_playerModel.m_id;
                CustomiseLocalDirector.s_forceType = "Suit";
                m_sceneService.SwitchToScene(SceneIdentifiers.k_customise);
            };
        }

        #endregion
    }
}
