/*
 * Exposes the wheel's transforms and section prefabs to SpinController and turns each
 * parameterless public call into its matching event. The controller subscribes to each event only
 * in the states that handle it, so a call at any other time gets no reaction from it.
 */
using CoreFramework;
using FrameworkOverlay;
using System;
using UnityEngine;

namespace JaldaZa
{
    public sealed class SpinView : SceneFSMView
    {
        public event Action OnCreateRewardRequested;
        public event Action OnChooseRewardRequested;
        public event Action OnSpinRequested;
        public event Action OnContinueRequested;
        public event Action OnExitRequested;

        [SerializeField]
        private RectTransform m_wheelHolder;
        [SerializeField]
        private RectTransform m_sectionsHolder;
        [SerializeField]
        private GameObject m_particles;

        /// <summary>
        /// Section prefabs keyed by currency ID. SpinController looks up each reward's ID here, so
        /// every currency on the wheel needs an entry.
        /// </summary>
        [SerializeField]
        private DictionaryStringGameObject m_sectionPrefab = new DictionaryStringGameObject();

        public RectTransform WheelHolder
        {
            get { return m_wheelHolder; }
        }

        public RectTransform SectionsHolder
        {
            get { return m_sectionsHolder; }
        }

        public DictionaryStringGameObject SectionPrefabs
        {
            get { return m_sectionPrefab; }
        }

        public void AddNewSection(RectTransform section)
        {
            // Passing false keeps the local rotation and scale that the controller set before
            // parenting.
            section.SetParent(m_sectionsHolder, false);
        }

        public void ShowParticles(bool show)
        {
            m_particles.SafeSetActive(show);
        }

        public void OnContinuePressed()
        {
            OnContinueRequested.SafeInvoke();
        }

        public void OnSpinPressed()
        {
            OnSpinRequested.SafeInvoke();
        }

        public void OnChooseReward()
        {
            OnChooseRewardRequested.SafeInvoke();
        }

        public void OnCreateRewards()
        {
            OnCreateRewardRequested.SafeInvoke();
        }

        public void OnExitScreen()
        {
            OnExitRequested.SafeInvoke();
        }
    }
}
