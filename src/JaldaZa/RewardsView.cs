/*
 * View for the rewards screen, driven entirely by RewardsController. It switches between the
 * training and fighting layouts and animates the rank letter, then loads a particle prefab for
 * that rank. It routes each reward ID to its own RewardItemView and shows or hides the
 * double-reward offer and the next button. Button handlers raise OnDoubleRewardRequested and,
 * through the base class, back requests.
 */
using System;
using DG.Tweening;
using UnityEngine;
using TMPro;

using CoreFramework;
using FrameworkOverlay;

namespace JaldaZa
{
    public sealed class RewardsView : SceneView
    {
        private const float                 k_tweenTime                         = 0.5f;

        private const string                k_stateFighting                     = "fighting";
        private const string                k_stateTraining                     = "training";

        private const string                k_particlesRankPath                 = "Prefabs/Particles/Rank{0}";

        [SerializeField]
        private GameObject                  m_rankObject                        = null;

        [SerializeField]
        private TextMeshProUGUI             m_rankText                          = null;

        [SerializeField]
        private RewardItemView              m_trainingReward                    = null;

        [SerializeField]
        private RewardItemView              m_potentialHPReward                 = null;

        [SerializeField]
        private RewardItemView              m_creditsReward                     = null;

        [SerializeField]
        private RewardItemView              m_tokensReward                      = null;

        [SerializeField]
        private RewardItemView              m_premiumReward                     = null;

        [SerializeField]
        private RewardItemView              m_outfitReward                      = null;

        [SerializeField]
        private StateComponent              m_stateComponent                    = null;

        [SerializeField]
        private GameObject                  m_starBurst                         = null;

        [SerializeField]
        private GameObject                  m_doubleRewardHolder                = null;

        [SerializeField]
        private TextMeshProUGUI             m_doubleRewardText                  = null;

        [SerializeField]
        private GameObject                  m_nextButton                        = null;

        public event Action                 OnDoubleRewardRequested;

        private Tweener                     m_scoreTween                        = null;

        private Tweener                     m_rankTween                         = null;

        /// <summary>
        /// The rank text, double offer and next button all start hidden, so they appear only when
        /// the controller reveals them.
        /// </summary>
        private void Awake()
        {
            m_rankText.SafeText(string.Empty);
            m_doubleRewardHolder.SafeSetActive(false);
            m_nextButton.SafeSetActive(false);
        }

        private void OnDestroy()
        {
            m_scoreTween.Stop(false);
            m_rankTween.Stop(false);
        }

        public void SetStateFighting()
        {
            m_stateComponent.SafeState(k_stateFighting);
        }

        public void SetStateTraining()
        {
            m_stateComponent.SafeState(k_stateTraining);
        }

        public void ShowNext()
        {
            m_nextButton.SafeSetActive(true);
        }

        /// <summary>
        /// Training points use the DoubleTraining text key; every other currency uses
        /// DoubleCredits.
        /// </summary>
        public void ShowDoubleRewards(string currencyID)
        {
            var currencyKey = currencyID == "trainingPoints" ? "DoubleTraining" : "DoubleCredits"; 

            m_doubleRewardText.SafeText(currencyKey.LocaliseGame());
            m_doubleRewardHolder.SafeSetActive(true);
        }

        public void HideDoubleRewards()
        {
            m_doubleRewardHolder.SafeSetActive(false);
        }

        /// <summary>
        /// The rank text is reset to zero scale on each call, so it always bounces up from nothing
        /// to the given scale over half a second.
        /// </summary>
        public void SetRank(string rank, float scale, Action callback = null)
        {
            m_rankObject.SafeSetActive(true);
            m_rankText.rectTransform.localScale = Vector3.zero;
            m_rankText.SafeText(rank);

            m_rankTween = m_rankText.rectTransform.DOScale(scale, k_tweenTime).SetEase(Ease.OutBounce).OnComplete(() =>
            {
                // Runs after the bounce finishes; the rank fills in the particle path, e.g. rank B
                // loads Prefabs/Particles/RankB, and callback runs only after that load.
                ResourceUtils.LoadAndInstantiateGameObject(string.Format(k_particlesRankPath, rank), m_rankObject.transform, rank);

                callback.SafeInvoke();
            });
        }

        public void RankBurst()
        {
            m_starBurst.SafeSetActive(true);
        }

        /// <summary>
        /// Only these six IDs have a reward item; any other ID returns without animating or calling
        /// callback, so a caller that waits on callback must pass one of them.
        /// </summary>
        public void ShowReward(string rewardID, int amount, TweenCallback callback = null)
        {
            if (rewardID == "trainingPoints")
            {
                m_trainingReward.ShowReward(amount, callback);
            }
            else if (rewardID == "potential")
            {
                m_potentialHPReward.ShowReward(amount, callback);
            }
            else if (rewardID == "credits")
            {
                m_creditsReward.ShowReward(amount, callback);
            }
            else if (rewardID == "trainingToken")
            {
                m_tokensReward.ShowReward(amount, callback);
            }
            else if (rewardID == "Suit")
            {
                m_outfitReward.ShowReward(amount, callback);
            }
            else if (rewardID == "premium")
            {
                m_premiumReward.ShowReward(amount, callback);
            }
        }

        /// <summary>
        /// Raises OnDoubleRewardRequested, which the controller subscribes to only once the offer
        /// is shown.
        /// </summary>
        public void OnDoubleRewardPressed()
        {
            OnDoubleRewardRequested.SafeInvoke();
        }
    }
}
