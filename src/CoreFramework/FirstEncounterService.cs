using System.Collections.Generic;

using CoreFramework.Json;

namespace CoreFramework
{
	/// <summary>
	/// Counts how many times the player has met each event (tutorial popups and the like). The counts
	/// are loaded once connected and saved with the player's data on every change.
	/// </summary>
	public class FirstEncounterService : Service
	{
		private const string k_keyEncounters = "FirstEncounters";

		private Dictionary<string, int> m_encounters = new Dictionary<string, int>();

		public override void OnCompleteInitialisation()
		{
			GlobalDirector.Service<ConnectionService>().CallWhenConnected(() =>
				GlobalDirector.Service<ServerDataService>().RetrievePlayerUserData(k_keyEncounters, data =>
					m_encounters = data.AsDictionary<string, int>()));
		}

		public bool IsEncountered(string eventID)
		{
			return GetNumberOfTimesEcountered(eventID) > 0;
		}

		public int GetNumberOfTimesEcountered(string eventID)
		{
			int count;
			m_encounters.TryGetValue(eventID, out count);
			return count;
		}

		public void SetEncountered(string eventID)
		{
			m_encounters[eventID] = GetNumberOfTimesEcountered(eventID) + 1;
			Save();
		}

		public void RemoveEncounter(string eventID)
		{
			m_encounters.Remove(eventID);
			Save();
		}

		public void ClearEncounters()
		{
			m_encounters.Clear();
			Save();
		}

		private void Save()
		{
			var data = new JsonDictionary();
			foreach (var encounter in m_encounters)
			{
				data.Add(encounter.Key, encounter.Value);
			}
			GlobalDirector.Service<ServerDataService>().UpdateUserData(k_keyEncounters, data);
		}
	}
}
