/*
 * Runs the reward wheel scene as a state machine with Intro, Idle, Spin, Reward and End states;
 * each state hooks the view events it needs on enter and unhooks them on exit. Rewards come from
 * SpinLocalDirector's static list, and their count sets each section's angle. When the view asks,
 * a coroutine creates the sections one by one and then fires Next. A spin request fires Spin; the
 * view later asks for a result, which is picked at random and tweened into place, and the Reward
 * state deposits it.
 */
using CoreFramework;
using DG.Tweening;
using FrameworkOverlay;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JaldaZa
{
    public sealed class SpinController : SceneFSMController
    {
        //fsm const
        private const string k_actionNext = "Next";
        private const string k_actionSpin = "Spin";

        private const string k_stateIntro = "Intro";
        private const string k_stateIdle = "Idle";
        private const string k_stateSpin = "Spin";
        private const string k_stateReward = "Reward";
        private const string k_stateEnd = "End";

        private SpinView m_view;
        private BankService m_bankService;

        private Tweener m_spinTweener;
        private Coroutine m_coroutine;

        private int m_rewardIndex = 0;
        private float m_sectionAngle = 0f;
        private List<SpinSectionView> m_spinSections = new List<SpinSectionView>();
        private List<CurrencyItem> m_rewards = new List<CurrencyItem>();
        /// <summary>
        /// Overwritten in the constructor by the number of rewards.
        /// </summary>
        private int m_sectionAmount = 8;

        public SpinController(LocalDirector localDirector, SpinView view) : base(localDirector, view)
        {
            m_view = view;

            m_bankService = GlobalDirector.Service<BankService>();

            // Keeps the list reference even though SpinLocalDirector sets the static to null right
            // after this constructor returns.
            m_rewards = SpinLocalDirector.s_rewards;

            m_sectionAmount = m_rewards.Count;
            // With eight rewards, each section spans 360 / 8 = 45 degrees.
            m_sectionAngle = 360f / m_sectionAmount;

            // With 45 degrees this gives |sin(22.5 degrees)|*0.5, about 0.19.
            float sectionSpace = Mathf.Abs(Mathf.Sin(m_sectionAngle * 0.5f * Mathf.Deg2Rad) * 0.5f);
            // Centres the sections holder horizontally and stretches it from the middle to the
            // top. At 45 degrees its x anchors run from about 0.31 to 0.69.
            m_view.SectionsHolder.anchorMin = new Vector3(0.5f - sectionSpace, 0.5f);
            m_view.SectionsHolder.anchorMax = new Vector3(0.5f + sectionSpace, 1f);

            m_fsm.RegisterStateCallback(k_stateIntro, EnterStateIntro);
            m_fsm.RegisterStateCallback(k_stateIdle, EnterStateIdle, null, ExitStateIdle);
            m_fsm.RegisterStateCallback(k_stateSpin, EnterStateSpin, null, ExitStateSpin);
            m_fsm.RegisterStateCallback(k_stateReward, EnterStateReward, null, ExitStateReward);
            m_fsm.RegisterStateCallback(k_stateEnd, EnterStateEnd);
            m_fsm.ExecuteAction(k_actionNext);
        }

        public override void OnDispose()
        {
            // Stops the tween and the section coroutine so neither keeps running after the scene
            // is disposed.
            m_spinTweener.Stop(false);
            m_coroutine.Stop();
            base.OnDispose();
        }

        private void EnterStateIntro()
        {
            m_view.OnCreateRewardRequested += OnCreateRewardRequested;
        }

        private void OnCreateRewardRequested()
        {
            // Unsubscribed at once so the sections are created only one time, even if the view
            // raises the event again.
            m_view.OnCreateRewardRequested -= OnCreateRewardRequested;
            m_coroutine = GlobalDirector.ExecuteCoroutine(StaggerCreateRewards(() =>
            {
                m_fsm.ExecuteAction(k_actionNext);
            }));
        }

        private IEnumerator StaggerCreateRewards(System.Action callback)
        {
            for (int i = 0; i < m_rewards.Count; i++)
            {
                CurrencyItem reward = m_rewards[i];

                // The section prefab is chosen by the reward's currency ID. Section i is turned by
                // i times the section angle, starts at scale zero and grows to full size over 0.4
                // seconds.
                var newSectionObject = UnityEngine.Object.Instantiate(m_view.SectionPrefabs[reward.m_currencyID]);
                var sectionTransform = newSectionObject.GetComponent<RectTransform>();
                sectionTransform.localScale = Vector3.zero;
                sectionTransform.Rotate(Vector3.back, m_sectionAngle * i);
                sectionTransform.DOScale(1f, 0.4f).SetEase(Ease.OutBack);
                m_audioService.PlaySFX(AudioIdentifiers.k_sfxAppear);
                m_view.AddNewSection(sectionTransform);

                var sectionView = newSectionObject.GetComponent<SpinSectionView>();
                sectionView.SetRewardText("+" + reward.m_value);
                sectionView.SetIconText(reward.m_currencyID.GetCurrencyIcon());

                m_spinSections.Add(sectionView);

                // Sections appear 0.1 seconds apart, and the callback runs after the last one.
                yield return new WaitForSeconds(0.1f);
            }

            callback.SafeInvoke();
        }

        private void EnterStateIdle()
        {
            RegisterBackButton(OnSpinRequested);
            m_view.OnSpinRequested += OnSpinRequested;
        }

        private void OnSpinRequested()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            m_fsm.ExecuteAction(k_actionSpin);
        }

        private void ExitStateIdle()
        {
            UnregisterBackButton(OnSpinRequested);
            m_view.OnSpinRequested -= OnSpinRequested;
        }

        private void EnterStateSpin()
        {
            m_view.OnChooseRewardRequested += OnChooseRewardRequested;
        }

        private void OnChooseRewardRequested()
        {
            // Random.Range with ints excludes the upper bound, so the index runs from 0 to Count -
            // 1.
            m_rewardIndex = Random.Range(0, m_rewards.Count);
            // Turns the wheel to the chosen index times the section angle over one second, taking
            // the shortest path. For example, index 3 of 8 gives 135 degrees.
            m_spinTweener = m_view.WheelHolder.DOLocalRotate(Vector3.forward * m_sectionAngle * m_rewardIndex, 1f, RotateMode.Fast);
        }

        private void ExitStateSpin()
        {
            m_view.OnChooseRewardRequested -= OnChooseRewardRequested;
        }

        private void EnterStateReward()
        {
            RegisterBackButton(OnContinueRequested);
            m_view.OnContinueRequested += OnContinueRequested;

            var reward = m_rewards[m_rewardIndex];

            // Zero-value sections grant nothing and show no particles.
            if (reward.m_value > 0)
            {
                m_view.ShowParticles(true);
                m_bankService.Deposit(reward);
                RewardsUtils.ShowRewarded(reward, m_view.transform);
            }
        }

        private void OnContinueRequested()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            m_fsm.ExecuteAction(k_actionNext);
        }

        private void ExitStateReward()
        {
            UnregisterBackButton(OnContinueRequested);
            m_view.OnContinueRequested -= OnContinueRequested;
            m_view.ShowParticles(false);
        }

        private void EnterStateEnd()
        {
            // Both the back button and the view's exit event lead to the base class's back
            // handling.
            RegisterBackButton(OnBackButtonRequest);
            m_view.OnExitRequested += OnBackButtonRequest;
        }
    }
}
