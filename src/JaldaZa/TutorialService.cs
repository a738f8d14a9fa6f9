/*
 * Decides whether tutorial and first-encounter popups should be queued, and reports back through
 * callbacks. Tutorial popups from TryTutorialPopup are shown only while the tutorial flag is unset
 * and the event has not been encountered yet; first-encounter popups skip the tutorial check. For
 * both, the event is marked encountered only when the popup is dismissed, and the callback then
 * gets true. If nothing is shown, the callback gets false at once. The fight-icon popups instead
 * mark the event as soon as they are queued and take no callback.
 */
namespace JaldaZa
{
	using CoreFramework;
	using FrameworkOverlay;
	using UnityEngine;
	using System;

	public sealed class TutorialService : Service
    {
        private FirstEncounterService m_firstEncounterService;
        private PopupService m_popupService;
        private GameProgressService m_gameProgressService;

		public TutorialService()
		{
		}

        /// <summary>
        /// The other services are resolved here rather than in the constructor, so they stay null
        /// until initialisation completes.
        /// </summary>
        public override void OnCompleteInitialisation()
        {
            m_firstEncounterService = GlobalDirector.Service<FirstEncounterService>();
            m_popupService = GlobalDirector.Service<PopupService>();
            m_gameProgressService = GlobalDirector.Service<GameProgressService>();
        }

        public bool IsTutorialComplete()
        {
            return m_gameProgressService.TutorialDone;
        }

		#region Specific tutorials

        public void ShowGameStarted(Action<bool> callback)
        {
            TryTutorialPopup(FirstEncountersIdentifiers.k_gameStarted, callback);
        }

        public void ShowCharacterDetails(Action callback)
        {
            TryTutorialPopup(FirstEncountersIdentifiers.k_characterDetails, callback);
        }

        /// <summary>
        /// Returns the queued popup, or null when the tutorial is done or this event was already
        /// seen.
        /// </summary>
        public PopupView ShowFirstTraining()
        {
            return TryTutorialPopup(FirstEncountersIdentifiers.k_firstTraining);
        }

        public PopupView ShowCustomiseOutfit()
        {
            return ShowFirstEncounterPopup(FirstEncountersIdentifiers.k_changeOutfit);
        }

        public PopupView ShowFullConfidence()
        {
            return TryTutorialPopup(FirstEncountersIdentifiers.k_fullConfidence);
        }

		public void ShowMenuTutorial(Action callback)
        {
			ShowFirstEncounterPopup(FirstEncountersIdentifiers.k_menu, callback);
        }

        public void ShowFight(Action<bool> callback)
        {
            ShowFirstEncounterPopup(FirstEncountersIdentifiers.k_fight, callback);
        }

		public void ShowNewSuit(Action<bool> callback)
        {
			ShowFirstEncounterPopup(FirstEncountersIdentifiers.k_newSuit, callback);
        }

        public PopupView ShowFightIconWin()
        {
            PopupView popup = null;

            string eventID = FirstEncountersIdentifiers.k_fightIconWin;
            // Marking the event before queueing means the popup is not shown again even if it is
            // never dismissed.
            if (!m_firstEncounterService.IsEncountered(eventID))
            {
                m_firstEncounterService.SetEncountered(eventID);
                popup = m_popupService.QueuePopup(eventID, true);
            }

            return popup;
        }

        public PopupView ShowFightIconLose()
        {
            PopupView popup = null;

            string eventID = FirstEncountersIdentifiers.k_fightIconLose;
            if (!m_firstEncounterService.IsEncountered(eventID))
            {
                m_firstEncounterService.SetEncountered(eventID);
                popup = m_popupService.QueuePopup(eventID, true);
            }

            return popup;
        }

        public void ShowMakeover()
        {
            ShowFirstEncounterPopup(FirstEncountersIdentifiers.k_makeover);
        }

        #endregion

        #region Generic

        /// <summary>
        /// Queues the popup with no encounter or tutorial check; the callback runs when the popup
        /// is dismissed.
        /// </summary>
        public PopupView ShowTutorialPopup(string eventID, Action callback = null)
        {
            PopupView popup = m_popupService.QueuePopup(eventID, true);
            popup.OnPopupDismissed += delegate(PopupView view)
            {
                callback.SafeInvoke();
            };

            return popup;
        }

        /// <summary>
        /// Returns a popup if shown, null if not.
        /// </summary>
        private PopupView ShowFirstEncounterPopup(string eventID, Action<bool> callback)
        {
            PopupView popup = null;
            // If eventID was already encountered, the callback runs synchronously with false,
            // before this method returns null.
            if (!m_firstEncounterService.IsEncountered(eventID))
            {
                popup = ShowTutorialPopup(eventID, delegate() {
                    m_firstEncounterService.SetEncountered(eventID);
                    callback.SafeInvoke(true);
                });
            }
            else
            {
                callback.SafeInvoke(false);
            }

            return popup;
        }

        /// <summary>
        /// Returns a popup if shown, null if not.
        /// </summary>
        private PopupView ShowFirstEncounterPopup(string eventID, Action callback = null)
        {
            // Adapts a plain Action to the bool form. The shown flag is dropped, so the callback
            // also runs immediately when the popup is skipped.
            return ShowFirstEncounterPopup(eventID, delegate(bool shown) {
                callback.SafeInvoke();
            });
        }

        private PopupView TryTutorialPopup(string eventID, Action<bool> callback)
        {
            PopupView popup = null;
            // A finished tutorial suppresses the popup without marking the event encountered, so
            // no encounter state changes.
            if (!IsTutorialComplete())
            {
                popup = ShowFirstEncounterPopup(eventID, callback);
            }
            else
            {
                callback.SafeInvoke(false);
            }

            return popup;
        }

        private PopupView TryTutorialPopup(string eventID, Action callback = null)
        {
            return TryTutorialPopup(eventID, delegate(bool shown) {
                callback.SafeInvoke();
            });
        }

        #endregion
    }
}
