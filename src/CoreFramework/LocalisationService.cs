using System;
using System.Collections.Generic;
using UnityEngine;
using CoreFramework.Json;

namespace CoreFramework
{
	/// <summary>
	/// The text of one language, read from the Resources file "Localisation/{language}": an object
	/// of categories ("Game", "Framework"), each mapping a key to its text, or to a list of
	/// variants for keys read with GetRandomGameText. A key with no text comes back as the key.
	/// </summary>
	public class LocalisationService : Service
	{
		public const string k_categoryGame = "Game";
		public const string k_categoryFramework = "Framework";

		private const string k_languagePath = "Localisation/{0}";
		private const string k_defaultLanguage = "English";

		public event Action OnLanguageChanged = null;

		public bool m_loaded = false;

		private Dictionary<string, object> m_texts = new Dictionary<string, object>();

		public override void OnCompleteInitialisation()
		{
			LoadLanguage(k_defaultLanguage);
		}

		public void LoadLanguage(string language)
		{
			TextAsset asset = Resources.Load<TextAsset>(string.Format(k_languagePath, language));
			m_texts = JsonWrapper.ParseJsonFromTextAsset(asset).AsDictionary();
			m_loaded = true;

			OnLanguageChanged.SafeInvoke();
		}

		public string GetGameText(string key)
		{
			return GetText(k_categoryGame, key);
		}

		public string GetFrameworkText(string key)
		{
			return GetText(k_categoryFramework, key);
		}

		/// <summary>
		/// One of the key's variants, picked at random; a key with a single text gives that text.
		/// </summary>
		public string GetRandomGameText(string key)
		{
			object entry = GetEntry(k_categoryGame, key);
			List<object> variants = entry as List<object>;
			if (variants != null)
			{
				entry = variants.Count > 0 ? variants[UnityEngine.Random.Range(0, variants.Count)] : null;
			}
			return entry != null ? entry.AsString() : key;
		}

		public string GetText(string category, string key)
		{
			object entry = GetEntry(category, key);
			List<object> variants = entry as List<object>;
			if (variants != null)
			{
				entry = variants.Count > 0 ? variants[0] : null;
			}
			return entry != null ? entry.AsString() : key;
		}

		private object GetEntry(string category, string key)
		{
			object texts = null;
			object entry = null;
			if (key != null && m_texts.TryGetValue(category, out texts))
			{
				texts.AsDictionary().TryGetValue(key, out entry);
			}
			return entry;
		}
	}
}
