/*
 * Trades a fixed amount of one currency for a fixed amount of another after the player confirms.
 * Awake waits until GlobalDirector is ready, then caches four services and calls Initialise to
 * fill the price and reward labels. OnConvertRequested, wired from the UI, opens a yes/no popup.
 * Its confirm handler checks funds, moves currency through BankService, logs both sides to
 * MetricsService and raises OnConverted, which ShopView forwards as a reward display.
 */
using CoreFramework;
using FrameworkOverlay;
using System;
using TMPro;
using UnityEngine;

namespace JaldaZa
{
    public class ConvertCurrencyView : MonoBehaviour
    {
        /// <summary>
        /// Raised with the currency received after a successful conversion; ShopView subscribes to
        /// it on every instance it finds in the scene.
        /// </summary>
        public event Action<CurrencyItem> OnConverted;

        //Unity fields
        [SerializeField]
        protected TextMeshProUGUI m_priceText;
        [SerializeField]
        protected TextMeshProUGUI m_rewardText;

        //services
        protected BankService m_bankService;
        protected AudioService m_audioService;
        protected PopupService m_popupService;
        protected MetricsService m_metricsService;

        //data
        [SerializeField]
        protected CurrencyItem m_fromCurrency = new CurrencyItem("premium", 1);
        [SerializeField]
        protected string m_priceTextID = "PremiumCost";
        [SerializeField]
        protected CurrencyItem m_toCurrency = new CurrencyItem("credits", 10);
        [SerializeField]
        protected string m_rewardTextID = "CreditDisplay";

        void Awake()
        {
            GlobalDirector.CallWhenReady(() =>
            {
                m_bankService = GlobalDirector.Service<BankService>();
                m_audioService = GlobalDirector.Service<AudioService>();
                m_popupService = GlobalDirector.Service<PopupService>();
                m_metricsService = GlobalDirector.Service<MetricsService>();
                Initialise();
            });
        }

        /// <summary>
        /// Runs only after the services are cached; each label gets its localisation key filled
        /// with the matching amount.
        /// </summary>
        protected virtual void Initialise()
        {
            m_priceText.SafeText(m_priceTextID.LocaliseGame(m_fromCurrency.m_value));
            m_rewardText.SafeText(m_rewardTextID.LocaliseGame(m_toCurrency.m_value));
        }

        public void OnConvertRequested()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            var confirmPopup = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion, true) as PopupYesNoView;

            confirmPopup.SetHeaderText("ConversionHeader".LocaliseGame());
            confirmPopup.SetBodyText("ConversionBody".LocaliseGame(m_fromCurrency.GetLocalisedCost(), m_toCurrency.GetLocalisedCurrency()));

            confirmPopup.OnPopupConfirmed += () =>
            {
                // Funds are checked when the player confirms, not when the popup opened. The
                // withdrawal comes before the deposit.
                if (m_bankService.CanAfford(m_fromCurrency))
                {
                    m_bankService.Withdraw(m_fromCurrency);
                    m_bankService.Deposit(m_toCurrency);
                    m_metricsService.LogSinkEvent(m_fromCurrency.m_currencyID, m_fromCurrency.m_value, MetricsIdentifiers.k_typeConversion, m_toCurrency.m_currencyID);
                    m_metricsService.LogSourceEvent(m_toCurrency.m_currencyID, m_toCurrency.m_value, MetricsIdentifiers.k_typeConversion, m_fromCurrency.m_currencyID);
                    OnConverted.SafeInvoke(m_toCurrency);
                }
                else
                {
                    var shortPopup = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameInfo, true);
                    shortPopup.SetHeaderText("CantAffordHeader".LocaliseGame());
                    shortPopup.SetBodyText("CantAffordBodyNoShop".LocaliseGame(m_fromCurrency.GetLocalisedCost()));
                }
            };
        }
    }
}
