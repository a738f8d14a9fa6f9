using System;
using System.Collections.Generic;

using UnityEngine;

using CoreFramework.Json;

namespace CoreFramework
{
	/// <summary>
	/// Base of the game's tuning settings: reads the settings data file from Resources once the
	/// services exist, hands it to LoadSettings, then raises OnSettingsLoaded.
	/// </summary>
	public abstract class SettingsService : Service
	{
		private const string k_settingsPath = "Settings";

		public event Action OnSettingsLoaded;

		public override void OnCompleteInitialisation()
		{
			var jsonData = JsonWrapper.ParseJsonFromTextAsset(Resources.Load<TextAsset>(k_settingsPath)).AsDictionary();

			LoadSettings(jsonData);

			OnSettingsLoaded.SafeInvoke();
		}

		protected virtual void LoadSettings(Dictionary<string, object> jsonData)
		{
		}
	}
}
