/*
 * Runs the shop scene as a state machine driven by string actions, with callbacks registered for
 * Idle and Purchase. The constructor caches services, reads the currency focus left by
 * ShopLocalDirector, shows or hides the ad-free offer, registers the callbacks and fires Next.
 * While no products are built, Idle asks IAPService to call InitialiseIAPs once ready; that builds
 * one IAPProductView per product and maps it to its data. A tap stores the chosen product and
 * fires Purchase, and the purchase result opens a popup whose dismissal fires Next.
 */
using CoreFramework;
using FrameworkOverlay;
using System.Collections.Generic;
using System.Linq;

namespace JaldaZa
{
    public sealed class ShopController : SceneFSMController
    {
        //fsm consts
        private const string k_actionNext = "Next";
        private const string k_actionPurchase = "Purchase";
        private const string k_stateInit = "Init";
        private const string k_stateIdle = "Idle";
        private const string k_statePurchase = "Purchase";

        private ShopView m_view;
        private IAPService m_iapService;
        private PopupService m_popupService;
        private PlayerProgressionService m_progressService;

        //soft data
        private string m_focus = string.Empty;
        private IAPProductData m_iapProduct;
        /// <summary>
        /// Maps each built product view to its product data so a tap can be resolved to what to
        /// buy.
        /// </summary>
        private Dictionary<IAPProductView, IAPProductData> m_iaps = new Dictionary<IAPProductView, IAPProductData>();

        public ShopController(ShopLocalDirector localDirector, ShopView view) : base(localDirector, view)
        {
            m_view = view;

            // Read here before ShopLocalDirector clears the static, right after this constructor
            // returns.
            m_focus = ShopLocalDirector.s_currencyFocus;

            m_iapService = GlobalDirector.Service<IAPService>();
            m_popupService = GlobalDirector.Service<PopupService>();
            m_progressService = GlobalDirector.Service<PlayerProgressionService>();

            m_view.ShowAdFree(!m_progressService.PurchaseMade);

            m_fsm.RegisterStateCallback(k_stateIdle, EnterStateIdle, null, ExitStateIdle);
            m_fsm.RegisterStateCallback(k_statePurchase, EnterStatePurchase, null, ExitStatePurchase);
            m_fsm.ExecuteAction(k_actionNext);
        }

        public override void Update()
        {
            m_fsm.Update();
        }

        public override void OnDispose()
        {
            // Drops the pending callback so products are not built after the controller is
            // disposed.
            m_iapService.CancelCallback(InitialiseIAPs);
            base.OnDispose();
        }

        private void EnterStateIdle()
        {
            RegisterBackButton();
            m_view.OnRewarded += OnRewarded;
            m_view.OnIAPRequested += OnIAPRequested;

            // Products are built only while the map is empty. Cancelling first keeps repeated Idle
            // entries from queuing InitialiseIAPs twice before the service is ready.
            if (m_iaps.Count == 0)
            {
                m_iapService.CancelCallback(InitialiseIAPs);
                m_iapService.CallWhenInitialised(InitialiseIAPs);
            }

            if (m_focus != string.Empty)
            {
                m_view.FocusOnCurrency(m_focus);
                // Cleared so the scroll snaps to the focused currency only on the first Idle
                // entry.
                m_focus = string.Empty;
            }
        }

        private void OnRewarded(CurrencyItem currencyItem)
        {
            RewardsUtils.ShowRewarded(currencyItem, m_view.transform);
        }

        private void InitialiseIAPs()
        {
            List<IAPProductData> products = m_iapService.GetProducts();

            foreach (IAPProductData product in products)
            {
                IAPProductView view = m_view.CreateIAPProduct(product.m_id);
                view.SetName(product.m_localisedTitle);
                view.SetDescription(product.m_localisedDescription);
                view.SetCost(product.m_localisedPriceString);
                view.SetReward(product.m_rewards.m_currencies.GetLocalisedRewards());
                m_iaps.Add(view, product);
            }
        }

        private void OnIAPRequested(IAPProductView iapView)
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            // The product is kept until ExitStatePurchase clears it, so the purchase callback and
            // its popup handlers can still read it.
            m_iapProduct = m_iaps[iapView];
            m_fsm.ExecuteAction(k_actionPurchase);
        }

        private void ExitStateIdle()
        {
            UnregisterBackButton();
            m_view.OnRewarded -= OnRewarded;
            m_view.OnIAPRequested -= OnIAPRequested;
        }

        private void EnterStatePurchase()
        {
            RegisterBackButton();

            m_iapService.BuyProductID(m_iapProduct.m_id, status =>
            {
                var popup = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameInfo, true);

                switch (status)
                {
                    case PurchaseStatus.Success:
                        popup.SetLocalisedHeaderText("IAPSuccessHeader");
                        popup.SetLocalisedBodyText("IAPSuccessBody");
                        // Subscribed before the Next handler below, so it runs while m_iapProduct
                        // is still set. It shows only the first currency of the product's rewards
                        // and needs at least one, because First throws on an empty set.
                        popup.OnPopupDismissed += x =>
                        {
                            var cur = m_iapProduct.m_rewards.m_currencies.First();
                            var item = new CurrencyItem()
                            {
                                m_currencyID = cur.Key,
                                m_value = cur.Value,
                            };
                            OnRewarded(item);
                        };
                        break;
                    // A bad receipt and other failures share the header but differ in body text;
                    // only the default case says no charge was made.
                    case PurchaseStatus.InvalidReceipt:
                        popup.SetLocalisedHeaderText("IAPFailedHeader");
                        popup.SetLocalisedBodyText("IAPFailedBody");
                        break;
                    default:
                        popup.SetLocalisedHeaderText("IAPFailedHeader");
                        popup.SetLocalisedBodyText("IAPFailedNoCharge");
                        break;
                }

                // Every outcome returns to the state machine with Next once the popup closes.
                popup.OnPopupDismissed += x => m_fsm.ExecuteAction(k_actionNext);
            });
        }

        private void ExitStatePurchase()
        {
            UnregisterBackButton();
            m_iapProduct = null;
        }
    }
}
