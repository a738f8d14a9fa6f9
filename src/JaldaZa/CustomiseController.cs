/*
 * Drives the character customisation screen as a state machine. The constructor loads the
 * character, picks a league, registers enter and exit callbacks, then starts the machine. The
 * intro state builds a display character, or a mannequin for a purchase, and uses the one-shot
 * ForcedData to jump straight to a category, the studio hair picker or the purchase screen. Each
 * state subscribes to view events on entry and unsubscribes on exit, so only the active state
 * reacts to buttons. Browsing changes only the display character; the saved CharacterModel changes
 * only after an unlock succeeds or a new name is confirmed, followed by a save request.
 */
using System.Collections;
using System.Collections.Generic;
using FrameworkOverlay;
using CoreFramework;
using UnityEngine;

namespace JaldaZa {

    public sealed class CustomiseController : SceneFSMController
    {

        /// <summary>
        /// Start-up requests passed in by the director. Empty strings and indexes below zero mean
        /// nothing is forced, and the controller clears each field after acting on it so the
        /// request takes effect once.
        /// </summary>
        public struct ForcedData {
            public string m_characterID;
            public string m_leagueID;
            public string m_type;
            public bool m_isPurchase;
            public int m_suitIndex;
            public int m_hairIndex;
        }

        /// <summary>
        /// Action names sent through ExecuteAction; several share their text with the state names
        /// below.
        /// </summary>
        private const string k_actionIdle   = "Idle";
        private const string k_actionNext   = "Next";
        private const string k_actionReload = "Reload";
        private const string k_actionChange = "Change";
        private const string k_actionPurchase = "Purchase";
        private const string k_actionStudioHair = "StudioHair";
        private const string k_actionName = "Name";

        /// <summary>
        /// State names used when registering enter and exit callbacks.
        /// </summary>
        private const string k_stateIntro   = "Intro";
        private const string k_stateIdle    = "Idle";
        private const string k_stateChange  = "Change";
        private const string k_statePurchase  = "Purchase";
        private const string k_stateStudioHair = "StudioHair";
        private const string k_stateEditName = "EditName";
        private const string k_stateEditing = "Editing";

        /// <summary>
        /// Resource path of the particle effect spawned during the purchase reveal.
        /// </summary>
        private const string k_particleOutfit = "Prefabs/Particles/OutfitReveal";

        private CustomiseView m_view;
        /// <summary>
        /// Saved character data, written only on a confirmed outfit or scale change or a confirmed
        /// name.
        /// </summary>
        private CharacterModel m_characterModel;
        /// <summary>
        /// Preview character shown on screen. Browsing changes it freely and revert copies the
        /// saved model back onto it. It stays null in the purchase flow.
        /// </summary>
        private CharacterController m_displayCharacter;
        /// <summary>
        /// Shown instead of a display character in the purchase flow.
        /// </summary>
        private CharacterView m_mannequinView;
        private CharacterFactory m_characterFactory;

        private GameProgressService m_gameProgressService;
        private GameSettingsService m_gameSettingsService;
        private MetricsService      m_metricsService;
        private LeagueService       m_leagueService;
        private OutfitService       m_outfitService;
        private NameService         m_nameService;
        private TutorialService     m_tutorialService;

        /// <summary>
        /// Outfit list being browsed, with its category type, current index and variant; each
        /// category request replaces it.
        /// </summary>
        private OutfitListContainer m_outfits = new OutfitListContainer();

        /// <summary>
        /// Working copy of the start-up requests; because it is a struct, clearing its fields here
        /// leaves the caller's copy unchanged.
        /// </summary>
        private ForcedData m_forcedData = new ForcedData();

        /// <summary>
        /// League whose accepted suits limit the suit list; null means the list is not limited.
        /// </summary>
        private LeagueData m_leagueData;
        /// <summary>
        /// Decide which extra panel UpdateOutfitDisplay reveals; Idle resets both and the category
        /// handlers set them.
        /// </summary>
        private bool m_showLeague;
        private bool m_showScale;
        /// <summary>
        /// Name being edited, committed to the model only on confirm.
        /// </summary>
        private string m_savedName = string.Empty;
        /// <summary>
        /// Handle of the purchase reveal coroutine, stopped on dispose.
        /// </summary>
        private Coroutine m_coroutine;
        
