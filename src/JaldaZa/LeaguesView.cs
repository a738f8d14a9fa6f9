/*
 * Holds the league item views shown in the scrolling list and snaps the scroll to a league by its
 * ID.
 */
using DG.Tweening;
using CoreFramework;
using FrameworkOverlay;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JaldaZa
{
   public sealed class LeaguesView : SceneFSMView
   {
      [SerializeField]
      RectTransform  m_leaguesHolder   = null;
      
      [SerializeField]
      ScrollSnap     m_scroll          = null;

      List<GameObject> m_leagueObjects = new List<GameObject>();

      public void AddLeagueItem(LeagueItemView itemView)
      {
         // Passing false keeps the item's local layout values instead of preserving its world
         // position under the new parent.
         itemView.transform.SetParent(m_leaguesHolder, false);
         m_leagueObjects.Add(itemView.gameObject);
      }
      
      public void FocusOnLeague(string leagueID)
      {
         m_scroll.RequestSnap(leagueID);
      }
   }
}
