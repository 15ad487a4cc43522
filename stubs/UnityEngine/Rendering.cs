// Stand-in for the Unity engine: renderers (state and world bounds), meshes, materials, shaders, textures (pixels in memory), sprites, fonts, text meshes, particles.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material _material;
		public bool enabled { get; set; } = true;
		public int sortingOrder;

		public Material sharedMaterial { get { return _material; } set { _material = value; } }

		// As in Unity, the first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (_material == null || _material.Owner != this)
					_material = new Material(_material) { Owner = this };
				return _material;
			}
			set { _material = value; }
		}

		public Bounds bounds => WorldBounds();

		internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

		internal Bounds Through(Bounds local)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			Bounds b = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(local.center + Vector3.Scale(local.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
			return b;
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Bounds WorldBounds()
		{
			MeshFilter f = GetComponent<MeshFilter>();
			return f != null && f.sharedMesh != null ? Through(f.sharedMesh.bounds) : base.WorldBounds();
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
		// The skinned mesh follows its bones: its bounds enclose them.
		internal override Bounds WorldBounds() => bones.Length > 0 ? Bounds.Enclosing(Array.ConvertAll(bones, b => b.position)) : base.WorldBounds();
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		internal override Bounds WorldBounds() => sprite != null ? Through(sprite.bounds) : base.WorldBounds();
	}

	public class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[0];
		public float startWidth = 1, endWidth = 1;
		public bool useWorldSpace = true;

		public int positionCount { get { return _positions.Length; } set { Array.Resize(ref _positions, value); } }
		public void SetVertexCount(int count) => positionCount = count;
		public void SetPosition(int index, Vector3 position) => _positions[index] = position;
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

		internal override Bounds WorldBounds()
		{
			if (_positions.Length == 0)
				return base.WorldBounds();
			Bounds b = Bounds.Enclosing(_positions);
			return useWorldSpace ? b : Through(b);
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { set { sharedMesh = value; } }
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		int[] _triangles = new int[0];
		public Bounds bounds;

		/// <summary>
		/// Bounds are recalculated here when vertices are assigned and not when triangles are,
		/// whereas Unity recalculates them on triangle assignment.
		/// </summary>
		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }

		public void RecalculateBounds() { bounds = Bounds.Enclosing(_vertices); }
	}

	public class Material : Object
	{
		internal Renderer Owner;
		readonly Dictionary<string, object> _properties;
		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader?.name ?? "Default-Material";
			_properties = new Dictionary<string, object>();
		}

		public Material(Material source) : this(source?.shader)
		{
			if (source == null)
				return;
			name = source.name;
			_properties = new Dictionary<string, object>(source._properties);
		}

		T Get<T>(string name, T fallback) => _properties.TryGetValue(name, out object v) ? (T)v : fallback;

		/// <summary>
		/// This is true only for properties set on this material, whereas Unity asks the shader
		/// whether it declares the property.
		/// </summary>
		public bool HasProperty(string name) => _properties.ContainsKey(name);
		public void SetColor(string name, Color value) => _properties[name] = value;
		public Color GetColor(string name) => Get(name, Color.white);
		public void SetFloat(string name, float value) => _properties[name] = value;
		public float GetFloat(string name) => Get(name, 0f);
		public void SetInt(string name, int value) => SetFloat(name, value);
		public int GetInt(string name) => (int)GetFloat(name);
		public void SetTextureOffset(string name, Vector2 value) => _properties[name + "_Offset"] = value;
		public Vector2 GetTextureOffset(string name) => Get(name + "_Offset", Vector2.zero);

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
	}

	public class Shader : Object
	{
		Shader() { }
		/// <summary>
		/// This always returns a shader with the given name, while Unity returns null for a shader
		/// it cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

	public class Texture : Object
	{
		internal Color[] Pixels = new Color[0];
		public int width { get; private set; }
		public int height { get; private set; }

		internal void Resize(int w, int h)
		{
			width = w;
			height = h;
			Pixels = new Color[w * h];
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth) { Resize(width, height); }

		internal void Clear(Color c) => Array.Fill(Pixels, c);
	}

	public class Texture2D : Texture
	{
		const int Magic = 0x54474F4F;

		public Texture2D(int width, int height) { Resize(width, height); }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) { Resize(width, height); }

		public void SetPixel(int x, int y, Color c)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
				Pixels[y * width + x] = c;
		}

		// Copies from RenderTexture.active; without one it reads the screen, where nothing is drawn (black).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y;
					bool inside = from != null && sx >= 0 && sy >= 0 && sx < from.width && sy < from.height;
					SetPixel(destX + x, destY + y, inside ? from.Pixels[sy * from.width + sx] : Color.black);
				}
		}

		// The stand-in's own image encoding: magic, width, height, then RGBA bytes (JPG keeps no alpha).
		public byte[] EncodeToJPG()
		{
			var s = new MemoryStream();
			var w = new BinaryWriter(s);
			w.Write(Magic);
			w.Write(width);
			w.Write(height);
			foreach (Color c in Pixels)
				w.Write(new[] { ToByte(c.r), ToByte(c.g), ToByte(c.b), (byte)255 });
			return s.ToArray();
		}

		static byte ToByte(float f) => (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255);

		/// <summary>
		/// Only data written by EncodeToJPG loads here; Unity decodes PNG and JPG files. Loaded
		/// alpha is always 1, since encoding writes 255.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 12 || BitConverter.ToInt32(data, 0) != Magic)
				return false;
			int w = BitConverter.ToInt32(data, 4), h = BitConverter.ToInt32(data, 8);
			if (w < 0 || h < 0 || data.Length != 12 + 4L * w * h)
				return false;
			Resize(w, h);
			for (int i = 0; i < Pixels.Length; i++)
				Pixels[i] = new Color(data[12 + i * 4] / 255f, data[13 + i * 4] / 255f, data[14 + i * 4] / 255f, data[15 + i * 4] / 255f);
			return true;
		}
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		Sprite() { }

		// pivot is relative to the rect (0..1), as in Unity.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
			new Sprite { rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };

		public Bounds bounds => new Bounds(new Vector3(rect.width / 2 - pivot.x, rect.height / 2 - pivot.y) / pixelsPerUnit, new Vector3(rect.width, rect.height) / pixelsPerUnit);
	}

	public class Font : Object { }

	public class TextMesh : Component
	{
		public string text;
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public float startSpeed = 5;
		public bool isPlaying { get; private set; }
		public int particleCount { get; private set; }

		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Clear() => particleCount = 0;
		/// <summary>
		/// Particles only accumulate: none die over time and Play emits none, unlike Unity. The
		/// count drops only on Clear.
		/// </summary>
		public void Emit(int count) => particleCount += count;
	}
}