        private PopupView m_tutorialPopup;

        public CustomiseController(CustomiseLocalDirector localDirector, CustomiseView view, ForcedData forcedData) : base(localDirector, view, SceneIdentifiers.k_characterDetails)
        {
            m_view = view;
            m_forcedData = forcedData;

            m_characterFactory  = GlobalDirector.Factory< CharacterFactory >();
            m_outfitService     = GlobalDirector.Service< OutfitService >();
            m_nameService       = GlobalDirector.Service< NameService >();
            m_tutorialService   = GlobalDirector.Service< TutorialService >();
            m_metricsService    = GlobalDirector.Service< MetricsService >();
            m_leagueService     = GlobalDirector.Service< LeagueService >();
            m_gameProgressService = GlobalDirector.Service< GameProgressService >();
            m_gameSettingsService = GlobalDirector.Service< GameSettingsService >();

            m_characterModel = m_gameProgressService.GetCharacter(m_forcedData.m_characterID);

            // An empty league ID takes the league of the character's current suit; otherwise the
            // forced league is used and then cleared like the other forced fields.
            if (m_forcedData.m_leagueID == string.Empty) {
                SetLeagueData(m_outfitService.GetSuitLeague(m_characterModel.Outfit.m_suitIndex));
            } else {
                SetLeagueData(m_leagueService.GetLeague(m_forcedData.m_leagueID));
                m_forcedData.m_leagueID = string.Empty;
            }

            m_fsm.RegisterStateCallback(k_stateIntro, EnterStateIntro);
            m_fsm.RegisterStateCallback(k_stateIdle, EnterStateIdle, null, ExitStateIdle);
            m_fsm.RegisterStateCallback(k_stateChange, EnterStateChange, null, ExitStateChange);
            m_fsm.RegisterStateCallback(k_statePurchase, EnterStatePurchase, null, ExitStatePurchase);
            m_fsm.RegisterStateCallback(k_stateStudioHair, EnterStateStudioHair, null, ExitStateStudioHair);
            m_fsm.RegisterStateCallback(k_stateEditing, EnterStateNameEditing);
            m_fsm.RegisterStateCallback(k_stateEditName, EnterStateName, null, ExitStateName);

            // Runs only after every callback is registered, so the first state entered already has
            // its enter handler.
            m_fsm.ExecuteAction(k_actionNext);

        }

        public override void Update()
        {
            m_fsm.Update();
        }

        /// <summary>
        /// Dismisses any tutorial popup still showing and stops the reveal coroutine, so its
        /// delayed callback does not touch the mannequin after disposal.
        /// </summary>
        public override void OnDispose()
        {
            if (m_tutorialPopup != null) {
                m_tutorialPopup.RequestDismiss();
            }
            m_coroutine.Stop();
            base.OnDispose();
        }

