/*
 * Game-side transaction service that confirms spends, pays unlock costs, prices and performs time
 * skips, and sends the player to the shop when they cannot afford something. Spend, unlock and
 * skip operations report through callbacks, mostly after a queued popup is decided. A confirmed
 * spend that fails can be replayed once the player comes back from the shop, with
 * m_cantAffordScene and m_shopCallback holding that pending retry between calls. Service
 * references are fetched in OnCompleteInitialisation and must be set before any other method is
 * used.
 */
using System;
using UnityEngine;
using CoreFramework;
using FrameworkOverlay;

namespace JaldaZa
{
    /// <summary>
    /// One currency spend, passed to the bank as id and amount; defaults to credits and zero.
    /// </summary>
    public sealed class TransactionData
    {
        public string m_currencyID = "credits";
        public int m_amount = 0;
		public TimeSpan m_timeLeft = TimeSpan.Zero;
    }

    /// <summary>
    /// A confirmation popup: which popup to queue, plus header and body strings that ConfirmSpend
    /// sets as given, without localising them.
    /// </summary>
    public sealed class PopupData
    {
        public string m_popupID = CoreFramework.PopupIdentifiers.k_popupGameQuestion;

        public string m_header = string.Empty;
        public string m_body = string.Empty;
    }

    public sealed class GameTransactionService : TransactionService
    {
        // Variables (private)
        private GameSettingsService m_settingsService = null;
        private CoreFramework.PopupService m_popupService = null;
        private CoreFramework.SceneService m_sceneService = null;
        private AdService m_adService = null;
        /// <summary>
        /// Scene that was active when the player chose the shop; empty means no shop trip is
        /// pending.
        /// </summary>
        private string m_cantAffordScene = string.Empty;
        /// <summary>
        /// Retry to run when that scene is active again; only the popup overload of TryToSpend sets
        /// it.
        /// </summary>
        private Action m_shopCallback = null;

        // Service methods
        public override void OnCompleteInitialisation()
        {
            // Base initialisation runs first; m_bankService, used by TrySpendCurrency, is
            // inherited from the base class.
            base.OnCompleteInitialisation();
            m_settingsService = CoreFramework.GlobalDirector.Service<GameSettingsService>();
            m_popupService = CoreFramework.GlobalDirector.Service<CoreFramework.PopupService>();
            m_sceneService = CoreFramework.GlobalDirector.Service<CoreFramework.SceneService>();
            m_adService = CoreFramework.GlobalDirector.Service<AdService>();
        }

        // Public methods
        public void TryToUnlock(UnlockData unlockData, Action<bool> callback = null)
        {
            PayCosts(unlockData, callback);
        }

        public void TryToUnlock(PopupData popupData, UnlockData unlockData, Action<bool> callback = null)
        {
            // A declined confirmation reports false without touching the unlock costs.
            ConfirmSpend(popupData, (confirmed) =>
            {
                if (confirmed)
                {
                    PayCosts(unlockData, callback);
                }
                else
                {
                    callback.SafeInvoke(false);
                }
            });
        }

        public void TryToSpend(PopupData popupData, TransactionData transactionData, Action<bool> callback = null)
        {
            ConfirmSpend(popupData, (confirmed) =>
            {
                if (confirmed)
                {
                    TrySpendCurrency(transactionData, (paid) =>
                    {
                        // TrySpendCurrency sets m_cantAffordScene before reporting false only when
                        // the player chose the shop, so a non-empty value here holds back the
                        // caller's callback and stores the whole TryToSpend, confirmation popup
                        // included, to rerun on return. Declining the shop leaves it empty and
                        // reports false.
                        if(!paid && m_cantAffordScene != string.Empty)
                        {
                            m_shopCallback = () => {
                                TryToSpend(popupData, transactionData, callback);
                            };
                        }
                        else
                        {
                            callback.SafeInvoke(paid);
                        }
                    });
                }
                else
                {
                    callback.SafeInvoke(false);
                }
            });
        }

        public void TryToSpend(TransactionData transactionData, Action<bool> callback = null)
        {
            // No confirmation; a shop trip started from here stores no retry.
            TrySpendCurrency(transactionData, callback);
        }

        public void ConfirmSpend(PopupData popupData, Action<bool> callback)
        {
            // The result is cast with as, so m_popupID must name a popup whose view is a
            // PopupYesNoView.
            PopupYesNoView popupYesNoView = m_popupService.QueuePopup(popupData.m_popupID) as PopupYesNoView;
            popupYesNoView.SetHeaderText(popupData.m_header);
            popupYesNoView.SetBodyText(popupData.m_body);
            popupYesNoView.OnPopupDecided += (confirmed)=> {
                callback.SafeInvoke(confirmed);
            };
        }

        public int GetSkipCost(TimeSpan timeLeft)
        {
            int cost = 0;
            // Time at or below the free allowance, or not positive, costs nothing. Example with
            // m_freeMinutes 5, m_hurryMinutes 10 and m_hurryCost 2: 25 minutes left gives
            // ceil(2.5) = 3 blocks, so cost 6; exactly 5 minutes gives 0.
            if(timeLeft > TimeSpan.FromMinutes(m_settingsService.m_freeMinutes) && timeLeft.TotalMinutes > 0d)
            {
                cost = m_settingsService.m_hurryCost * Mathf.CeilToInt((float)timeLeft.TotalMinutes / m_settingsService.m_hurryMinutes);
            }
            return cost;
        }

