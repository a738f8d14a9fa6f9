// Stand-in for the game's server and its device sign-in (a PlayFab-style back end): one player id per
// device, and the player's user data (key -> text) kept in a file under Application.persistentDataPath,
// so a restart finds it. It also holds the server's news messages for the player (none unless a test
// adds some). Like a network call, each request is answered on the next frame; writes are stored at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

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

		private static readonly List<Action> s_answers = new List<Action>();

		static GameServerStub()
		{
			EngineLoop.FrameTick += SendAnswers;
			EngineLoop.OnReset += s_answers.Clear;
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
			string playerID = File.ReadAllText(idFile);
			s_answers.Add(() => onSignedIn(playerID));
		}

		public static void GetUserData(string playerID, Action<Dictionary<string, string>> onReceived)
		{
			var data = ReadUserData(playerID);
			s_answers.Add(() => onReceived(data));
		}

		public static void UpdateUserData(string playerID, string key, string value)
		{
			var data = ReadUserData(playerID);
			data[key] = value;
			File.WriteAllText(DataFile(playerID), JsonSerializer.Serialize(data));
		}

		/// <summary>Hands over the unread news; the server then counts them as delivered.</summary>
		public static void FetchNews(Action<List<Message>> onFetched)
		{
			var news = new List<Message>(s_news);
			s_news.Clear();
			s_answers.Add(() => onFetched(news));
		}

		private static string Folder
		{
			get { return Path.Combine(Application.persistentDataPath, "GameServer"); }
		}

		private static string DataFile(string playerID)
		{
			return Path.Combine(Folder, playerID + ".json");
		}

		private static Dictionary<string, string> ReadUserData(string playerID)
		{
			string file = DataFile(playerID);
			return File.Exists(file)
				? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
				: new Dictionary<string, string>();
		}

		private static void SendAnswers()
		{
			var answers = s_answers.ToArray();
			s_answers.Clear();
			foreach (var answer in answers)
			{
				answer();
			}
		}
	}
}
