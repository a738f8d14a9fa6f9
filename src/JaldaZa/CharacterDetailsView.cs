/*
 * Drives the character details screen: it shows one CharacterModel's confidence bar, boost
 * segment, league progress, spin meter and training list, and turns button presses into events for
 * whatever controls the screen. Initialise swaps the model and subscribes to its HP change events
 * so later changes tween the bar, then refreshes everything through InitialiseStats and
 * UpdateStats. The model's pending HP and pending max values are subtracted from the displayed
 * numbers until StartPendingCeremony counts them down to zero, so the gain appears to fill in on
 * screen. Tweens and model subscriptions are torn down on every model swap and on destroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CoreFramework;
using FrameworkOverlay;
using TMPro;
using DG.Tweening;

namespace JaldaZa
{
    public sealed class CharacterDetailsView : SceneFSMView
    {
        /// <summary>
        /// Seconds that the pending-gain count-down in StartPendingCeremony lasts; added to one
        /// k_timeToTween scale-up, it puts the end of the count at 3 seconds, which is where the
        /// bar text's scale-down is inserted.
        /// </summary>
        private const float k_pendingDuration = 2.0f;
        private const float k_pendingScale = 1.25f;

        /// <summary>
        /// Resources path of the particle effect spawned under the progress bar once the pending
        /// count-down ends.
        /// </summary>
        private const string k_particleConfidence = "Prefabs/Particles/Confidence";

        /// <summary>
        /// Trigger names sent to m_spinAnimator; they must match triggers defined on that
        /// animator's controller.
        /// </summary>
        private const string k_triggerIdle = "Idle";
        private const string k_triggerPulse = "Pulse";
        private const string k_triggerIncrease = "Increase";

        /// <summary>
        /// Base duration in seconds for bar tweens and text scaling; the spin fill uses 0.35 of it.
        /// </summary>
        private const float k_timeToTween = 1.0f;

        [Header("Menu")]
        [SerializeField]
        private Button m_previousButton = null;

        [SerializeField]
        private Button m_nextButton = null;

        [SerializeField]
        private Button m_makeoverButton = null;

        [SerializeField]
        private Button m_backButton = null;

        [SerializeField]
        private GameObject m_fightButton = null;

        [SerializeField]
        private GameObject m_newOutfitIcon = null;

        [SerializeField]
        private GameObject m_promotionButton = null;

        [Header("Spin")]
        [SerializeField]
        private RectTransform m_spinHolder = null;

        [SerializeField]
        private Image m_spinImage = null;

        [SerializeField]
        private Animator m_spinAnimator = null;

        [Header("Character")]
        [SerializeField]
        private CharacterInfoView m_characterView = null;

        [SerializeField]
        private Transform m_characterHolder = null;

        [SerializeField]
        private RectTransform m_particlesHolder = null;

        [SerializeField]
        private ProgressBar m_currentBar = null;

        [SerializeField]
        private RectTransform m_boostTransform = null;

        [SerializeField]
        private TextMeshProUGUI m_bonusText = null;

        [SerializeField]
        private GameObject m_bonusParticles = null;

        [SerializeField]
        private TextMeshProUGUI m_underBarText = null;

        [SerializeField]
        private LeagueItemView m_leagueItemView = null;

        [Header("Unlocking")]
        [SerializeField]
        private TextMeshProUGUI m_slotActionText = null;

        [SerializeField]
        private RectTransform m_teaserHolder = null;

        [Header("Training")]
        [SerializeField]
        private RectTransform m_trainingParent = null;

        [SerializeField]
        private ScrollSnap m_trainingSnap = null;

        [SerializeField]
        private Button m_boostTrainingButton = null;

        [SerializeField]
        private TextMeshProUGUI m_boostTrainingText = null;

        [SerializeField]
        private TextMeshProUGUI m_boostTrainingCost = null;

        [SerializeField]
        private GameObject m_boostCover = null;

        [SerializeField]
        private GameObject m_trainingReminder = null;

        [SerializeField]
        private GameObject m_trainingCover = null;

        #region Properties
        public Transform CharacterHolder
        {
            get
            {
                return m_characterHolder;
            }
        }

        public RectTransform ParticlesHolder
        {
            get
            {
                return m_particlesHolder;
            }
        }

        public RectTransform TeaserHolder
        {
            get
            {
                return m_teaserHolder;
            }
        }

        public RectTransform SpinHolder
        {
            get
            {
                return m_spinHolder;
            }
        }
        #endregion

        /// <summary>
        /// The model currently shown; null before Initialise and after UnregisterModel.
        /// UpdateStats, InitialiseStats and UpdateBoostBar skip their model work when it is null.
        /// </summary>
        CharacterModel m_model = null;

        Tweener m_scrollTween = null;
        /// <summary>
        /// Holds the latest spin fill tween so UnregisterModel can stop it when the model changes.
        /// </summary>
        Tweener m_fillTweener = null;

        #region Unity Methods
        /// <summary>
        /// Detaches from the model's HP events so the model no longer calls back into a destroyed
        /// view, and stops running tweens.
        /// </summary>
        private void OnDestroy()
        {
            UnregisterModel();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Removes the previous model's handlers and tweens before registering the new one, so a
        /// reused view never reacts to two models. After refreshing the bar and text, it snaps the
        /// training list to its last child.
        /// </summary>
        public void Initialise(CharacterModel model)
        {
            UnregisterModel();
            RegisterModel(model);

            InitialiseStats();

            m_trainingSnap.RequestSnap(m_trainingParent.childCount - 1, null);
        }

        public void SnapToFirstTraining()
        {
            m_trainingSnap.RequestSnap(0, null);
        }

        public void SnapToTraining(string name)
        {
            m_trainingSnap.RequestSnap(name, null);
        }

        /// <summary>
        /// Reparents with worldPositionStays false so the item takes its layout from
        /// m_trainingParent, and forwards the item's training request out through OnTrainSelected
        /// to OnTrainRequested.
        /// </summary>
        public void AddTrainingItem(TrainingItemController trainingItem)
        {
            trainingItem.TrainingItemView.transform.SetParent(m_trainingParent, false);
            trainingItem.OnTrainingRequested += OnTrainSelected;
        }

        /// <summary>
        /// A positive value shows the bonus particles and the localised bonus text; zero or below
        /// hides them and clears the text.
        /// </summary>
        public void SetBoostedHP(int boosted)
        {
            if (boosted > 0)
            {
                m_bonusParticles.SafeSetActive(true);
                m_bonusText.SafeText(LocalisationExtension.LocaliseGame("OutfitBonus", boosted));
            }
            else
            {
                m_bonusParticles.SafeSetActive(false);
                m_bonusText.SafeText(string.Empty);
            }
        }

        /// <summary>
        /// A positive premium cost shows the given text and cost with the cover hidden. Zero or
        /// less is read as maxed out: the localised maxed text replaces displayText, the cost is
        /// cleared and m_boostCover is shown.
        /// </summary>
        public void SetBoostTrainingText(string displayText, int premiumCost)
        {
            if (premiumCost > 0)
            {
                m_boostTrainingText.SafeText(displayText);
                m_boostTrainingCost.SafeText(GameTextIdentifiers.GetLocalisedCost("premium", premiumCost));

                m_boostCover.SafeSetActive(false);
            }
            else
            {
                m_boostTrainingText.SafeText(LocalisationExtension.LocaliseGame("BoostTrainingMaxed"));
                m_boostTrainingCost.SafeText(string.Empty);

                m_boostCover.SafeSetActive(true);
            }
        }

        /// <summary>
        /// Re-enables the four menu buttons and lifts the training cover; the spin, fight and
        /// promotion controls are not touched here.
        /// </summary>
        public void EnableButtons()
        {
            m_backButton.interactable = true;
            m_nextButton.interactable = true;
            m_previousButton.interactable = true;
            m_makeoverButton.interactable = true;

            EnableTraining();
        }

        public void DisableButtons()
        {
            m_backButton.interactable = false;
            m_nextButton.interactable = false;
            m_previousButton.interactable = false;
            m_makeoverButton.interactable = false;

            DisableTraining();
        }

        public void EnableTraining()
        {
            m_trainingCover.SafeSetActive(false);
        }

        /// <summary>
        /// Training is blocked by showing an overlay over the list rather than by changing each
        /// item's interactable state.
        /// </summary>
        public void DisableTraining()
        {
            m_trainingCover.SafeSetActive(true);
        }

        public void SetUnlockText(string displayText)
        {
            m_slotActionText.SafeText(displayText);
        }

        /// <summary>
        /// Touch is re-enabled after every initialisation of the league item.
        /// </summary>
        public void SetLeague(LeagueData leagueData, bool setProgress)
        {
            m_leagueItemView.Initialise(leagueData, setProgress);
            m_leagueItemView.EnableTouch();
        }

        public void SetLeagueProgress(int progress, int total)
        {
            m_leagueItemView.SetProgress(progress, total);
        }

        public void ShowNewOutfits(bool show)
        {
            m_newOutfitIcon.SafeSetActive(show);
        }
        #endregion

        #region Animation Methods
        /// <summary>
        /// League progress step to animate. OnShowCompleted marks the step before it as completed
        /// and OnShowActive marks this one active, so 3 gives completed 2 and active 3.
        /// </summary>
        int m_pendingLeagueProgress = 0;
        public void SetPendingProgress(int progress)
        {
            m_pendingLeagueProgress = progress;
        }

        public void OnShowCompleted()
        {
            m_leagueItemView.SetCompleted(m_pendingLeagueProgress - 1);
        }

        public void OnShowActive()
        {
            m_leagueItemView.SetActive(m_pendingLeagueProgress);
        }

        /// <summary>
        /// Plays the confidence gain held in the model's pending fields and returns the sequence so
        /// callers can track or kill it. With nothing pending, the callback runs at once and an
        /// empty, unplayed sequence is returned.
        /// </summary>
        public Sequence StartPendingCeremony(Action callback)
        {
            m_currentBar.StopTween();

            Sequence sequence = DOTween.Sequence();

            // Either pending field being positive is enough to run the ceremony; the other field
            // is then counted down from its own value, which may be zero.
            if (m_model.m_pendingHP > 0 || m_model.m_pendingMaxHP > 0)
            {
                m_audioService.PlaySFX(AudioIdentifiers.k_sfxConfidenceBoosted);

                // The starting pending values are captured so each tween step can scale them,
                // rather than reading the model fields that the step overwrites.
                int pendingHP = m_model.m_pendingHP;
                int pendingMax = m_model.m_pendingMaxHP;

                float progress = 1.0f;

                // The under-bar text and the bar text grow together over the first second; the
                // Insert at 0 runs alongside the Append.
                sequence.Append(m_underBarText.transform.DOScale(k_pendingScale, k_timeToTween).SetEase(Ease.OutBack));
                sequence.Insert(0.0f, m_currentBar.Text.transform.DOScale(k_pendingScale, k_timeToTween).SetEase(Ease.OutBack));

                // Counts progress from 1 down to 0 over k_pendingDuration. Each step sets the
                // pending fields to floor(start × progress) and redraws, so with 50 pending and
                // progress 0.5 the model holds 25 and the text shows currentHP − 25; at 0 the full
                // value shows.
                sequence.Append(DOTween.To(() => { return progress; }, (value) =>
                {
                    progress = value;

                    m_model.m_pendingHP = Mathf.FloorToInt(pendingHP * progress);
                    m_model.m_pendingMaxHP = Mathf.FloorToInt(pendingMax * progress);

                    InitialiseStats();
                }, 0.0f, k_pendingDuration));

                // Runs at the 3-second mark, after the count-down, and spawns the particle effect
                // as a child of the bar.
                sequence.AppendCallback(() =>
                {
                    ResourceUtils.LoadAndInstantiateGameObject(k_particleConfidence, m_currentBar.transform);
                });

                // Both texts shrink back to normal scale from 3 seconds; the Insert at 3.0 lines
                // the bar text up with the appended under-bar scale-down.
                sequence.Append(m_underBarText.transform.DOScale(1.0f, k_timeToTween).SetEase(Ease.OutBack));
                sequence.Insert(3.0f, m_currentBar.Text.transform.DOScale(1.0f, k_timeToTween).SetEase(Ease.OutBack));

                // Forces the pending fields to 0 even if the last tween step left a value,
                // redraws, and then calls the caller's callback.
                sequence.OnComplete(() =>
                {
                    m_model.m_pendingHP = 0;
                    m_model.m_pendingMaxHP = 0;

                    InitialiseStats();

                    callback.SafeInvoke();
                });

                sequence.Play();
            }
            else
            {
                callback.SafeInvoke();
            }

            return sequence;
        }

        public void ShowPrevious(bool show)
        {
            m_previousButton.gameObject.SetActive(show);
        }

        public void ShowNext(bool show)
        {
            m_nextButton.gameObject.SetActive(show);
        }

        public void ShowTrainingReminder(bool show)
        {
            m_trainingReminder.SafeSetActive(show);
        }

        public void ShowTrainingBoost(bool show)
        {
            m_boostTrainingButton.gameObject.SetActive(show);
        }

        public void ShowFight(bool show)
        {
            m_fightButton.SafeSetActive(show);
        }

        public void ShowPromotion(bool show)
        {
            m_promotionButton.SafeSetActive(show);
        }

        /// <summary>
        /// The Increase trigger fires at once, while the fill waits 0.15 s and then takes 0.35 s
        /// (k_timeToTween × 0.35), so the callback runs about half a second later.
        /// </summary>
        public void SetSpinFill(float fill, TweenCallback callback)
        {
            m_spinAnimator.SetTrigger(k_triggerIncrease);

            m_fillTweener = m_spinImage.DOFillAmount(fill, k_timeToTween * 0.35f).SetDelay(0.15f)
                 .OnComplete(callback);
        }

        /// <summary>
        /// Sets the fill with no tween and no animator trigger, for placing the meter in its
        /// starting state.
        /// </summary>
        public void SetSpinFillImmediate(float fill)
        {
            m_spinImage.fillAmount = fill;
        }

        public void ShowSpin(bool show)
        {
            m_spinHolder.gameObject.SetActive(show);
        }

        public void PulseSpin()
        {
            m_spinAnimator.SetTrigger(k_triggerPulse);
        }

        public void IdleSpin()
        {
            m_spinAnimator.SetTrigger(k_triggerIdle);
        }
        #endregion

        /// <summary>
        /// Redraws the info view and both confidence texts from the model. Displayed values
        /// subtract the pending amounts, so 1200 current with 200 pending shows 1000. The boost
        /// training button is disabled once the model reports it is maxed out.
        /// </summary>
        public void UpdateStats()
        {
            if (m_model != null)
            {
                m_characterView.Initialise(m_model);

                string formatted = LocalisationExtension.LocaliseGame("ConfidenceBar");

                int currentDisplay = m_model.m_currentHP - m_model.m_pendingHP;
                int maxDisplay = m_model.m_maxHP - m_model.m_pendingMaxHP;

                m_underBarText.SafeText(formatted, currentDisplay, maxDisplay);
                m_currentBar.Text.SafeText(formatted, currentDisplay, maxDisplay);

                UpdateBoostBar();
                m_boostTrainingButton.interactable = !m_model.IsMaxedOut();
            }
        }
        #region Event Handlers
        /// <summary>
        /// The handlers below only re-raise the matching public events; the listener on each event
        /// decides what the press does.
        /// </summary>
        public void OnPreviousPressed()
        {
            OnPreviousRequested.SafeInvoke();
        }

        public void OnNextPressed()
        {
            OnNextRequested.SafeInvoke();
        }

        public void OnLeaguePressed()
        {
            OnLeagueChangeRequested.SafeInvoke();
        }

        public void OnPromotionPressed()
        {
            OnPromotionRequested.SafeInvoke();
        }

        public void OnSpinPressed()
        {
            OnSpinRequested.SafeInvoke();
        }

        public void OnUnlockPressed()
        {
            OnUnlockRequested.SafeInvoke();
        }

        public void OnBoostTrainingPressed()
        {
            OnBoostTrainRequested.SafeInvoke();
        }

        public void OnFightPressed()
        {
            OnFightRequested.SafeInvoke();
        }

        public void OnCustomisePressed()
        {
            OnCustomiseRequested.SafeInvoke();
        }

        public void OnConfirmedPressed()
        {
            OnConfirmRequested.SafeInvoke();
        }
        #endregion

        #region Exposed Events
        public event Action OnPreviousRequested = null;
        public event Action OnNextRequested = null;

        public event Action<string> OnTrainRequested = null;
        public event Action OnBoostTrainRequested = null;

        public event Action OnUnlockRequested = null;

        public event Action OnFightRequested = null;
        public event Action OnCustomiseRequested = null;
        public event Action OnLeagueChangeRequested = null;
        public event Action OnPromotionRequested = null;

        public event Action OnSpinRequested = null;
        public event Action OnConfirmRequested = null;
        #endregion

        /// <summary>
        /// A null model is accepted and leaves the view unsubscribed.
        /// </summary>
        private void RegisterModel(CharacterModel model)
        {
            m_model = model;
            if (m_model != null)
            {
                m_model.OnCurrentHPChanged += OnStatsChanged;
                m_model.OnMaxHPChanged += OnStatsChanged;
            }
        }

        /// <summary>
        /// Stops the spin fill, scroll and bar tweens before detaching, so tweens started for the
        /// old model do not keep running after the swap.
        /// </summary>
        private void UnregisterModel()
        {
            m_fillTweener.Stop(false);
            m_scrollTween.Stop(false);
            m_currentBar.StopTween();

            if (m_model != null)
            {
                m_model.OnCurrentHPChanged -= OnStatsChanged;
                m_model.OnMaxHPChanged -= OnStatsChanged;

                m_model = null;
            }
        }

        /// <summary>
        /// Sets the bar directly to the current HP fraction, without tweening, and then refreshes
        /// the texts; this is used on the first display and on each count-down step.
        /// </summary>
        private void InitialiseStats()
        {
            if (m_model != null)
            {
                m_currentBar.SetProgress(m_model.GetCurrentHPPercentage());
            }

            UpdateStats();
        }

        /// <summary>
        /// The boost segment's anchors are normalised, so it spans horizontally from the
        /// non-boosted fraction to the current fraction at full height; for example, 0.6 and 0.8
        /// draw a band over 60% to 80% of the parent's width.
        /// </summary>
        private void UpdateBoostBar()
        {
            if (m_model != null)
            {
                m_boostTransform.anchorMin = new Vector2(m_model.GetCurrentNonBoostedPercentage(), 0.0f);
                m_boostTransform.anchorMax = new Vector2(m_model.GetCurrentHPPercentage(), 1.0f);
            }
        }

        private void OnTrainSelected(string trainingID)
        {
            OnTrainRequested.SafeInvoke(trainingID);
        }

        /// <summary>
        /// Called by the model's HP events; it tweens the bar to the new fraction over one second
        /// instead of jumping like InitialiseStats does. Only the bar is updated here, not the
        /// texts.
        /// </summary>
        void OnStatsChanged()
        {
            m_currentBar.TweenToProgress(m_model.GetCurrentHPPercentage(), k_timeToTween);
        }
    }
}