        /// <summary>
        /// Chooses the entry path from the forced data: a purchase shows a mannequin, a forced hair
        /// index opens the studio hair picker, a forced type opens that category directly, and
        /// otherwise the screen goes idle.
        /// </summary>
        private void EnterStateIntro()
        {
            if (m_forcedData.m_isPurchase) {
                m_mannequinView = m_characterFactory.CreateMannequin(m_view.CharacterHolder);
                m_fsm.ExecuteAction(k_actionPurchase);
            } else {
                m_displayCharacter = m_characterFactory.CreateCharacter(m_forcedData.m_characterID);
                m_displayCharacter.AttachTo(m_view.CharacterHolder);

                // The preview starts from the saved scale and outfit, so browsing begins from what
                // the character currently wears.
                m_displayCharacter.SetScale(m_characterModel.m_scale);

                m_displayCharacter.CharacterModel.SetOutfit(m_characterModel.Outfit);
                m_displayCharacter.CharacterView.RequestOutfitUpdate();

                if (m_forcedData.m_hairIndex >= 0) {
                    m_fsm.ExecuteAction(k_actionStudioHair);
                } else {
                    m_savedName = m_characterModel.m_name;
                    m_view.SetName(m_savedName);

                    if (m_forcedData.m_type != string.Empty) {
                        if (m_forcedData.m_type == "Suit") {
                            OnSuitRequested();
                        } else if (m_forcedData.m_type == "Hair") {
                            OnHairRequested();
                        } else if (m_forcedData.m_type == "Body") {
                            OnBodyRequested();
                        }
                        // Cleared so the forced category opens only once.
                        m_forcedData.m_type = string.Empty;
                    } else {
                        m_fsm.ExecuteAction(k_actionIdle);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes the category and name buttons, refreshes the new-item dots and hides the
        /// arrows and the league and scale panels. Clearing the two show flags here lets the next
        /// category request decide which panel UpdateOutfitDisplay reveals.
        /// </summary>
        private void EnterStateIdle()
        {
            RegisterBackButton();

            m_view.OnHairRequested += OnHairRequested;
            m_view.OnSuitRequested   += OnSuitRequested;
            m_view.OnBodyRequested += OnBodyRequested;
            m_view.OnEditNameRequested += OnEditNameRequested;
            m_tutorialPopup = m_tutorialService.ShowCustomiseOutfit();

            m_view.ShowNewCurrentOutfit(false);

            m_view.ShowNewBodies(m_gameProgressService.AreNew("Body", m_characterModel.m_index));
            m_view.ShowNewHairs(m_gameProgressService.AreNew("Hair", m_characterModel.m_index));
            // The null-conditional passes a null league ID when no league is set.
            m_view.ShowNewSuits(m_gameProgressService.AreNewSuits(m_characterModel.m_index, m_leagueData?.m_id));

            m_view.ChangeItem.HidePrevious();
            m_view.ChangeItem.HideNext();

            m_view.LeagueItemView.gameObject.SetActive(false);
            m_view.ScaleItem.gameObject.SetActive(false);

            m_showLeague = false;
            m_showScale = false;
        }

        private void OnEditNameRequested()
        {
            m_fsm.ExecuteAction(k_actionName);
        }

        private void OnHairRequested()
        {
            // A fresh container for each request keeps the index and variant of another category
            // from carrying over; hair also restores the saved variant.
            m_outfits = new OutfitListContainer();
            m_outfits.m_type = "Hair";
            m_outfits.SetListData(m_outfitService.GetRevealedOutfits("Hair"));
            m_outfits.m_currentIndex = m_outfits.GetIndexForOutfit(m_characterModel.Outfit.m_hairIndex);
            m_outfits.m_currentVariant = m_outfits.GetVariantForOutfit(m_characterModel.Outfit.m_hairIndex);
            m_fsm.ExecuteAction(k_actionChange);
        }

        private void OnSuitRequested()
        {
            m_outfits = new OutfitListContainer();
            m_outfits.m_type = "Suit";
            m_outfits.m_currentIndex = 0;

            // The league panel appears only when a league limits the suits.
            m_showLeague = m_leagueData != null;

            List<OutfitData> allSuits = m_outfitService.GetRevealedOutfits("Suit");

            if (m_leagueData != null) {
                // With a league, only the revealed suits it accepts are listed. The index stays 0
                // unless the character's own suit is accepted, so a suit outside the league opens
                // at the first accepted one.
                List<OutfitData> validSuits = allSuits.FindAll(data => m_leagueData.m_acceptedSuits.Contains(data.m_index));
                m_outfits.SetListData(validSuits);

                if (m_leagueData.m_acceptedSuits.Contains(m_characterModel.Outfit.m_suitIndex)) {
                    m_outfits.m_currentIndex = m_outfits.GetIndexForOutfit(m_characterModel.Outfit.m_suitIndex);
                }
            } else {
                m_outfits.SetListData(allSuits);
            }
            m_fsm.ExecuteAction(k_actionChange);
        }

        private void OnBodyRequested()
        {
            m_outfits = new OutfitListContainer();
            m_outfits.m_type = "Body";
            m_outfits.SetListData(m_outfitService.GetRevealedOutfits("Body"));
            m_outfits.m_currentIndex = m_outfits.GetIndexForOutfit(m_characterModel.Outfit.m_bodyIndex);

            // Only the body category shows the scale control.
            m_showScale = true;
            m_fsm.ExecuteAction(k_actionChange);
        }

        /// <summary>
        /// Unsubscribing keeps the Idle buttons from acting in other states. The popup reference is
        /// cleared after dismissal, so OnDispose does not dismiss it again.
        /// </summary>
        private void ExitStateIdle()
        {
            UnregisterBackButton();

            m_view.OnHairRequested -= OnHairRequested;
            m_view.OnSuitRequested -= OnSuitRequested;
            m_view.OnBodyRequested -= OnBodyRequested;
            m_view.OnEditNameRequested -= OnEditNameRequested;
            if (m_tutorialPopup != null) {
                m_tutorialPopup.RequestDismiss();
                m_tutorialPopup = null;
            }
        }

        /// <summary>
        /// Back acts as revert, so leaving through back discards the preview. A forced suit index
        /// selects that suit once and is then set to -1, so later entries keep the user's own
        /// choice.
        /// </summary>
        private void EnterStateChange()
        {
            RegisterBackButton(OnRevertRequested);


            m_view.ChangeItem.OnPreviousRequested += OnPreviousRequested;
            m_view.ChangeItem.OnNextRequested     += OnNextRequested;
            m_view.ScaleItem.OnPreviousRequested += OnSmallerRequested;
            m_view.ScaleItem.OnNextRequested     += OnTallerRequested;
            m_view.OnVariantRequested += OnVariantRequested;
            m_view.OnConfirmRequested += OnConfirmed;
            m_view.OnRevertRequested  += OnRevertRequested;

            if (m_forcedData.m_suitIndex >= 0) {
                m_outfits.m_currentIndex = m_outfits.GetIndexForOutfit(m_forcedData.m_suitIndex);
                m_forcedData.m_suitIndex = -1;
            }

            UpdateOutfitDisplay();
        }

        /// <summary>
        /// Lowers the preview scale by one step, not below the minimum. For example, with step 0.1
        /// and minimum 0.8, a scale of 0.85 becomes Max(0.8, 0.75) = 0.8. Only the preview changes
        /// until confirm.
        /// </summary>
        private void OnSmallerRequested()
        {
            m_displayCharacter.SetScale(Mathf.Max(m_gameSettingsService.m_scaleMin, m_displayCharacter.CharacterModel.m_scale - m_gameSettingsService.m_scaleStep));
            UpdateScaleButtons();
        }

        /// <summary>
        /// Mirror of OnSmallerRequested, clamped at the maximum instead.
        /// </summary>
        private void OnTallerRequested()
        {
            m_displayCharacter.SetScale(Mathf.Min(m_gameSettingsService.m_scaleMax, m_displayCharacter.CharacterModel.m_scale + m_gameSettingsService.m_scaleStep));
            UpdateScaleButtons();
        }

        /// <summary>
        /// Hides each arrow once its limit is reached.
        /// </summary>
        private void UpdateScaleButtons()
        {
            m_view.ScaleItem.ShowPrevious(m_displayCharacter.CharacterModel.m_scale > m_gameSettingsService.m_scaleMin);
            m_view.ScaleItem.ShowNext(m_displayCharacter.CharacterModel.m_scale < m_gameSettingsService.m_scaleMax);
        }

        /// <summary>
        /// Clamped at the first entry. The variant resets to 0 because the newly selected outfit
        /// may have fewer variants.
        /// </summary>
        private void OnPreviousRequested()
        {
            m_outfits.m_currentIndex = Mathf.Max(0, m_outfits.m_currentIndex - 1);
            m_outfits.m_currentVariant = 0;
            Reload();
        }

        private void OnNextRequested()
        {
            // Clamped at the last entry: with 5 outfits and index 4, Min(5, 4) keeps 4.
            m_outfits.m_currentIndex = Mathf.Min(m_outfits.m_currentIndex + 1, m_outfits.m_data.Count - 1);
            m_outfits.m_currentVariant = 0;
            Reload();
        }

        /// <summary>
        /// The view passes the variant slot index; Reload refreshes the preview.
        /// </summary>
        private void OnVariantRequested(int index)
        {
            m_outfits.m_currentVariant = index;
            Reload();
        }

        /// <summary>
        /// Copies the saved scale and outfit back onto the preview, recomputes the league from the
        /// saved suit and returns to Idle without saving.
        /// </summary>
        private void OnRevertRequested()
        {
            m_displayCharacter.SetScale(m_characterModel.m_scale);
            m_displayCharacter.CharacterModel.SetOutfit(m_characterModel.Outfit);
            m_displayCharacter.CharacterView.RequestOutfitUpdate();

            SetLeagueData(m_outfitService.GetSuitLeague(m_characterModel.Outfit.m_suitIndex));
            m_fsm.ExecuteAction(k_actionIdle);
        }

        /// <summary>
        /// Only when the unlock request reports success does it copy the preview's scale and outfit
        /// to the saved model, log a metric named type plus index (Suit with index 12 gives
        /// Suit12), request a save and go to Idle. On failure the screen stays in Change. The
        /// callback reads the preview at the moment it runs.
        /// </summary>
        private void OnConfirmed()
        {
            OutfitData data = m_outfits.GetCurrentOutfitData();
            m_outfitService.RequestUnlock(m_outfits.m_type, data.m_index, (bool unlocked) => {
                if (unlocked) {
                    m_characterModel.m_scale = m_displayCharacter.CharacterModel.m_scale;
                    m_outfitService.ApplyOutfit(m_characterModel, m_displayCharacter.CharacterModel.Outfit);
                    m_metricsService.LogEvent(MetricsIdentifiers.k_outfits, m_outfits.m_type + data.m_index);
                    m_gameProgressService.RequestSave();
                    m_fsm.ExecuteAction(k_actionIdle);
                }
            });

        }

        /// <summary>
        /// Removes the handlers EnterStateChange added, passes the same revert delegate for back,
        /// and hides the variant picker.
        /// </summary>
        private void ExitStateChange()
        {
            UnregisterBackButton(OnRevertRequested);

            m_view.ChangeItem.OnPreviousRequested -= OnPreviousRequested;
            m_view.ChangeItem.OnNextRequested     -= OnNextRequested;
            m_view.OnVariantRequested -= OnVariantRequested;
            m_view.ScaleItem.OnPreviousRequested -= OnSmallerRequested;
            m_view.ScaleItem.OnNextRequested     -= OnTallerRequested;
            m_view.OnConfirmRequested -= OnConfirmed;
            m_view.OnRevertRequested  -= OnRevertRequested;

            m_view.ShowVariants(false);
        }

        /// <summary>
        /// Builds a one-entry suit list from the forced suit index and shows its details at once
        /// with the league panel. It then starts a timed reveal that later puts the suit on the
        /// mannequin; the arrows stay hidden because there is nothing to browse.
        /// </summary>
        private void EnterStatePurchase()
        {
            RegisterBackButton();

            m_view.OnConfirmRequested += OnPurchase;
            m_view.OnRevertRequested += OnBackButtonRequest;

            List<OutfitData> purchaseSuits = new List<OutfitData>();
            purchaseSuits.Add(m_outfitService.GetOutfitData("Suit", m_forcedData.m_suitIndex));

            m_outfits = new OutfitListContainer();
            m_outfits.m_type = "Suit";
            m_outfits.SetListData(purchaseSuits);
            m_outfits.m_currentIndex = 0;

            // The forced suit index is cleared only inside the callback, after the reveal
            // finishes.
            m_coroutine = GlobalDirector.ExecuteCoroutine(StaggerRevealOutfit(() => {
                m_mannequinView.ForceSuit(m_forcedData.m_suitIndex);
                m_forcedData.m_suitIndex = -1;
            }));

            m_showLeague = true;

            UpdateOutfitDisplay();

            m_view.ChangeItem.ShowPrevious(false);
            m_view.ChangeItem.ShowNext(false);
        }

        /// <summary>
        /// Waits 0.5 s, spawns the particles under the view and plays the reveal sound, then waits
        /// another 0.5 s before running the callback, about one second in all.
        /// </summary>
        private IEnumerator StaggerRevealOutfit(System.Action callback)
        {
            yield return new WaitForSeconds(0.5f);

            ResourceUtils.LoadAndInstantiateGameObject(k_particleOutfit, m_view.transform);

            m_audioService.PlaySFX(AudioIdentifiers.k_sfxOutfitReveal);
            yield return new WaitForSeconds(0.5f);

            callback.SafeInvoke();
        }

        /// <summary>
        /// On a successful unlock, leaves through the back-button handler; on failure the purchase
        /// screen stays.
        /// </summary>
        private void OnPurchase()
        {
            OutfitData data = m_outfits.GetCurrentOutfitData();
            m_outfitService.RequestUnlock(m_outfits.m_type, data.m_index, (bool unlocked) => {
                if (unlocked) {
                    OnBackButtonRequest();
                }
            });
        }


        private void ExitStatePurchase()
        {
            UnregisterBackButton();

            m_view.OnConfirmRequested -= OnPurchase;
            m_view.OnRevertRequested -= OnBackButtonRequest;
        }

        /// <summary>
        /// Opens the hair list at the forced hair index and variant, then puts that hair and any
        /// forced suit on the preview. Both forced indexes are cleared so they take effect once.
        /// </summary>
        private void EnterStateStudioHair()
        {
            RegisterBackButton();

            m_view.ChangeItem.OnPreviousRequested += OnPreviousRequested;
            m_view.ChangeItem.OnNextRequested     += OnNextRequested;
            m_view.OnVariantRequested += OnVariantRequested;
            m_view.OnConfirmRequested += OnConfirmStudio;
            m_view.OnRevertRequested  += OnBackButtonRequest;

            if (m_forcedData.m_hairIndex >= 0) {
                m_outfits = new OutfitListContainer();
                m_outfits.m_type = "Hair";
                m_outfits.SetListData(m_outfitService.GetRevealedOutfits("Hair"));
                m_outfits.m_currentIndex = m_outfits.GetIndexForOutfit(m_forcedData.m_hairIndex);
                m_outfits.m_currentVariant = m_outfits.GetVariantForOutfit(m_forcedData.m_hairIndex);
                m_displayCharacter.SetHair(m_forcedData.m_hairIndex);
                m_forcedData.m_hairIndex = -1;
            }

            if (m_forcedData.m_suitIndex >= 0) {
                m_displayCharacter.SetSuit(m_forcedData.m_suitIndex);
                m_forcedData.m_suitIndex = -1;
            }

            UpdateOutfitDisplay();
        }

        /// <summary>
        /// After a successful unlock, hands the chosen hair index out through
        /// ToyboxLocalDirector.s_hairIndex and leaves via back. Unlike OnConfirmed, this neither
        /// changes nor saves the character model.
        /// </summary>
        private void OnConfirmStudio()
        {
            OutfitData data = m_outfits.GetCurrentOutfitData();
            m_outfitService.RequestUnlock(m_outfits.m_type, data.m_index, (bool unlocked) => {
                if (unlocked) {
                    ToyboxLocalDirector.s_hairIndex = m_outfits.GetCurrentOutfitIndex();
                    OnBackButtonRequest();
                }
            });
        }

        /// <summary>
        /// Removes the handlers added by EnterStateStudioHair.
        /// </summary>
        private void ExitStateStudioHair()
        {
            UnregisterBackButton();

            m_view.ChangeItem.OnPreviousRequested -= OnPreviousRequested;
            m_view.ChangeItem.OnNextRequested     -= OnNextRequested;
            m_view.OnVariantRequested -= OnVariantRequested;
            m_view.OnConfirmRequested -= OnConfirmStudio;
            m_view.OnRevertRequested  -= OnBackButtonRequest;
        }

        /// <summary>
        /// Loads the saved name into both the working copy and the input field.
        /// </summary>
        private void EnterStateNameEditing()
        {
            m_savedName = m_characterModel.m_name;
            m_view.SetEditName(m_savedName);
        }

        /// <summary>
        /// Back acts as revert, and focus moves to the name field.
        /// </summary>
        private void EnterStateName()
        {
            RegisterBackButton(OnRevertNameRequested);

            m_view.OnNameChanged += OnNameChanged;
            m_view.OnRandomNameRequested += OnRandomiseNameRequested;
            m_view.OnConfirmNameRequested += OnConfirmNameRequested;
            m_view.OnRevertNameRequested  += OnRevertNameRequested;

            m_view.SelectName();
        }

        /// <summary>
        /// A random name replaces the working copy and the field text but is stored only on
        /// confirm.
        /// </summary>
        private void OnRandomiseNameRequested()
        {
            m_savedName = m_nameService.GetRandomName();
            m_view.SetEditName(m_savedName);
        }

        /// <summary>
        /// Updates the label and the model and requests a save only when the name actually changed,
        /// then returns to Idle.
        /// </summary>
        private void OnConfirmNameRequested()
        {
            if (m_characterModel.m_name != m_savedName) {
                m_view.SetName(m_savedName);
                m_characterModel.SetName(m_savedName);
                m_gameProgressService.RequestSave();
            }

            m_fsm.ExecuteAction(k_actionIdle);

        }

        /// <summary>
        /// Returns to Idle and leaves the model's name unchanged.
        /// </summary>
        private void OnRevertNameRequested()
        {
            m_fsm.ExecuteAction(k_actionIdle);
        }

        /// <summary>
        /// An emptied field resets both the working copy and the field to the saved name, so
        /// clearing the text does not store an empty name.
        /// </summary>
        private void OnNameChanged(string newName)
        {
            if (newName != string.Empty) {
                m_savedName = newName;
            } else {
                m_savedName = m_characterModel.m_name;
                m_view.SetEditName(m_characterModel.m_name);
            }
        }

        /// <summary>
        /// Removes the handlers added by EnterStateName.
        /// </summary>
        private void ExitStateName()
        {
            UnregisterBackButton(OnRevertNameRequested);

            m_view.OnNameChanged -= OnNameChanged;
            m_view.OnRandomNameRequested -= OnRandomiseNameRequested;
            m_view.OnConfirmNameRequested -= OnConfirmNameRequested;
            m_view.OnRevertNameRequested  -= OnRevertNameRequested;
        }

        /// <summary>
        /// Replaces the league only when none is set or the ID differs; the same ID keeps the
        /// existing object.
        /// </summary>
        private void SetLeagueData(LeagueData leagueData)
        {
            if (m_leagueData == null || m_leagueData.m_id != leagueData.m_id) {
                m_leagueData = leagueData;
            }
        }

        /// <summary>
        /// Refreshes the preview and every control for the current outfit; called on entering the
        /// Change, Purchase and StudioHair states.
        /// </summary>
        private void UpdateOutfitDisplay()
        {
            string action = string.Empty;
            OutfitData data = m_outfits.GetCurrentOutfitData();
            // Unlock action text is shown only for locked outfits; the empty string clears the
            // confirm label.
            if (!m_outfitService.IsUnlocked(m_outfits.m_type, data.m_index)) {
                action = m_outfitService.GetDisplayUnlockAction(m_outfits.m_type, data.m_index);
            }

            int index = m_outfits.GetCurrentOutfitIndex();

            // Skipped in the purchase flow, which has only a mannequin.
            if (m_displayCharacter != null) {
                m_outfitService.ApplyOutfitPart(m_displayCharacter.CharacterModel, m_outfits.m_type, index);
                m_displayCharacter.CharacterView.RequestOutfitUpdate();
            }

            string confidence = string.Empty;
            // A positive confidence value shows the localised bonus and the makeover tutorial;
            // zero or less clears the bonus text.
            if (data.m_confidence > 0) {
                confidence = "OutfitBonus".LocaliseGame(data.m_confidence);
                m_tutorialService.ShowMakeover();
            }

            m_view.SetBonus(confidence);

            // The league panel takes priority, and the scale panel shows only when the league
            // panel does not.
            if (m_showLeague) {
                m_view.LeagueItemView.Initialise(m_leagueData, true);
                m_view.LeagueItemView.gameObject.SetActive(true);
            } else if (m_showScale) {
                m_view.ScaleItem.gameObject.SetActive(true);
                UpdateScaleButtons();
            }

            // The new flag is read before SetSeen marks the outfit as seen, so the badge reflects
            // the state before this view.
            bool isNew = m_outfitService.IsNew(m_outfits.m_type, m_characterModel.m_index, data.m_index);
            m_view.ShowNewCurrentOutfit(isNew);
            m_gameProgressService.SetSeen(m_outfits.m_type, m_characterModel.m_index, data.m_index);

            m_view.ShowConfirmDisplay(action);
            // The arrows hide at either end of the list; with a single entry both hide.
            m_view.ChangeItem.ShowPrevious(m_outfits.m_currentIndex > 0);
            m_view.ChangeItem.ShowNext(m_outfits.m_currentIndex < m_outfits.m_data.Count - 1);

            m_view.SetVariants(data.m_variants.Count, data.m_colours);
            m_view.SetActiveVariant(m_outfits.m_currentVariant);
        }

        /// <summary>
        /// Routes a selection change through the Reload action rather than calling
        /// UpdateOutfitDisplay directly.
        /// </summary>
        private void Reload()
        {
            m_fsm.ExecuteAction(k_actionReload);
        }

    }
}
