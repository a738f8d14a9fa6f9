/*
 * Drives one entry in a training list through a string-keyed state machine. On creation it moves
 * to Idle if the training service reports the training unlocked, and to Locked otherwise. In Idle
 * a tap asks to start the training, while in Locked a tap opens a paid-unlock popup. A successful
 * spend or CheckUnlock moves it to Unlocking, which records the unlock with the service. Each
 * state attaches its own tap handler on entry and removes it on exit, so taps never reach the
 * handler of a state that was left.
 */
using CoreFramework;
using FrameworkOverlay;
using System;
using UnityEngine;

namespace JaldaZa
{
    public sealed class TrainingItemController : FSMController
    {
        const string k_stateLoad = "Load";
        const string k_stateIdle = "Idle";
        const string k_stateUnlocking = "Unlocking";
        const string k_stateLocked = "Locked";
        const string k_actionLoad = "Load";
        const string k_actionIdle = "Idle";
        const string k_actionLock = "Lock";
        const string k_actionUnlock = "Unlock";

        AudioService m_audioService;
        GameTransactionService m_transactionService;
        MetricsService m_metricsService;
        TrainingService m_trainingService;
        TrainingFactory m_trainingFactory;

        TrainingItemView m_trainingItemView;
        TrainingData m_trainingData;

        public event Action<string> OnTrainingRequested;

        public TrainingItemView TrainingItemView { get { return m_trainingItemView; } }
        public TrainingData TrainingData { get { return m_trainingData; } }

        public TrainingItemController(LocalDirector localDirector, TrainingItemView view, TrainingData trainingData) : base(localDirector, view)
        {
            m_trainingItemView = view;
            m_trainingData = trainingData;

            m_audioService = GlobalDirector.Service<AudioService>();
            m_trainingFactory = localDirector.GetFactory<TrainingFactory>();
            m_transactionService = GlobalDirector.Service<GameTransactionService>();
            m_trainingService = GlobalDirector.Service<TrainingService>();
            m_metricsService = GlobalDirector.Service<MetricsService>();

            m_fsm.RegisterStateCallback(k_stateLoad, EnterStateLoad);
            m_fsm.RegisterStateCallback(k_stateIdle, EnterStateIdle, null, ExitStateIdle);
            m_fsm.RegisterStateCallback(k_stateLocked, EnterStateLock, null, ExitStateLock);
            m_fsm.RegisterStateCallback(k_stateUnlocking, EnterStateUnlocking);
            // This runs in the constructor, so the item is already Idle or Locked by the time the
            // factory returns it.
            m_fsm.ExecuteAction(k_actionLoad);
        }

        /// <summary>
        /// Unlocks for free when the training is still locked but the service now reports it
        /// available, and returns true only in that case. For an item that is already unlocked, it
        /// does nothing and returns false.
        /// </summary>
        public bool CheckUnlock()
        {
            bool unlocked = false;
            if (!m_trainingService.IsTrainingUnlocked(m_trainingData) && m_trainingService.IsTrainingAvailable(m_trainingData))
            {
                unlocked = true;
                m_fsm.ExecuteAction(k_actionUnlock);
            }
            return unlocked;
        }

        void EnterStateLoad()
        {
            if (m_trainingService.IsTrainingUnlocked(m_trainingData))
            {
                m_fsm.ExecuteAction(k_actionIdle);
                return;
            }

            m_fsm.ExecuteAction(k_actionLock);
        }

        void EnterStateIdle()
        {
            m_trainingItemView.OnSelected += OnTrainingSelected;
            // Idle shows the cost of one training session, while Locked shows the unlock cost
            // instead.
            m_trainingItemView.SetTrainCost(m_trainingData.m_trainCost.GetLocalisedCost());
        }

        void OnTrainingSelected()
        {
            OnTrainingRequested.SafeInvoke(m_trainingData.m_id);
        }

        void ExitStateIdle()
        {
            m_trainingItemView.OnSelected -= OnTrainingSelected;
        }

        void EnterStateLock()
        {
            m_trainingItemView.OnSelected += OnUnlockRequested;

            string costText = string.Empty;
            // An unlock cost of 0 or less shows empty text instead of a price.
            if (m_trainingData.m_unlockCost.m_value > 0)
            {
                costText = m_trainingData.m_unlockCost.GetLocalisedCost();
            }

            m_trainingItemView.SetTrainCost(costText);
        }

        void OnUnlockRequested()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

            PopupYesNoView popupYesNo = m_trainingFactory.ShowTrainingPanel(PopupIdentifiers.k_popupTrainingTeaser, m_trainingData.m_id) as PopupYesNoView;
            popupYesNo.SetHeaderText("UnlockTrainingHeader".LocaliseGame());
            // The body text is formatted with the localised league name, which comes from the Easy
            // entry, and the unlock cost.
            popupYesNo.SetBodyText("UnlockTrainingBody".LocaliseGame(m_trainingData.m_league.LocaliseGame(), m_trainingData.m_unlockCost.GetLocalisedCost()));
            // Nothing is spent until the popup is confirmed. The state changes only if TryToSpend
            // reports success, and only after the sink event has been logged.
            popupYesNo.OnPopupConfirmed += () =>
            {
                m_transactionService.TryToSpend(new TransactionData()
                {
                    m_currencyID = m_trainingData.m_unlockCost.m_currencyID,
                    m_amount = m_trainingData.m_unlockCost.m_value
                }, (bool confirmed) =>
                {
                    if (confirmed)
                    {
                        m_metricsService.LogSinkEvent(m_trainingData.m_unlockCost.m_currencyID, m_trainingData.m_unlockCost.m_value, MetricsIdentifiers.k_unlock, m_trainingData.m_id);
                        m_fsm.ExecuteAction(k_actionUnlock);
                    }
                });

            };
        }

        void ExitStateLock()
        {
            // Removing the handler on exit stops the unlock popup from opening once the item has
            // left Locked.
            m_trainingItemView.OnSelected -= OnUnlockRequested;
        }

        void EnterStateUnlocking()
        {
            // Records the unlock in the training service. This state attaches no tap handler of
            // its own.
            m_trainingService.UnlockTraining(m_trainingData.m_id);
        }
    }
}
