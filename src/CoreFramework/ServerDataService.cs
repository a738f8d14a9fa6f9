using System;
using System.Collections.Generic;

using CoreFramework.Json;

namespace CoreFramework
{
	/// <summary>
	/// The player's user data on the game's server: one JSON text per key. It is fetched whole when the
	/// connection is made and kept here; each update is written back to the server at once.
	/// </summary>
	public class ServerDataService : Service
	{
		private string m_playerID = null;
		private Dictionary<string, string> m_userData = new Dictionary<string, string>();

		public void LoadPlayerData(string playerID, Action onLoaded)
		{
			m_playerID = playerID;
			Backends.GameServerStub.GetUserData(playerID, data =>
			{
				m_userData = data;
				onLoaded.SafeInvoke();
			});
		}

		/// <summary>
		/// Gives the data saved under the key, or an empty dictionary when nothing is.
		/// </summary>
		public void RetrievePlayerUserData(string key, Action<Dictionary<string, object>> callback)
		{
			string json;
			var data = m_userData.TryGetValue(key, out json) ? JsonWrapper.Parse(json).AsDictionary() : new Dictionary<string, object>();
			callback.SafeInvoke(data);
		}

		public void UpdateUserData(string key, Dictionary<string, object> data)
		{
			string json = JsonWrapper.Serialize(data);
			m_userData[key] = json;
			Backends.GameServerStub.UpdateUserData(m_playerID, key, json);
		}
	}
}
