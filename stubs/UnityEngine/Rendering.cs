// Stand-in for the Unity engine (UnityEngine): textures, sprites, materials, renderers, particles, audio, lights — values held, nothing drawn or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
		Mirror = 2,
		MirrorOnce = 3
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public class Texture : Object
	{
		protected int m_Width;
		protected int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
	}

	/// <summary>Keeps the bytes it was loaded from and the image size (PNG IHDR, JPEG SOF).</summary>
	public sealed class Texture2D : Texture
	{
		byte[] m_Bytes;

		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = width;
			m_Height = height;
			format = textureFormat;
			mipmapCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

		/// <summary>
		/// Each get makes a new blank 4x4 texture, and black is the same as white. Unity returns a
		/// shared built-in texture filled with that color.
		/// </summary>
		public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
		public static Texture2D blackTexture { get { return new Texture2D(4, 4); } }

		/// <summary>Keeps the bytes; reads width/height from a PNG or JPEG header. False for bytes that are no image.</summary>
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }

		/// <summary>
		/// Only the size is read and the bytes are kept, and markNonReadable is ignored. Unity
		/// decodes the image into the texture's pixels.
		/// </summary>
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (data == null || data.Length == 0) return false;
			int w, h;
			if (!ReadImageSize(data, out w, out h))
			{
				// Unity shows a small "?" texture for bytes it cannot decode.
				m_Width = 8;
				m_Height = 8;
				m_Bytes = null;
				return false;
			}
			m_Bytes = data;
			m_Width = w;
			m_Height = h;
			return true;
		}

		internal static bool ReadImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			// PNG: signature, then IHDR with big-endian width/height at 16..23
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			// JPEG: walk the segments to a SOFn marker
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte marker = d[i + 1];
					if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		/// <summary>The bytes it was loaded from, else a valid blank PNG of this size.</summary>
		public byte[] EncodeToPNG()
		{
			// A texture loaded from a PNG gives back those same bytes. Any other texture gives a
			// blank transparent PNG, while Unity encodes the current pixels.
			if (m_Bytes != null && m_Bytes.Length > 8 && m_Bytes[0] == 0x89) return m_Bytes;
			return Png.Blank(Math.Max(1, m_Width), Math.Max(1, m_Height));
		}

		/// <summary>
		/// Both overloads return PNG bytes and ignore quality, where Unity returns JPEG data.
		/// </summary>
		public byte[] EncodeToJPG() { return EncodeToPNG(); }
		public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }
		/// <summary>
		/// The array is zero-filled and sized at 4 bytes per pixel whatever the format, with no mip
		/// levels. Unity returns the actual pixel data.
		/// </summary>
		public byte[] GetRawTextureData() { return new byte[Math.Max(1, m_Width) * Math.Max(1, m_Height) * 4]; }

		/// <summary>
		/// The pixel writers here do nothing and the readers below return transparent black, so
		/// writes never show in reads or in EncodeToPNG.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height) { m_Width = width; m_Height = height; m_Bytes = null; return true; }
		public void SetPixel(int x, int y, Color color) { }
		public void SetPixels(Color[] colors) { }
		public Color GetPixel(int x, int y) { return Color.clear; }
		public Color[] GetPixels() { return new Color[m_Width * m_Height]; }
		public Color32[] GetPixels32() { return new Color32[m_Width * m_Height]; }
		public void SetPixels32(Color32[] colors) { }
	}

	/// <summary>Writes a minimal valid PNG (RGBA, all transparent).</summary>
	internal static class Png
	{
		static uint[] s_Crc;

		internal static byte[] Blank(int w, int h)
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, (uint)w);
			BigEndian(ihdr, 4, (uint)h);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				byte[] row = new byte[1 + w * 4];
				for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
			}
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4];
			BigEndian(len, 0, (uint)data.Length);
			s.Write(len, 0, 4);
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			Buffer.BlockCopy(data, 0, body, 4, data.Length);
			s.Write(body, 0, body.Length);
			byte[] crc = new byte[4];
			BigEndian(crc, 0, Crc(body));
			s.Write(crc, 0, 4);
		}

		static uint Crc(byte[] data)
		{
			if (s_Crc == null)
			{
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				s_Crc = t;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in data) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
		public static RenderTexture active { get; set; }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Vector4 border { get; private set; }

		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
		}

		/// <summary>
		/// extrude and meshType are ignored; only border is kept.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			Sprite s = Create(texture, rect, pivot, pixelsPerUnit);
			s.border = border;
			return s;
		}

		public Bounds bounds
		{
			// The center is always the origin. In Unity it moves with the pivot: a bottom-left
			// pivot puts the center at half the size.
			get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); }
		}
	}

	public enum SpriteMeshType
	{
		FullRect = 0,
		Tight = 1
	}

	public struct Bounds
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; }
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public bool Contains(Vector3 p) { Vector3 a = min, b = max; return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z; }
	}

	public sealed class Shader : Object
	{
		Shader() { }
		/// <summary>
		/// Any name, even an unknown one, gives a new Shader. Unity returns null when no shader of
		/// that name exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { return name.GetHashCode(); }
	}

	/// <summary>Holds the values set on it (SetFloat/SetColor/SetTexture), keyed by property name.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
			foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
			foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
			foreach (var kv in source.m_Vectors) m_Vectors[kv.Key] = kv.Value;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;

		/// <summary>
		/// This is true only for names already set on this material, whereas Unity asks the shader
		/// for its properties.
		/// </summary>
		public bool HasProperty(string name) { return m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name) || m_Textures.ContainsKey(name) || m_Vectors.ContainsKey(name); }

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetInt(string name, int value) { m_Floats[name] = value; }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : Color.white; }
		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }
		public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
		public Vector4 GetVector(string name) { Vector4 v; return m_Vectors.TryGetValue(name, out v) ? v : Vector4.zero; }
		public void EnableKeyword(string keyword) { }
		public void DisableKeyword(string keyword) { }
	}

	/// <summary>Renderer: material (an instance per renderer on first access, as Unity does), sharedMaterial, enabled.</summary>
	public class Renderer : Component
	{
		Material[] m_Shared = new Material[0];
		bool m_Instanced;

		public bool enabled { get; set; } = true;
		/// <summary>
		/// Only the enabled and active states are checked. In Unity, isVisible is true only while
		/// some camera sees the renderer.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }

		public Material sharedMaterial
		{
			get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
			set { m_Shared = new[] { value }; m_Instanced = false; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Shared.Clone(); }
			set { m_Shared = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = false; }
		}

		public Material material
		{
			get
			{
				if (m_Shared.Length == 0) m_Shared = new[] { new Material((Shader)null) { name = "Default-Material" } };
				Instance();
				return m_Shared[0];
			}
			set { m_Shared = new[] { value }; m_Instanced = true; }
		}

		public Material[] materials
		{
			get { Instance(); return (Material[])m_Shared.Clone(); }
			set { m_Shared = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = true; }
		}

		void Instance()
		{
			if (m_Instanced) return;
			for (int i = 0; i < m_Shared.Length; i++)
				if (m_Shared[i] != null)
				{
					Material m = new Material(m_Shared[i]);
					m.name = m_Shared[i].name + " (Instance)";
					m_Shared[i] = m;
				}
			m_Instanced = true;
		}

		/// <summary>
		/// The bounds are a unit box at the transform's position, not the extent of what is drawn
		/// as in Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}

	public class LineRenderer : Renderer
	{
		public int positionCount { get; set; }
		public void SetPosition(int index, Vector3 position) { }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public void Clear() { }
	}

	public class MeshFilter : Component
	{
	}

	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear = 0,
		StopEmitting = 1
	}

	/// <summary>Plays nothing; keeps startColor, emission.enabled and the playing state.</summary>
	public class ParticleSystem : Component
	{
		bool m_Playing;
		bool m_Paused;
		internal bool m_EmissionEnabled = true;
		internal Color m_StartColor = Color.white;
		internal float m_Duration = 5f;
		internal bool m_Loop = true;
		internal bool m_PlayOnAwake = true;

		public struct EmissionModule
		{
			internal ParticleSystem m_System;
			public bool enabled
			{
				get { return m_System != null && m_System.m_EmissionEnabled; }
				set { if (m_System != null) m_System.m_EmissionEnabled = value; }
			}
		}

		public struct MinMaxGradient
		{
			public Color color { get; set; }
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public struct MainModule
		{
			internal ParticleSystem m_System;
			public MinMaxGradient startColor
			{
				get { return new MinMaxGradient(m_System.m_StartColor); }
				set { m_System.m_StartColor = value.color; }
			}
			public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
			public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
			public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
		}

		public EmissionModule emission { get { return new EmissionModule { m_System = this }; } }
		public MainModule main { get { return new MainModule { m_System = this }; } }

		public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float duration { get { return m_Duration; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public bool isPlaying { get { return m_Playing && !m_Paused; } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !m_Playing; } }
		public bool isEmitting { get { return m_Playing && m_EmissionEnabled; } }
		public int particleCount { get { return 0; } }
		public float time { get; set; }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			m_Playing = true;
			m_Paused = false;
			if (withChildren) foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>(true)) if (p != this) { p.m_Playing = true; p.m_Paused = false; }
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			m_Playing = false;
			if (withChildren) foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>(true)) p.m_Playing = false;
		}
		public void Pause() { m_Paused = true; }
		/// <summary>
		/// withChildren is ignored, so only this system pauses; Unity also pauses the children when
		/// it is true.
		/// </summary>
		public void Pause(bool withChildren) { m_Paused = true; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { }
		public void Emit(int count) { }
		/// <summary>
		/// This turns false as soon as Stop runs, while Unity keeps returning true as long as
		/// emitted particles are still alive.
		/// </summary>
		public bool IsAlive() { return m_Playing; }
		public bool IsAlive(bool withChildren) { return m_Playing; }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	/// <summary>Plays nothing; holds clip, volume and the playing state (a clip "plays" for its length in game time).</summary>
	public class AudioSource : Behaviour
	{
		float m_StartedAt = -1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public float spatialBlend { get; set; }
		public int priority { get; set; } = 128;

		public bool isPlaying
		{
			get
			{
				if (m_StartedAt < 0f) return false;
				if (loop || clip == null) return true;
				return Time.time - m_StartedAt < clip.length;
			}
		}

		public void Play() { m_StartedAt = Time.time; }
		/// <summary>
		/// The delay is ignored and playback counts as starting now.
		/// </summary>
		public void Play(ulong delay) { m_StartedAt = Time.time; }
		public void PlayDelayed(float delay) { m_StartedAt = Time.time + delay; }
		public void Stop() { m_StartedAt = -1f; }
		/// <summary>
		/// Pause forgets the start time, so UnPause counts the clip's full length again from now
		/// instead of resuming as Unity does.
		/// </summary>
		public void Pause() { m_StartedAt = -1f; }
		public void UnPause() { m_StartedAt = Time.time; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2
	}

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
		public float speed { get; set; } = 1f;
		public void SetTrigger(string name) { m_Params[name] = true; }
		public void ResetTrigger(string name) { m_Params.Remove(name); }
		public void SetBool(string name, bool value) { m_Params[name] = value; }
		public bool GetBool(string name) { object v; return m_Params.TryGetValue(name, out v) && v is bool && (bool)v; }
		public void SetFloat(string name, float value) { m_Params[name] = value; }
		public float GetFloat(string name) { object v; return m_Params.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public void SetInteger(string name, int value) { m_Params[name] = value; }
		public int GetInteger(string name) { object v; return m_Params.TryGetValue(name, out v) && v is int ? (int)v : 0; }
		public void Play(string stateName) { }
	}
}
