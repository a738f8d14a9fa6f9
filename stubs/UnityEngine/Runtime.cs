// Stands in for Unity's runtime services: Time, Application, Debug, Input/KeyCode, Screen, Resources and
// TextAsset. Time advances only through EngineLoop.Step; Input answers what Input.SetKey set.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		static float s_timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = Math.Max(0f, value); } }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * s_timeScale;
			time += deltaTime;
			unscaledTime += dt;
		}

		internal static void Reset()
		{
			s_timeScale = 1f;
			deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
			frameCount = 0;
		}
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		/// <summary>The last URL given to OpenURL (for hosts and tests).</summary>
		public static string LastOpenedURL { get; set; }

		/// <summary>
		/// A fixed value here; Unity returns the version set in the player settings.
		/// </summary>
		public static string version { get { return "1.0"; } }
		/// <summary>
		/// Both paths are folders under UNITY_DATA_PATH, or under the system temp folder if it is
		/// unset, and are created on first read. Unity gives a platform-specific folder.
		/// </summary>
		public static string persistentDataPath { get { return DataFolder("persistent"); } }
		public static string temporaryCachePath { get { return DataFolder("cache"); } }

		static string DataFolder(string sub)
		{
			string root = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
			if (string.IsNullOrEmpty(root)) root = Path.Combine(Path.GetTempPath(), "JaldaZa");
			string path = Path.Combine(root, sub);
			Directory.CreateDirectory(path);
			return path;
		}

		public static void OpenURL(string url)
		{
			// Nothing is opened in this stub: the URL is only stored and logged.
			LastOpenedURL = url;
			Debug.Log("Application.OpenURL: " + url);
		}

		internal static void Log(LogType type, string message)
		{
			(type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? message : type + ": " + message);
			// The stack trace passed to listeners is always empty here, unlike Unity.
			logMessageReceived?.Invoke(message, "", type);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Application.Log(LogType.Log, Str(message)); }
		public static void LogWarning(object message) { Application.Log(LogType.Warning, Str(message)); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Application.Log(LogType.Error, Str(message)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Application.Log(LogType.Exception, exception.ToString()); }
		static string Str(object o) { return o == null ? "Null" : o.ToString(); }
	}

	public enum KeyCode { Escape = 27, UpArrow = 273, DownArrow = 274 }

	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_down = new HashSet<KeyCode>(), s_nextDown = new HashSet<KeyCode>();

		/// <summary>Host/test input: holds or releases a key; GetKeyDown reports the press on the next frame.</summary>
		public static void SetKey(KeyCode key, bool held)
		{
			if (held && s_held.Add(key)) s_nextDown.Add(key);
			if (!held) s_held.Remove(key);
		}

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }

		internal static void BeginFrame()
		{
			s_down = s_nextDown;
			s_nextDown = new HashSet<KeyCode>();
		}

		internal static void Reset() { s_held.Clear(); s_down.Clear(); s_nextDown.Clear(); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1080 by 1920, whatever the window; Unity reports the real screen size.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes); } }
		public override string ToString() { return text; }
	}

	/// <summary>TextAssets come from files under the output's Resources/ folder; every other asset is a placeholder.</summary>
	public static class Resources
	{
		static readonly Dictionary<(Type, string), Object> s_cache = new Dictionary<(Type, string), Object>();
		static readonly HashSet<string> s_missing = new HashSet<string>();
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
			{
				string file = FindFile(path);
				if (file != null) return ReadText(file);
				if (systemTypeInstance == typeof(TextAsset)) return null;
			}
			if (s_cache.TryGetValue((systemTypeInstance, path), out Object cached)) return cached;
			if (s_missing.Contains(path)) return null;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Object o;
			if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject)) o = EngineLoop.PlaceholderObject(name, false, true);
			else if (typeof(Component).IsAssignableFrom(systemTypeInstance)) o = EngineLoop.PlaceholderObject(name, false, true).GetComponent(systemTypeInstance);
			else o = Placeholder(systemTypeInstance, name);
			return s_cache[(systemTypeInstance, path)] = o;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var list = new List<T>();
			string dir = Path.Combine(Root, path);
			// LoadAll reads only text files. For any other type it gives an empty array, where
			// Unity returns the matching assets in the folder.
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
			{
				var files = new List<string>(Directory.GetFiles(dir));
				files.Sort(StringComparer.Ordinal);
				foreach (string f in files)
					if (!f.EndsWith(".meta")) list.Add((T)(Object)ReadText(f));
			}
			return list.ToArray();
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(Root, path);
			string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			var files = new List<string>(Directory.GetFiles(dir, name + "*"));
			files.Sort(StringComparer.Ordinal);
			return files.Find(f => !f.EndsWith(".meta") && (f == full || Path.GetFileNameWithoutExtension(f) == name));
		}

		static TextAsset ReadText(string file)
		{
			return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
		}

		// Blank assets: a 100x100 sprite at 100 pixels per unit, one second of silence, a blank material.
		internal static Object Placeholder(Type type, string name)
		{
			Object o;
			if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f), 100f);
			else if (type == typeof(AudioClip)) o = AudioClip.Create(name, 44100, 1, 44100, false);
			else if (type == typeof(Material)) o = new Material(Shader.Find("Standard"));
			else if (type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D(100, 100);
			else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) o = ScriptableObject.CreateInstance(type);
			else if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) o = (Object)Activator.CreateInstance(type);
			else return null;
			o.name = name;
			return o;
		}

		/// <summary>Host call: the build has no asset at this path, so Load gives null (until EngineLoop.Reset).</summary>
		public static void SetMissing(string path) { s_missing.Add(path); }

		internal static void Reset() { s_cache.Clear(); s_missing.Clear(); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute {}
	public abstract class PropertyAttribute : Attribute {}
	public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) {} }
	public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() {} }
	/// <summary>
	/// min and max are dropped here; Unity's RangeAttribute keeps them as fields.
	/// </summary>
	public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) {} }
	public sealed class ExecuteInEditMode : Attribute {}
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName, int order) {} }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
