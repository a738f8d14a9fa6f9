/*
 * Holds one wheel section's texts; SpinController sets the amount with a leading plus sign and the
 * currency's icon string.
 */
using CoreFramework;
using TMPro;
using UnityEngine;

namespace JaldaZa
{
    public sealed class SpinSectionView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_rewardAmount;
        [SerializeField]
        private TextMeshProUGUI m_rewardIcon;

        public void SetRewardText(string text)
        {
            m_rewardAmount.SafeText(text);
        }

        public void SetIconText(string text)
        {
            m_rewardIcon.SafeText(text);
        }
    }
}
