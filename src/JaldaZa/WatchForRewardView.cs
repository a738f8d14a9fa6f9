/*
 * Grants a fixed currency reward for watching a rewarded ad. Awake waits for GlobalDirector,
 * caches services and writes the reward label. OnWatchAd, wired from the UI, can ask for
 * confirmation first; StartWatching then shows the ad. OnWatched deposits the reward, logs it, can
 * show a popup, and raises OnRewarded, which ShopView forwards.
 */
using CoreFramework;
using FrameworkOverlay;
using System;
using TMPro;
using UnityEngine;

namespace JaldaZa
{
    public sealed class WatchForRewardView : MonoBehaviour
    {
        public event Action<CurrencyItem> OnRewarded;

        //Unity fields
        [SerializeField]
        private TextMeshProUGUI m_rewardDisplay;

        [SerializeField]
        private CurrencyItem m_currencyItem = new CurrencyItem();
        [SerializeField]
        private string m_rewardDisplayID = "CreditDisplay";
        /// <summary>
        /// When false, OnWatchAd starts the ad at once without the yes/no popup.
        /// </summary>
        [SerializeField]
        private bool m_showConfirmationPopup = true;
        [SerializeField]
        private bool m_showRewardedPopup = true;

        private AdService m_adService;
        private AudioService m_audioService;
        private BankService m_bankService;
        private PopupService m_popupService;
        private MetricsService m_metricsService;

        /// <summary>
        /// True from the moment an ad is shown until its result arrives; OnWatchAd ignores taps in
        /// that time.
        /// </summary>
        private bool m_watching;

        void Awake()
        {
            GlobalDirector.CallWhenReady(() =>
            {
                m_adService = GlobalDirector.Service<AdService>();
                m_audioService = GlobalDirector.Service<AudioService>();
                m_bankService = GlobalDirector.Service<BankService>();
                m_popupService = GlobalDirector.Service<PopupService>();
                m_metricsService = GlobalDirector.Service<MetricsService>();

                // The localised display text is a format string whose first placeholder takes the
                // reward amount.
                var rewardString = string.Format(m_rewardDisplayID.LocaliseGame(), m_currencyItem.m_value);
                m_rewardDisplay.SafeText(rewardString);
            });
        }

        public void OnWatchAd()
        {
            if (!m_watching)
            {
                if (m_showConfirmationPopup)
                {
                    string localisedReward = GameTextIdentifiers.GetLocalisedReward(m_currencyItem.m_currencyID, m_currencyItem.m_value);
                    var popup = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion, true) as PopupYesNoView;
                    popup.SetLocalisedHeaderText("VideoConfirmHeader");
                    popup.SetLocalisedBodyText("VideoConfirmBodyFormat", localisedReward);
                    // Nothing happens if the player declines; only confirming starts the ad.
                    popup.OnPopupConfirmed += () => StartWatching();
                }
                else
                {
                    StartWatching();
                }
            }
        }

        private void StartWatching()
        {
            m_watching = true;
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            m_adService.ShowRewardedAd(OnWatched);
        }

        private void OnWatched(bool success)
        {
            // Reset before checking success, so a failed or skipped ad lets the player try again.
            m_watching = false;

            if (success)
            {
                // The reward is deposited before OnRewarded is raised, and the metrics record it
                // as a shop ad reward.
                m_bankService.Deposit(m_currencyItem);
                m_metricsService.LogSourceEvent(m_currencyItem.m_currencyID, m_currencyItem.m_value, MetricsIdentifiers.k_typeReward, MetricsIdentifiers.k_shopAd);

                if (m_showRewardedPopup)
                {
                    var rewardString = string.Format(m_rewardDisplayID.Localise(), m_currencyItem.m_value);
                    var popup = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameInfo, true);
                    popup.SetLocalisedHeaderText("VideoRewardHeader");
                    popup.SetLocalisedBodyText("VideoRewardBodyFormat", rewardString);
                }

                OnRewarded.SafeInvoke(m_currencyItem);
            }
        }
    }
}
