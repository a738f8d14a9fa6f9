/*
 * Shows one store product's name, description, price and reward texts, all set by ShopController.
 * OnProductTapped raises OnPurchaseRequested with this view, which ShopView forwards so the
 * controller can look up the product data keyed by the view.
 */
using CoreFramework;
using System;
using TMPro;
using UnityEngine;

namespace JaldaZa
{
    public sealed class IAPProductView : MonoBehaviour
    {
        public event Action<IAPProductView> OnPurchaseRequested;

        //Unity fields

        [SerializeField]
        private TextMeshProUGUI m_name;
        [SerializeField]
        private TextMeshProUGUI m_description;
        [SerializeField]
        private TextMeshProUGUI m_cost;
        [SerializeField]
        private TextMeshProUGUI m_reward;

        public void SetName(string name)
        {
            m_name.SafeText(name);
        }

        public void SetDescription(string description)
        {
            m_description.SafeText(description);
        }

        public void SetCost(string cost)
        {
            m_cost.SafeText(cost);
        }

        public void SetReward(string reward)
        {
            m_reward.SafeText(reward);
        }

        public void OnProductTapped()
        {
            OnPurchaseRequested.SafeInvoke(this);
        }
    }
}
