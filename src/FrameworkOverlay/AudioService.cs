using System.IO;
using System.Text;
using UnityEngine;
using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
	/// <summary>
	/// Music and sound effects by AudioIdentifiers id, from the Resources clips "Audio/{id}". The
	/// sources sit on the service's own object, which survives scene loads. The mute flags are
	/// the player's settings, kept in a file so a restart finds them.
	/// </summary>
	public class AudioService : Service
	{
		private const string k_clipPath = "Audio/{0}";
		private const string k_settingsFile = "AudioSettings.json";
		private const string k_keyMusicMuted = "musicMuted";
		private const string k_keySFXMuted = "sfxMuted";
		private const float k_fadeDuration = 1f;

		private AudioSource m_musicSource = null;
		private AudioSource m_sfxSource = null;

		private float m_musicVolume = 1f;
		private float m_fadeTime = k_fadeDuration;

		private bool m_musicMuted = false;
		private bool m_sfxMuted = false;

		public AudioSource Music
		{
			get
			{
				return m_musicSource;
			}
		}

		public bool MusicMuted
		{
			get
			{
				return m_musicMuted;
			}
		}

		public bool SFXMuted
		{
			get
			{
				return m_sfxMuted;
			}
		}

		/// <summary>
		/// The ids last asked for, whether muted or not.
		/// </summary>
		public string LastMusicID { get; private set; }
		public string LastSFXID { get; private set; }

		public override void OnCompleteInitialisation()
		{
			var audioObject = new GameObject("Audio");
			Object.DontDestroyOnLoad(audioObject);
			m_musicSource = audioObject.AddComponent<AudioSource>();
			m_sfxSource = audioObject.AddComponent<AudioSource>();

			string path = FileSystem.GetAbsolutePath(k_settingsFile, FileSystem.Location.Persistent);
			if (File.Exists(path))
			{
				var settings = JsonWrapper.Parse(File.ReadAllText(path)).AsDictionary();
				m_musicMuted = settings.GetBool(k_keyMusicMuted);
				m_sfxMuted = settings.GetBool(k_keySFXMuted);
			}
			m_musicSource.mute = m_musicMuted;
			m_sfxSource.mute = m_sfxMuted;
		}

		public override void ServiceUpdate()
		{
			// A fade in runs on real time, so a paused game still hears it.
			if (m_fadeTime < k_fadeDuration)
			{
				m_fadeTime += Time.unscaledDeltaTime;
				m_musicSource.volume = m_musicVolume * Mathf.Clamp01(m_fadeTime / k_fadeDuration);
			}
		}

		/// <summary>
		/// Music already playing goes on undisturbed.
		/// </summary>
		public void PlayMusic(string musicID, bool loop)
		{
			if (StartMusic(musicID, loop))
			{
				m_fadeTime = k_fadeDuration;
				m_musicSource.volume = m_musicVolume;
			}
		}

		public void PlayMusicFade(string musicID)
		{
			if (StartMusic(musicID, true))
			{
				m_fadeTime = 0f;
				m_musicSource.volume = 0f;
			}
		}

		public void SetMusicVolume(float volume)
		{
			m_musicVolume = volume;
			if (m_fadeTime >= k_fadeDuration)
			{
				m_musicSource.volume = volume;
			}
		}

		public void PlaySFX(string soundID)
		{
			LastSFXID = soundID;
			m_sfxSource.PlayOneShot(LoadClip(soundID));
		}

		public void SetMusicMuted(bool muted)
		{
			m_musicMuted = muted;
			m_musicSource.mute = muted;
			SaveSettings();
		}

		public void SetSFXMuted(bool muted)
		{
			m_sfxMuted = muted;
			m_sfxSource.mute = muted;
			SaveSettings();
		}

		private bool StartMusic(string musicID, bool loop)
		{
			bool start = !(m_musicSource.isPlaying && LastMusicID == musicID);
			LastMusicID = musicID;
			if (start)
			{
				m_musicSource.clip = LoadClip(musicID);
				m_musicSource.loop = loop;
				m_musicSource.Play();
			}
			return start;
		}

		private AudioClip LoadClip(string soundID)
		{
			return Resources.Load<AudioClip>(string.Format(k_clipPath, soundID));
		}

		private void SaveSettings()
		{
			var settings = new JsonDictionary()
			{
				{ k_keyMusicMuted, m_musicMuted },
				{ k_keySFXMuted, m_sfxMuted }
			};
			FileSystem.WriteBinaryFileAsync(Encoding.UTF8.GetBytes(JsonWrapper.Serialize(settings)), k_settingsFile, FileSystem.Location.Persistent, null);
		}
	}
}
