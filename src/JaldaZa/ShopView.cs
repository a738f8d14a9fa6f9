/*
 * Presents the shop and relays events to ShopController. On initialisation it subscribes to every
 * WatchForRewardView and ConvertCurrencyView found in the scene and re-raises their rewards
 * through OnRewarded. Product views it creates are wired so that their taps come out as
 * OnIAPRequested.
 */
using CoreFramework;
using FrameworkOverlay;
using System;
using UnityEngine;

namespace JaldaZa
{
    public sealed class ShopView : SceneFSMView
    {
        const string k_iapViewFolder = "Prefabs/IAPs/";

        public event Action<CurrencyItem> OnRewarded;
        public event Action<IAPProductView> OnIAPRequested;

        //Unity fields
        [SerializeField]
        private RectTransform m_iapHolder;
        [SerializeField]
        private ScrollSnap m_scrollSnap;
        [SerializeField]
        private GameObject m_adFreeObject;
        [SerializeField]
        private GameObject m_iapPrefab;

        protected override void InitialiseInternal()
        {
            var watchViews = FindObjectsOfType<WatchForRewardView>();
            foreach (var watchView in watchViews)
            {
                watchView.OnRewarded += OnRewardReceived;
            }

            var convertViews = FindObjectsOfType<ConvertCurrencyView>();
            foreach (var convertView in convertViews)
            {
                convertView.OnConverted += OnRewardReceived;
            }
        }

        public IAPProductView CreateIAPProduct(string iapID)
        {
            // Looks for a product-specific prefab under Prefabs/IAPs/ named by the product ID. If
            // none loads, the generic prefab is cloned under the same holder and renamed to the
            // ID, so both paths give objects named by product.
            var prefab = ResourceUtils.LoadAndInstantiateGameObject(k_iapViewFolder + iapID, m_iapHolder, iapID);

            if (prefab == null)
            {
                prefab = Instantiate(m_iapPrefab, m_iapHolder, false);
                prefab.name = iapID;
            }

            // The chosen prefab must carry an IAPProductView component; its tap event is hooked
            // here so it reaches OnIAPRequested.
            var iapView = prefab.GetComponent<IAPProductView>();
            iapView.OnPurchaseRequested += OnPurchaseRequested;
            return iapView;
        }

        public void FocusOnCurrency(string currencyID)
        {
            m_scrollSnap.RequestSnap(currencyID);
        }

        public void ShowAdFree(bool show)
        {
            m_adFreeObject.SafeSetActive(show);
        }

        private void OnRewardReceived(CurrencyItem currencyItem)
        {
            OnRewarded.SafeInvoke(currencyItem);
        }

        private void OnPurchaseRequested(IAPProductView iapProduct)
        {
            OnIAPRequested.SafeInvoke(iapProduct);
        }
    }
}
