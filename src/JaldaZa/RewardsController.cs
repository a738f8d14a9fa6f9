/*
 * Drives the rewards screen after a training session or a fight. StartRewarding stores the
 * optional training result and starts a small state machine. Its Initialising state picks the
 * training path (rank reveal, then rewards) or the fight path (rewards only). A coroutine reveals
 * the rewards one by one, waiting on each view animation, may offer to double one currency through
 * a rewarded ad, and finally shows the next button and enables back. Leaving may first show an
 * interstitial, depending on a static flag on RewardsLocalDirector.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

using CoreFramework;
using FrameworkOverlay;

namespace JaldaZa
{
    public sealed class RewardsController : SceneController
    {
        private const float         k_timeMod                       = 1f;

        /// <summary>
        /// Only these two transitions are declared, and both leave Initialising, so each run takes
        /// one reward path and stays in it.
        /// </summary>
        private class RewardsControllerFSM : FSMData
        {
            public enum Action
            {
                RewardTrain,
                RewardFight,
            }

            public enum State
            {
                Initialising,
                RewardingTraining,
                RewardingFighting
            }

            public RewardsControllerFSM()
            {
                AddTransitionInfo<Action, State>(Action.RewardTrain, State.Initialising, State.RewardingTraining);
                AddTransitionInfo<Action, State>(Action.RewardFight, State.Initialising, State.RewardingFighting);
            }
        }

        private FSM<RewardsControllerFSM>           m_fsm                           = null;

        private RewardsView                         m_view                          = null;

        private GameProgressService                 m_gameProgressService           = null;
        private MetricsService                      m_metricsService                = null;
        private BankService                         m_bankService                   = null;
        private AdService                           m_adService                     = null;

        private CharacterModel                      m_characterModel                = null;
        private RewardsContainer                    m_rewards                       = null;
        private TrainRewardModel                    m_trainingModel                 = null;
        /// <summary>
        /// The currency offered for doubling, chosen once in the constructor; its value is the base
        /// amount granted again if the ad is watched.
        /// </summary>
        private CurrencyItem                        m_doubleCurrency                = null;

        /// <summary>
        /// Target scale of the rank text for each rank, e.g. A+ grows to 1.5 and E to 0.9; a rank
        /// missing here makes the lookup in RevealScore throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, float>           k_rankScales                    = new Dictionary<string, float>()
        {
            {"A+", 1.5f },
            {"A", 1.25f },
            {"B", 1f },
            {"C", 1f },
            {"D", 1f },
            {"E", 0.9f },
            {"F", 0.9f },
        };

        private Coroutine                           m_coroutine                     = null;

        public RewardsController(LocalDirector localDirector, RewardsView view, RewardsContainer rewards, string characterID) : base(localDirector, view)
        {
            m_view = view;
            m_rewards = rewards;

            m_gameProgressService = GlobalDirector.Service<GameProgressService>();
            m_metricsService = GlobalDirector.Service<MetricsService>();
            m_bankService = GlobalDirector.Service<BankService>();
            m_adService = GlobalDirector.Service<AdService>();

            m_audioService.PlayMusicFade(AudioIdentifiers.k_musicMenu);

            m_characterModel = m_gameProgressService.GetCharacter(characterID);

            // Training points are offered only when some were earned and the character is not
            // maxed out; otherwise credits are offered even when their amount is zero, e.g. 0
            // training points and 50 credits gives credits 50. StaggerRevealRewards then skips an
            // offer of zero.
            int trainingRewards = m_rewards.GetCurrencyAmount("trainingPoints");
            if (trainingRewards > 0 && !m_characterModel.IsMaxedOut())
            {
                m_doubleCurrency = new CurrencyItem("trainingPoints", trainingRewards);
            }
            else
            {
                int creditRewards = m_rewards.GetCurrencyAmount("credits");
                m_doubleCurrency = new CurrencyItem("credits", creditRewards);
            }

            // Each state is bound to the method that runs on entering it; nothing runs until
            // StartRewarding calls Start.
            m_fsm = new FSM<RewardsControllerFSM>();
            m_fsm.AddStateBinding(RewardsControllerFSM.State.Initialising, StartInitialisingState);
            m_fsm.AddStateBinding(RewardsControllerFSM.State.RewardingTraining, StartRewardTrainState);
            m_fsm.AddStateBinding(RewardsControllerFSM.State.RewardingFighting, StartRewardFightState);
        }

        protected override void OnBackButtonRequest()
        {
            // The flag is cleared right after the ad is requested, so a second back press asks for
            // no other interstitial unless the flag is set again; the scene exit waits for the
            // ad's completion callback.
            if (RewardsLocalDirector.s_showInterstitial)
            {
                m_adService.ShowInterstitial(() => 
                {
                    base.OnBackButtonRequest();
                });

                RewardsLocalDirector.s_showInterstitial = false;
            }
            else
            {
                base.OnBackButtonRequest();
            }
        }

        /// <summary>
        /// trainModel may be null, which makes StartInitialisingState choose the fight path.
        /// </summary>
        public void StartRewarding(TrainRewardModel trainModel)
        {
            m_trainingModel = trainModel;

            m_fsm.Start(RewardsControllerFSM.State.Initialising);
        }

        public override void Update()
        {
            m_fsm.Update();
        }

        /// <summary>
        /// Stops the reveal coroutine so it cannot drive the view after disposal, then lets the
        /// base class remove the back handler.
        /// </summary>
        public override void OnDispose()
        {
            m_coroutine.Stop();

            base.OnDispose();
        }

        private void StartInitialisingState()
        {
            if (m_trainingModel != null)
            {
                m_fsm.ExecuteAction(RewardsControllerFSM.Action.RewardTrain);
            }
            else
            {
                m_fsm.ExecuteAction(RewardsControllerFSM.Action.RewardFight);
            }
        }

        private void OnDoubleRewardRequested()
        {
            m_adService.ShowRewardedAd((watched) =>
            {
                if (watched)
                {
                    m_view.HideDoubleRewards();

                    // The shown total adds the doubled portion to the base value. For training
                    // points, the value IncreaseCurrentHP returns also goes into pending HP and is
                    // saved, e.g. base 20 returning 20 shows 40. For credits the base is deposited
                    // again and marked pending, e.g. 50 shows 100.
                    int totalAmount = m_doubleCurrency.m_value;

                    if (m_doubleCurrency.m_currencyID == "trainingPoints")
                    {
                        int incrementing = m_characterModel.IncreaseCurrentHP(m_doubleCurrency.m_value);
                        m_characterModel.m_pendingHP += incrementing;
                        m_gameProgressService.RequestSave();
                        totalAmount += incrementing;
                    }
                    else
                    {
                        m_bankService.Deposit(m_doubleCurrency);
                        m_bankService.AddPending(m_doubleCurrency);
                        totalAmount += m_doubleCurrency.m_value;
                    }

                    m_metricsService.LogEvent(MetricsIdentifiers.k_doubleReward, m_doubleCurrency.m_currencyID);

                    // A watched rewarded ad also stops the interstitial on leaving.
                    RewardsLocalDirector.s_showInterstitial = false;

                    m_audioService.PlaySFX(AudioIdentifiers.k_sfxRewardReveal);
                    m_view.ShowReward(m_doubleCurrency.m_currencyID, totalAmount);
                }
            });
        }

        private void StartRewardTrainState()
        {
            m_view.SetStateTraining();
            // Back navigation is enabled only after the rank and all rewards have finished
            // revealing.
            RevealScore(() =>
            {
                RevealRewards(() => 
                {
                    RegisterBackButton();
                });
            });
        }

        private void StartRewardFightState()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_sfxStarburst);
            m_view.SetStateFighting();
            RevealRewards(() =>
            {
                RegisterBackButton();
            });
        }

        private void RevealRewards(Action callback)
        {
            m_coroutine = GlobalDirector.ExecuteCoroutine(StaggerRevealRewards(callback));
        }

        private void RevealScore(Action callback)
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_sfxAppear);
            // The rank grows to its table scale, and a rank containing A then plays the star burst
            // before callback runs, e.g. A+ at 1.5 with a burst, B at 1.0 without.
            m_view.SetRank(m_trainingModel.m_rank, k_rankScales[m_trainingModel.m_rank], () =>
            {
                if (m_trainingModel.IsTopRank())
                {
                    m_audioService.PlaySFX(AudioIdentifiers.k_sfxStarburst);
                    m_view.RankBurst();
                }

                callback.SafeInvoke();
            });
        }

        private IEnumerator StaggerRevealRewards(Action callback)
        {
            var rewardIDs = new List<string>()
            {
                "trainingPoints",
                "potential",
                "Suit",
                "credits",
            };

            // Rewards appear in this fixed order. An ID whose amount is zero or less is skipped
            // without waiting; for each one shown, the loop yields every frame until the view's
            // completion callback sets finished.
            foreach(string rewardID in rewardIDs)
            {
                bool finished = false;
                int amount = m_rewards.GetCurrencyAmount(rewardID);
                if (amount > 0)
                {
                    m_audioService.PlaySFX(AudioIdentifiers.k_sfxRewardReveal);
                    m_view.ShowReward(rewardID, amount, () => 
                    {
                        finished = true;
                    });

                    while(!finished)
                    {
                        yield return null;
                    }
                }
            }

            // The double offer appears only with a positive amount and a rewarded ad ready, framed
            // by one-second pauses; the view event is subscribed only here, so the button does
            // nothing before the offer is shown.
            if (m_doubleCurrency != null && m_doubleCurrency.m_value > 0 && m_adService.AreRewardedAdsReady())
            {
                yield return new WaitForSeconds(k_timeMod);

                m_view.OnDoubleRewardRequested += OnDoubleRewardRequested;
                m_view.ShowDoubleRewards(m_doubleCurrency.m_currencyID);

                yield return new WaitForSeconds(k_timeMod);
            }

            // With k_timeMod at 1, the next button appears 3 seconds after the last reward when
            // the offer was shown, or 1 second otherwise.
            yield return new WaitForSeconds(k_timeMod);

            m_view.ShowNext();

            callback.SafeInvoke();
        }
    }
}
