// Stand-in for the game's server and its device sign-in (a PlayFab-style back end): one player id per
// device, and the player's user data (key -> text) kept in a file under Application.persistentDataPath,
// so a restart finds it. It also holds the server's news messages for the player (none unless a test
// adds some).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Backends
{
	public static class GameServerStub
	{
		public class Message
		{
			public string m_title;
			public string m_body;
			public int m_amount;
		}

		/// <summary>The player's unread news, as the server would send it.</summary>
		public static readonly List<Message> s_news = new List<Message>();

		/// <summary>Hands over the unread news; the server then counts them as delivered.</summary>
		public static void FetchNews(Action<List<Message>> onFetched)
		{
			var news = new List<Message>(s_news);
			s_news.Clear();
			onFetched(news);
		}

		private static string Folder
		{
			get { return Path.Combine(UnityEngine.Application.persistentDataPath, "GameServer"); }
		}

		/// <summary>Signs this device in and answers its player id, the same on every start.</summary>
		public static void SignInWithDevice(Action<string> onSignedIn)
		{
			Directory.CreateDirectory(Folder);
			string idFile = Path.Combine(Folder, "device.id");
			if (!File.Exists(idFile))
			{
				File.WriteAllText(idFile, Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant());
			}
			onSignedIn(File.ReadAllText(idFile));
		}

		public static void GetUserData(string playerID, Action<Dictionary<string, string>> onReceived)
		{
			string file = DataFile(playerID);
			onReceived(File.Exists(file)
				? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
				: new Dictionary<string, string>());
		}

		public static void UpdateUserData(string playerID, string key, string value)
		{
			Dictionary<string, string> data = null;
			GetUserData(playerID, received => data = received);
			data[key] = value;
			Directory.CreateDirectory(Folder);
			File.WriteAllText(DataFile(playerID), JsonSerializer.Serialize(data));
		}

		private static string DataFile(string playerID)
		{
			return Path.Combine(Folder, playerID + ".json");
		}
	}
}
