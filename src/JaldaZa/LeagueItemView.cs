/*
 * Displays one league card: the localised name, a background sprite loaded from Resources by
 * league id, and a row of progress markers with one LeagueProgressView per fight. Initialise
 * builds the markers from LeagueService and then disables the button. A caller that wants the card
 * to be pressable must call EnableTouch afterwards. OnLeaguePressed raises OnLeagueSelected, which
 * LeagueItemController forwards.
 */
namespace JaldaZa
{
    using System;
    using System.Collections.Generic;
    using CoreFramework;
    using FrameworkOverlay;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public sealed class LeagueItemView : SceneFSMView
    {
        private const string k_iconPath = "Images/{0}";
        private const string k_stateComplete = "complete";
        private const string k_stateActive = "active";

        public event Action OnLeagueSelected;

        [SerializeField]
        private TextMeshProUGUI m_leagueName;

        [SerializeField]
        private Button m_button;

        [SerializeField]
        private Image m_background;

        [SerializeField]
        private Image m_darkened;

        [SerializeField]
        private Transform m_progressHolder;

        [SerializeField]
        private GameObject m_progressItemPrefab;

        private List<LeagueProgressView> m_progressItems = new List<LeagueProgressView>();

        public void Initialise(LeagueData leagueData, bool autoProgress = true)
        {
            m_leagueName.SafeText(LocalisationExtension.LocaliseGame(leagueData.m_id));

            // For league id League00 the path is Images/League00. The same sprite also goes on the
            // darkened overlay when one is assigned.
            Sprite sprite = Resources.Load<Sprite>(string.Format(k_iconPath, leagueData.m_id));
            m_background.sprite = sprite;
            if (m_darkened != null) m_darkened.sprite = sprite;

            // Old markers are cleared even when autoProgress is false, so a reused card never
            // keeps a previous league's row.
            ClearProgress();
            if (autoProgress && m_progressHolder != null)
            {
                LeagueService leagueManager = GlobalDirector.Service<LeagueService>();
                SetProgress(leagueManager.GetLeagueFightsProgress(leagueData), leagueManager.GetLeagueFightsAmount(leagueData));
            }

            DisableTouch();
        }

        public void DisableTouch()
        {
            if (m_button != null)
            {
                m_button.interactable = false;
            }
        }

        public void EnableTouch()
        {
            if (m_button != null)
            {
                m_button.interactable = true;
            }
        }

        public void OnLeaguePressed()
        {
            OnLeagueSelected.SafeInvoke();
        }
        
        /// <summary>
        /// Out-of-range indices are ignored, so calling these before SetProgress, or past the
        /// total, does nothing.
        /// </summary>
        public void SetCompleted(int index)
        {
            if (0 <= index && index < m_progressItems.Count)
            {
                m_progressItems[index].Complete();
            }
        }

        public void SetActive(int index)
        {
            if (0 <= index && index < m_progressItems.Count)
            {
                m_progressItems[index].ShowActive();
            }
        }

        /// <summary>
        /// Rebuilds the row: every index below progress shows as completed, and the first index at
        /// or after it shows as active. With progress 2 and total 5, markers 0 and 1 are completed,
        /// marker 2 is active, and 3 and 4 keep the prefab's default look. With progress 5 and
        /// total 5, no marker is active. Nothing is created when the holder is unassigned.
        /// </summary>
        public void SetProgress(int progress, int total)
        {
            ClearProgress();

            if (m_progressHolder != null)
            {
                bool firstUncompleted = true;
                for (int index = 0; index < total; ++index)
                {
                    GameObject go = GameObject.Instantiate(m_progressItemPrefab, m_progressHolder);
                    LeagueProgressView view = go.GetComponent<LeagueProgressView>();
                    m_progressItems.Add(view);

                    if (index < progress)
                    {
                        view.ShowCompleted();
                    }
                    else if (firstUncompleted)
                    {
                        view.ShowActive();
                        firstUncompleted = false;
                    }
                }
            }
        }

        private void ClearProgress()
        {
            foreach (LeagueProgressView progressItem in m_progressItems)
            {
                GameObject.Destroy(progressItem.gameObject);
            }
            m_progressItems.Clear();
        }
    }
}
