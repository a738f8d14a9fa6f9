/*
 * Animates one reward counter: the text starts hidden at zero scale, and ShowReward grows it while
 * counting up to the amount, then turns on its particles and calls the given callback.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

using CoreFramework;
using FrameworkOverlay;

namespace JaldaZa
{
    public sealed class RewardItemView : MonoBehaviour
    {
        private const float             k_countTime                     = 1f;

        [SerializeField]
        private TextMeshProUGUI         m_text                          = null;

        [SerializeField]
        private string                  m_formatID                      = string.Empty;

        [SerializeField]
        private GameObject              m_particles                     = null;

        private Sequence                m_sequence                      = null;

        private void Awake()
        {
            m_particles.SafeSetActive(false);

            m_text.rectTransform.localScale = Vector3.zero;
        }

        private void OnDestroy()
        {
            m_sequence.Stop(false);
        }

        public void ShowReward(int amount, TweenCallback callback = null)
        {
            m_sequence = DOTween.Sequence();
            m_sequence.Append(m_text.rectTransform.DOScale(1f, 1f).SetEase(Ease.OutBack));
            // Inserted at time 0 so the count runs alongside the scale tween, and both last one
            // second; amount 30, for example, counts from 0 to 30 as the text grows, formatted
            // with the localised m_formatID string.
            m_sequence.Insert(0f, m_text.DOCount(m_formatID.LocaliseGame(), 0, amount, k_countTime));
            m_sequence.AppendCallback(() => { m_particles.SafeSetActive(true); });
            m_sequence.OnComplete(callback);
            m_sequence.Play();
        }
    }
}
