/*
 * Reads the game's name and share URL on the first call to Instance() and keeps them in a static
 * instance; later calls reuse it without reading the file again.
 */
using UnityEngine;

using CoreFramework.Json;

namespace CoreFramework
{
	/// <summary>
	/// The game's own details (name, share link), read once from the Resources data file
	/// "GameSettings".
	/// </summary>
	public sealed class GameSettings
	{
		public sealed class GameData
		{
			public string m_name = string.Empty;
		}

		private const string k_dataPath = "GameSettings";
		private const string k_keyName = "Name";
		private const string k_keyShareURL = "ShareURL";

		private static GameSettings s_instance = null;

		private GameData m_gameData = new GameData();
		private string m_shareURL = string.Empty;

		public static GameSettings Instance()
		{
			if (s_instance == null)
			{
				// An absent key stores null, not the empty default, since GetString gives null. A
				// missing asset throws here before s_instance is set, so the next call tries
				// again.
				var jsonData = JsonWrapper.ParseJsonFromTextAsset(Resources.Load<TextAsset>(k_dataPath)).AsDictionary();

				s_instance = new GameSettings();
				s_instance.m_gameData.m_name = jsonData.GetString(k_keyName);
				s_instance.m_shareURL = jsonData.GetString(k_keyShareURL);
			}

			return s_instance;
		}

		public GameData GetGameData()
		{
			return m_gameData;
		}

		public string GetShareURL()
		{
			return m_shareURL;
		}
	}
}
