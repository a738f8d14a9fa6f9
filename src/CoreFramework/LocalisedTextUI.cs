/*
 * Keeps one TextMeshPro label in step with LocalisationService. Once GlobalDirector reports ready,
 * it subscribes to language changes and fills the text at once if the service has already loaded;
 * it unsubscribes on destroy. Initialise replaces the key, category and format arguments, so later
 * language changes reuse them.
 */
using TMPro;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// A text showing the localised text of a key, set again whenever the language changes.
	/// </summary>
	public class LocalisedTextUI : MonoBehaviour
	{
		[SerializeField] protected string m_category = LocalisationService.k_categoryFramework;
		[SerializeField] protected string m_textKey = string.Empty;
		[SerializeField] private TextMeshProUGUI m_text = null;

		private object[] m_args = new object[0];

		private LocalisationService m_localisationService = null;

		private void Awake()
		{
			GlobalDirector.CallWhenReady(OnDirectorReady);
		}

		protected void OnDestroy()
		{
			if (m_localisationService != null)
			{
				m_localisationService.OnLanguageChanged -= OnLanguageChanged;
			}
		}

		public void Initialise(string category, string key, params object[] args)
		{
			m_category = category;
			m_textKey = key;
			m_args = args;

			SetText(key.Localise(category, args));
		}

		public void SetText(string text)
		{
			m_text.SafeText(text);
		}

		protected virtual void OnDirectorReady()
		{
			m_localisationService = GlobalDirector.Service<LocalisationService>();
			m_localisationService.OnLanguageChanged += OnLanguageChanged;

			if (m_localisationService.m_loaded)
			{
				OnLanguageChanged();
			}
		}

		protected virtual void OnLanguageChanged()
		{
			// An empty key leaves the current text alone, so text set only through SetText
			// survives a language change.
			if (m_textKey != string.Empty)
			{
				SetText(m_textKey.Localise(m_category, m_args));
			}
		}
	}
}