        public void TrySkipTime(TimeSpan timeLeft, Action<TimeSpan> callback)
        {
            // A zero cost still asks for confirmation through a yes/no popup instead of skipping
            // silently.
            int cost = GetSkipCost(timeLeft);
            if (cost > 0)
            {
                TrySkipTime(timeLeft, cost, callback);
            }
            else
            {
                PopupYesNoView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion) as PopupYesNoView;
                popupView.SetLocalisedHeaderText(GameTextIdentifiers.k_skipTimeHeader);
                popupView.SetLocalisedBodyText(GameTextIdentifiers.k_skipTimeFree);
                popupView.OnPopupDecided += (confirmed)=> {
                    // The returned TimeSpan is how much time to skip: the full remainder on yes,
                    // zero on no.
                    callback.SafeInvoke(confirmed ? timeLeft: TimeSpan.Zero);
                };
            }
        }

        // Private methods
        private void PayCosts(UnlockData unlockData, Action<bool> callback)
        {
            // m_unlockType is either a mode or, for anything other than free and ad, a currency id
            // charged m_amount.
            switch (unlockData.m_unlockType)
            {
            case "free":
                callback.SafeInvoke(true);
                break;
            case "ad":
                // The rewarded ad's result is passed straight through as the unlock result.
                m_adService.ShowRewardedAd(callback);
                break;
            default:
                TrySpendCurrency(new TransactionData()
                    {
                        m_currencyID = unlockData.m_unlockType,
                        m_amount = unlockData.m_amount
                    }, callback);
                break;
            }
        }

        private void TrySpendCurrency(TransactionData transactionData, Action<bool> callback)
        {
            // The bank is asked first and withdraws only when the full amount is affordable, so a
            // failed spend changes no balance.
            if (m_bankService.CanAfford(transactionData.m_currencyID, transactionData.m_amount))
            {
                m_bankService.Withdraw(transactionData.m_currencyID, transactionData.m_amount);
                callback.SafeInvoke(true);
            }
            else
            {
                PopupYesNoView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion) as PopupYesNoView;
                popupView.SetLocalisedHeaderText(GameTextIdentifiers.k_cantAffordHeader);
                // The body is formatted with the display form of the missing amount, such as the
                // CreditDisplay text for 40.
                popupView.SetLocalisedBodyText(GameTextIdentifiers.k_cantAffordBody, GameTextIdentifiers.GetLocalisedCurrency(transactionData.m_currencyID, transactionData.m_amount));
                popupView.OnPopupDecided += (confirmed) => {
                    if(confirmed)
                    {
                        // These static fields configure the shop before it loads: no exit scene,
                        // and focus on the currency that was short.
                        ShopLocalDirector.s_exitSceneID = string.Empty;
                        ShopLocalDirector.s_currencyFocus = transactionData.m_currencyID;
                        // Recorded before the additive load so OnSceneActive can tell when this
                        // scene is active again.
                        m_cantAffordScene = m_sceneService.GetActiveScene();
                        m_sceneService.OnSceneActive += OnSceneActive;
                        m_sceneService.LoadSceneAdditively(SceneIdentifiers.k_shop);
                    }
                    // Reported in both branches, after the shop load has started when the player
                    // chose it; the popup overload of TryToSpend detects that case from
                    // m_cantAffordScene.
                    callback.SafeInvoke(false);
                };
            }
        }

        private void OnSceneActive(string sceneName)
        {
            // Other scenes becoming active, the shop itself included, are ignored.
            if (sceneName == m_cantAffordScene)
            {
                // Unsubscribing here makes the handler act once per shop trip.
                m_sceneService.OnSceneActive -= OnSceneActive;
                // Cleared before the retry runs, so the retried spend starts with no shop trip
                // pending.
                m_cantAffordScene = string.Empty;
                m_shopCallback.SafeInvoke();
                m_shopCallback = null;
            }
        }

		private void TrySkipTime(TimeSpan timeLeft, int premiumCost, Action<TimeSpan> callback)
		{
            PopupMultiChoiceView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupSkipTime) as PopupMultiChoiceView;
            popupView.SetLocalisedHeaderText(GameTextIdentifiers.k_skipTimeHeader);
            // The body takes the localised premium cost and the number of minutes an ad skips as
            // format args.
            popupView.SetLocalisedBodyText(GameTextIdentifiers.k_skipTimeBody, GameTextIdentifiers.GetLocalisedCost("premium", premiumCost), m_settingsService.m_adMinutes);
            popupView.OnPopupDecided += (buttonID)=>
            {
                // The ad button skips only m_adMinutes, not the full time left; premium charges
                // premiumCost without a confirmation popup and skips all of timeLeft; any other
                // button skips nothing.
                if(buttonID == "ad")
                {
                    m_adService.ShowRewardedAd((watched)=>
                    {
                        callback.SafeInvoke(watched ? TimeSpan.FromMinutes(m_settingsService.m_adMinutes) : TimeSpan.Zero);
                    });
                }
                else if(buttonID == "premium")
                {
                    // This can lead to the can't-afford popup and shop, but this path stores no
                    // retry.
                    TryToSpend(new TransactionData()
                    {
                        m_currencyID = "premium",
                        m_amount = premiumCost
                    }, (paid)=>
                    {
                        callback.SafeInvoke(paid ? timeLeft : TimeSpan.Zero);
                    });
                }
                else
                {
                    callback.SafeInvoke(TimeSpan.Zero);
                }
            };
        }
    }
}
