// Stands in for Unity's rendering, physics and audio types: Camera, Canvas, CanvasGroup, Renderer,
// SpriteRenderer, Sprite, Material, Shader, Texture2D (+ ImageConversion.EncodeToPNG), Rigidbody, 2D colliders,
// AudioSource and AudioClip. Nothing renders, simulates or plays; values are held as set.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public int pixelHeight { get { return Screen.height; } }

		/// <summary>The first active camera; a placeholder orthographic camera when there is none.</summary>
		public static Camera main
		{
			get
			{
				// No tag is checked, and a new camera is created when none is enabled; Unity picks
				// the enabled camera tagged MainCamera and returns null when there is none.
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled) return c;
				return new GameObject("Main Camera").AddComponent<Camera>();
			}
		}
	}

	public class Canvas : Behaviour
	{
		public float scaleFactor { get; set; } = 1f;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}

	public class Renderer : Component
	{
		Material m_material;
		public int sortingOrder { get; set; }
		public Material material { get { return m_material ?? (m_material = new Material(Shader.Find("Standard"))); } set { m_material = value; } }
	}

	public class SpriteRenderer : Renderer
	{
		Sprite m_sprite;
		public Sprite sprite { get { return m_sprite; } set { m_sprite = value; if (value != null) size = value.rect.size / value.pixelsPerUnit; } }
		public Color color { get; set; } = Color.white;
		public Vector2 size { get; set; } = Vector2.one;
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Texture2D texture { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();

		/// <summary>Always a blank shader of that name.</summary>
		public static Shader Find(string name) { return new Shader { name = name }; }

		/// <summary>A stable id per property name for the life of the process.</summary>
		public static int PropertyToID(string name)
		{
			lock (s_ids)
			{
				if (!s_ids.TryGetValue(name, out int id)) s_ids[name] = id = s_ids.Count + 1;
				return id;
			}
		}
	}

	public class Material : Object
	{
		Dictionary<int, float> m_floats = new Dictionary<int, float>();

		public Material(Shader shader) { name = shader?.name ?? ""; }

		internal override void ResetClone()
		{
			base.ResetClone();
			m_floats = new Dictionary<int, float>(m_floats);
		}

		public void SetFloat(int nameID, float value) { m_floats[nameID] = value; }
		public float GetFloat(int nameID) { return m_floats.TryGetValue(nameID, out float v) ? v : 0f; }
		/// <summary>
		/// The texture is dropped, where Unity stores it on the material.
		/// </summary>
		public void SetTexture(string name, Texture value) {}
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		internal Color[] m_pixels;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) {}
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
		}

		internal Color[] Pixels { get { return m_pixels ?? (m_pixels = new Color[width * height]); } }

		public Color GetPixel(int x, int y) { return Pixels[y * width + x]; }

		/// <summary>Reads a blank (opaque black) screen into the texture at (destX, destY).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					if (destX + x < width && destY + y < height)
						Pixels[(destY + y) * width + destX + x] = Color.black;
		}

		public void Apply() {}
	}

	public static class ImageConversion
	{
		/// <summary>A PNG (8-bit RGB or RGBA, one zlib IDAT) of the texture's pixels.</summary>
		public static byte[] EncodeToPNG(this Texture2D tex)
		{
			bool alpha = tex.format != TextureFormat.RGB24;
			var raw = new MemoryStream();
			for (int y = tex.height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < tex.width; x++)
				{
					Color c = tex.GetPixel(x, y);
					raw.WriteByte(Byte(c.r)); raw.WriteByte(Byte(c.g)); raw.WriteByte(Byte(c.b));
					if (alpha) raw.WriteByte(Byte(c.a));
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);

			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			BigEndian(ihdr, 0, (uint)tex.width); BigEndian(ihdr, 4, (uint)tex.height);
			ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte Byte(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }
		static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			BigEndian(head, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head);
			s.Write(data);
			var crcData = new byte[4 + data.Length];
			Array.Copy(head, 4, crcData, 0, 4);
			Array.Copy(data, 0, crcData, 4, data.Length);
			var crc = new byte[4];
			BigEndian(crc, 0, Crc32.Compute(crcData));
			s.Write(crc);
		}
	}

	internal static class Crc32
	{
		static readonly uint[] k_table = Table();

		static uint[] Table()
		{
			var t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				t[n] = c;
			}
			return t;
		}

		internal static uint Compute(byte[] data)
		{
			uint c = 0xFFFFFFFFu;
			foreach (byte b in data) c = k_table[(c ^ b) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFFu;
		}
	}

	public enum ForceMode { Acceleration = 5 }

	public class Rigidbody : Component
	{
		Vector3 m_angularVelocity;
		public float maxAngularVelocity { get; set; } = 7f;
		public Vector3 angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = Vector3.ClampMagnitude(value, maxAngularVelocity); } }

		/// <summary>Torque in local axes, applied as an acceleration (scaled by Time.deltaTime).</summary>
		public void AddRelativeTorque(Vector3 torque, ForceMode mode)
		{
			// The mode argument is ignored, and the change lands on angularVelocity at once,
			// scaled by Time.deltaTime; Unity applies torque in its next physics step.
			angularVelocity = m_angularVelocity + transform.TransformDirection(torque) * Time.deltaTime;
		}
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
	}

	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			// The frequency and stream arguments are dropped.
			return new AudioClip { name = name, samples = lengthSamples, channels = channels };
		}

		private float[] m_data = new float[0];

		/// <summary>Reads what SetData wrote, interleaved by channel; silence elsewhere.</summary>
		public bool GetData(float[] data, int offsetSamples)
		{
			Array.Clear(data, 0, data.Length);
			int start = offsetSamples * channels;
			for (int i = 0; i < data.Length && start + i < m_data.Length; i++)
			{
				data[i] = m_data[start + i];
			}
			return true;
		}

		public bool SetData(float[] data, int offsetSamples)
		{
			int start = offsetSamples * channels;
			if (m_data.Length < start + data.Length)
			{
				Array.Resize(ref m_data, start + data.Length);
			}
			Array.Copy(data, 0, m_data, start, data.Length);
			return true;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public int timeSamples { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying is never set back to false here, where Unity clears it when a clip that does
		/// not loop ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		/// <summary>
		/// The clip is ignored, where Unity plays it once alongside the current clip.
		/// </summary>
		public void PlayOneShot(AudioClip clip) {}
	}
}

namespace UnityEngine.Rendering
{
	public class SortingGroup : Behaviour
	{
		public int sortingOrder { get; set; }
	}
}
