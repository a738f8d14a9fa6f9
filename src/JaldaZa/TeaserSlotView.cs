/*
 * Shows a recruit cost and raises OnRecruitRequested when the recruit button is pressed.
 */
using CoreFramework;
using System;
using TMPro;
using UnityEngine;

namespace JaldaZa
{
    public sealed class TeaserSlotView : MonoBehaviour
    {
        public event Action OnRecruitRequested;

        [SerializeField]
        private TextMeshProUGUI m_cost;

        public void SetCost(string text)
        {
            m_cost.SafeText(text);
        }

        public void OnRecruitPressed()
        {
            OnRecruitRequested.SafeInvoke();
        }
    }
}
