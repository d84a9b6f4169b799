// Stand-in for UnityEngine's rendering types (Unity 4): cameras that convert points, renderers, materials and textures that keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	// An orthographic camera looking down +z; its rotation is not taken into account.
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				// The camera tagged MainCamera, as in Unity; without one, the first active camera.
				Camera first = null;
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c && c.enabled && c.gameObject.activeInHierarchy) {
						if (c.tag == "MainCamera") return c;
						if (first == null) first = c;
					}
				// Unity returns null here when no camera is tagged MainCamera; this stub returns
				// the first active camera instead.
				return first;
			}
		}

		public float orthographicSize = 5f;
		public int cullingMask = -1;
		public RenderTexture targetTexture;

		float pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public float aspect { get { return pixelHeight > 0 ? pixelWidth / pixelHeight : 1f; } }

		/// <summary>
		/// Draws nothing, so neither targetTexture nor RenderTexture.active receives any pixels.
		/// Unity renders the camera's view here.
		/// </summary>
		public void Render() { }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3((position.x - c.x) / (2f * orthographicSize * aspect) + 0.5f,
				(position.y - c.y) / (2f * orthographicSize) + 0.5f, position.z - c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x - 0.5f) * 2f * orthographicSize * aspect,
				c.y + (position.y - 0.5f) * 2f * orthographicSize, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), new Vector3(0f, 0f, 1f));
		}
	}

	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material m_Material;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

		// As in Unity, reading material gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if ((object)m_Material == null || !ReferenceEquals(m_Material.owner, this))
				{
					m_Material = (object)m_Material != null ? new Material(m_Material) : new Material();
					m_Material.owner = this;
				}
				return m_Material;
			}
			set { m_Material = value; }
		}

		/// <summary>
		/// Only one material is kept. The getter gives a one-element array holding this renderer's
		/// own copy, and the setter keeps just the first entry. Unity keeps one material per
		/// submesh.
		/// </summary>
		public Material[] materials
		{
			get { return new Material[] { material }; }
			set { material = value != null && value.Length > 0 ? value[0] : null; }
		}

		// A unit box at the object's position, scaled by its world scale.
		public Bounds bounds
		{
			get { return new Bounds(transform.position, Physics.Abs(transform.lossyScale)); }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
		public Sprite sprite;
	}

	public class TrailRenderer : Renderer { }

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

		internal Renderer owner;

		public int renderQueue = 2000;

		internal Material() { }

		internal Material(Material source)
		{
			name = source.name + " (Instance)";
			renderQueue = source.renderQueue;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
			vectors = new Dictionary<string, Vector4>(source.vectors);
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public void SetInt(string propertyName, int value) { floats[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public void SetVector(string propertyName, Vector4 vector) { vectors[propertyName] = vector; }

		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : default(Color); }
		public float GetFloat(string propertyName) { float f; return floats.TryGetValue(propertyName, out f) ? f : 0f; }
		public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
		public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
		public Vector4 GetVector(string propertyName) { Vector4 v; return vectors.TryGetValue(propertyName, out v) ? v : default(Vector4); }
	}

	public class Shader : Object
	{
		internal Shader() { }
	}

	public class Sprite : Object
	{
		internal Sprite() { }

		/// <summary>
		/// All arguments are ignored, and the sprite carries no texture, rect or pivot, unlike
		/// Unity's.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
	}

	public class Texture : Object
	{
		internal int w;
		internal int h;

		internal Texture() { }

		public virtual int width { get { return w; } }
		public virtual int height { get { return h; } }
	}

	public enum TextureFormat
	{
		ARGB32 = 5,
	}

	public class Texture2D : Texture
	{
		// A blank placeholder, as for missing art.
		internal Texture2D() { w = 8; h = 8; }

		public Texture2D(int width, int height) { w = width; h = height; }
		/// <summary>
		/// The format and mipmap arguments are ignored; only the size is kept.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = width; h = height; }

		/// <summary>
		/// Neither ReadPixels overload copies any pixels, and Apply does nothing, so EncodeToPNG
		/// still gives a blank image afterwards. Unity reads from the active render target.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		public void Apply() { }

		// A real PNG of width x height, every pixel transparent black.
		public byte[] EncodeToPNG()
		{
			using (MemoryStream png = new MemoryStream())
			{
				png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
				byte[] header = new byte[13];
				PutInt(header, 0, w);
				PutInt(header, 4, h);
				header[8] = 8;
				header[9] = 6;
				WriteChunk(png, "IHDR", header);
				using (MemoryStream data = new MemoryStream())
				{
					using (ZLibStream z = new ZLibStream(data, CompressionLevel.Optimal, true))
					{
						byte[] row = new byte[1 + 4 * w];
						for (int y = 0; y < h; y++)
							z.Write(row, 0, row.Length);
					}
					WriteChunk(png, "IDAT", data.ToArray());
				}
				WriteChunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		static void PutInt(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] chunk = new byte[12 + data.Length];
			PutInt(chunk, 0, data.Length);
			for (int i = 0; i < 4; i++)
				chunk[4 + i] = (byte)type[i];
			Buffer.BlockCopy(data, 0, chunk, 8, data.Length);
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			PutInt(chunk, 8 + data.Length, (int)~crc);
			s.Write(chunk, 0, chunk.Length);
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth) { w = width; h = height; }
	}

	// No camera is attached: devices is empty and the texture keeps its 16x16 placeholder size.
	public class WebCamTexture : Texture
	{
		public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }

		public string deviceName = "";
		public int videoRotationAngle { get { return 0; } }
		public bool videoVerticallyMirrored { get { return false; } }
		public bool isPlaying { get; private set; }

		public WebCamTexture() { w = 16; h = 16; }
		public WebCamTexture(string deviceName) : this() { this.deviceName = deviceName ?? ""; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public struct WebCamDevice
	{
		public string name { get; internal set; }
		public bool isFrontFacing { get; internal set; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color = Color.white;
		public int fontSize;
	}

	public class Font : Object
	{
		public delegate void FontTextureRebuildCallback();

		/// <summary>
		/// Handlers added through textureRebuildCallback are stored but never invoked in this stub.
		/// Unity calls them when a font texture is rebuilt.
		/// </summary>
		FontTextureRebuildCallback rebuildCallbacks;

		public event FontTextureRebuildCallback textureRebuildCallback { add { rebuildCallbacks += value; } remove { rebuildCallbacks -= value; } }

		internal Font() { }
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public int maxParticles = 1000;
		public Color startColor = Color.white;
		public bool playOnAwake = true;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
