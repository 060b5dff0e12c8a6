// Stand-in for Unity's asset and renderer types, as state holders with no output: TextAsset, Font, Texture, Texture2D (the size of
// a loaded PNG is read from its header; anything else is Unity's 8x8 "missing image"), AudioClip, Material, Shader,
// Renderer, LineRenderer, TrailRenderer, ParticleSystem and AudioSource (playing state only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public byte[] bytes { get; internal set; }
		public override string ToString() { return text; }
	}

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public int width = 2;
		public int height = 2;
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;
		public int anisoLevel = 1;
		public float mipMapBias;
	}

	public class Texture2D : Texture
	{
		[NonSerialized] internal byte[] encoded;
		public TextureFormat format = TextureFormat.RGBA32;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }

		// Takes the size from a PNG header; other data gives Unity's 8x8 placeholder. Returns whether the data was an image.
		public bool LoadImage(byte[] data)
		{
			encoded = data;
			if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
				return true;
			}
			// JPG data, which Unity decodes, also ends up here and returns false; even a PNG gives
			// only its size here, with no pixels decoded.
			width = height = 8;
			return false;
		}
		/// <summary>
		/// Returns the bytes last given to LoadImage, or an empty array if none were given, rather
		/// than an encoding of the current pixels as Unity does.
		/// </summary>
		public byte[] EncodeToPNG() { return encoded ?? new byte[0]; }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Resize(int w, int h) { width = w; height = h; }
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class Font : Object { }

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader here; Unity returns null for a shader it can't find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Material(Shader shader) { this.shader = shader; }
		/// <summary>
		/// Copies only the shader, color, main texture and name; Unity copies every property of the
		/// source material.
		/// </summary>
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }
		internal Material() { }
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public Material material;
		public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
	}

	public class LineRenderer : Renderer
	{
		public List<Vector3> positions = new List<Vector3> { Vector3.zero, Vector3.zero };
		public float startWidth = 1f, endWidth = 1f;
		public Color startColor = Color.white, endColor = Color.white;

		public void SetVertexCount(int count)
		{
			while (positions.Count < count) positions.Add(Vector3.zero);
			if (positions.Count > count) positions.RemoveRange(count, positions.Count - count);
		}
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }
		public int positionCount { get { return positions.Count; } }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f;
		public float endWidth = 1f;
	}

	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float emissionRate = 10f;
		public Color startColor = Color.white;
		public float startLifetime = 5f;
		[NonSerialized] bool playing;
		[NonSerialized] float playedAt;

		public bool isPlaying { get { return playing && (loop || Time.time - playedAt < duration + startLifetime); } }
		/// <summary>How many times Play was called (state for the renderer's stand-in).</summary>
		[NonSerialized] public int timesPlayed;

		internal override void OnAwake() { if (playOnAwake) Play(false); }
		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			playing = true;
			playedAt = Time.time;
			timesPlayed++;
			if (withChildren) foreach (ParticleSystem ps in ChildSystems()) ps.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			playing = false;
			if (withChildren) foreach (ParticleSystem ps in ChildSystems()) ps.Stop(false);
		}
		public void Pause() { playing = false; }
		/// <summary>
		/// Unity would remove the particles or advance the system; these do nothing here.
		/// </summary>
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { }

		IEnumerable<ParticleSystem> ChildSystems()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) if (ps != this) yield return ps;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float time;
		[NonSerialized] bool playing;
		[NonSerialized] float startedAt;
		/// <summary>The clips played, in order (state for the renderer's stand-in).</summary>
		[NonSerialized] public List<AudioClip> played = new List<AudioClip>();

		public bool isPlaying
		{
			get { return playing && (loop || clip != null && Time.unscaledTime - startedAt < clip.length); }
		}
		internal override void OnAwake() { if (playOnAwake && clip != null) Play(); }
		public void Play() { playing = true; startedAt = Time.unscaledTime; played.Add(clip); }
		/// <summary>
		/// The delay is ignored and the clip starts at once, unlike Unity, which waits that many
		/// samples.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayOneShot(AudioClip c) { played.Add(c); }
		public void PlayOneShot(AudioClip c, float volumeScale) { played.Add(c); }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
	}
}
