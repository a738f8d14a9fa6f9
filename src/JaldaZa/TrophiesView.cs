/*
 * Hosts the trophies scene's widgets and places mannequins into a fixed list of holders, filling
 * them in attach order. A map from each mannequin's object to its suit index lets a tap be turned
 * into OnSuitSelected. DestroyMannequins empties both the scene and the map, so the next attach
 * starts at the first holder again.
 */
using System;
using System.Collections.Generic;
using FrameworkOverlay;
using CoreFramework;
using UnityEngine;
using UnityEngine.Rendering;

namespace JaldaZa
{
    public sealed class TrophiesView : SceneFSMView
    {
        public event Action<int> OnSuitSelected;

        public event Action OnInitialiseRequested;

        [SerializeField]
        private NavigationItem m_leagueItem = null;

        [SerializeField]
        private LeagueItemView m_leagueItemView = null;

        [SerializeField]
        private Transform m_backgroundHolder = null;

        [SerializeField]
        private DragHandler m_draggable = null;

        [SerializeField]
        private GameObject m_completedPanel = null;

        [SerializeField]
        private List<Transform> m_mannequinHolders = new List<Transform>();

        private Dictionary<GameObject, int> m_mannequins = new Dictionary<GameObject, int>();

        public NavigationItem LeagueItem { get { return (m_leagueItem); } }
        public LeagueItemView LeagueItemView { get { return (m_leagueItemView); } }
        public Transform BackgroundHolder { get { return (m_backgroundHolder); } }
        public DragHandler Draggable { get { return (m_draggable); } }

        public void AttachMannequin(MannequinView mannequin, int suitIndex, bool allowTouch)
        {
            // The map's count is the index of the next free holder. Mannequins beyond the last
            // holder are neither parented nor tracked.
            if(m_mannequins.Count < m_mannequinHolders.Count)
            {
                mannequin.transform.SetParent(m_mannequinHolders[m_mannequins.Count], false);

                // Sorting follows world height: y 1.25 gives order -13 and y 0.5 gives -5, so
                // lower mannequins draw in front.
                mannequin.GetComponent<SortingGroup>().sortingOrder = -Mathf.CeilToInt(mannequin.transform.position.y * 10.0f);

                if (allowTouch == true)
                {
                    // Untouchable mannequins, such as silhouettes and fillers, are still tracked
                    // but never raise a tap.
                    mannequin.TouchComponent.OnTouchedUp += OnMannequinTapped;
                }

                m_mannequins.Add(mannequin.gameObject, suitIndex);
            }
        }

        public void DestroyMannequins()
        {
            foreach(var elem in m_mannequins)
            {
                Destroy(elem.Key);
            }

            m_mannequins.Clear();
        }

        public void ShowCompleted(bool show)
        {
            m_completedPanel.SafeSetActive(show);
        }

        public void OnInitialiseEvent()
        {
            OnInitialiseRequested.SafeInvoke();
        }

        private void OnMannequinTapped(TouchComponent touchComponent, Vector2 position)
        {
            // The click sound plays on every tap. The event is raised only for a mannequin present
            // in the map.
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

            if (m_mannequins.ContainsKey(touchComponent.gameObject))
            {
                OnSuitSelected.SafeInvoke(m_mannequins[touchComponent.gameObject]);
            }
        }
    }
}
