using System;
using System.Collections.Generic;
using UnityEngine;
using FrameworkOverlay;

namespace CoreFramework
{
	/// <summary>
	/// Creates popups from their prefabs, Resources "Popups/{id}", and shows them one at a time:
	/// a queued popup is returned at once and shown when the popups before it are dismissed.
	/// Popups live under the service's own object, which survives scene loads.
	/// </summary>
	public class PopupService : Service
	{
		private const string k_popupPath = "Popups/{0}";

		/// <summary>
		/// The view on each popup prefab; any other id is a yes/no popup.
		/// </summary>
		private static readonly Dictionary<string, Func<GameObject, PopupView>> k_popupViews = new Dictionary<string, Func<GameObject, PopupView>>()
		{
			{ PopupIdentifiers.k_popupGameConnecting, popup => popup.GetComponent<PopupConnecting>() },
			{ PopupIdentifiers.k_popupSkipTime, popup => popup.GetComponent<PopupMultiChoiceView>() }
		};

		private GameObject m_popupHolder = null;

		private PopupView m_currentPopup = null;
		private string m_currentPopupID = null;
		private List<KeyValuePair<string, PopupView>> m_queue = new List<KeyValuePair<string, PopupView>>();

		public PopupView CurrentPopup
		{
			get
			{
				return m_currentPopup;
			}
		}

		public string CurrentPopupID
		{
			get
			{
				return m_currentPopupID;
			}
		}

		/// <summary>
		/// The ids of the popups waiting behind the current one, in the order they will show.
		/// </summary>
		public List<string> QueuedPopupIDs
		{
			get
			{
				return m_queue.ConvertAll(entry => entry.Key);
			}
		}

		public override void OnCompleteInitialisation()
		{
			m_popupHolder = new GameObject("Popups");
			UnityEngine.Object.DontDestroyOnLoad(m_popupHolder);
		}

		/// <summary>
		/// The flag is passed by some callers and changes nothing here.
		/// </summary>
		public PopupView QueuePopup(string popupID, bool flag = false)
		{
			PopupView popup = CreatePopup(popupID);
			m_queue.Add(new KeyValuePair<string, PopupView>(popupID, popup));
			ShowNextPopup();
			return popup;
		}

		/// <summary>
		/// Shown before every other waiting popup, once the current one is dismissed.
		/// </summary>
		public PopupView QueuePriorityPopup(string popupID)
		{
			PopupView popup = CreatePopup(popupID);
			m_queue.Insert(0, new KeyValuePair<string, PopupView>(popupID, popup));
			ShowNextPopup();
			return popup;
		}

		private PopupView CreatePopup(string popupID)
		{
			GameObject prefab = Resources.Load<GameObject>(string.Format(k_popupPath, popupID));
			GameObject popupObject = UnityEngine.Object.Instantiate(prefab, m_popupHolder.transform);
			popupObject.name = popupID;
			popupObject.SetActive(false);

			Func<GameObject, PopupView> getView = null;
			PopupView popup = k_popupViews.TryGetValue(popupID, out getView) ? getView(popupObject) : popupObject.GetComponent<PopupYesNoView>();
			popup.OnPopupDismissed += OnPopupDismissed;
			return popup;
		}

		private void ShowNextPopup()
		{
			if (m_currentPopup == null && m_queue.Count > 0)
			{
				m_currentPopupID = m_queue[0].Key;
				m_currentPopup = m_queue[0].Value;
				m_queue.RemoveAt(0);

				m_currentPopup.gameObject.SetActive(true);
			}
		}

		private void OnPopupDismissed(PopupView popup)
		{
			popup.OnPopupDismissed -= OnPopupDismissed;
			UnityEngine.Object.Destroy(popup.gameObject);

			if (popup == m_currentPopup)
			{
				m_currentPopup = null;
				m_currentPopupID = null;
				ShowNextPopup();
			}
			else
			{
				m_queue.RemoveAll(entry => entry.Value == popup);
			}
		}
	}
}
