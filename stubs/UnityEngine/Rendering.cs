// Stand-in for UnityEngine's rendering types (Renderer, Material, Shader, Texture, Texture2D,
// TextureFormat, FilterMode, Mesh, MeshFilter): inert holders of the values set on them.
// Texture2D.LoadImage reads the size from a PNG or JPEG header; a blank texture is opaque white.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB32 = 5 }

	public enum FilterMode { Point, Bilinear }

	public class Renderer : Component
	{
		Material shared;
		int ownerId;

		public bool enabled { get; set; } = true;

		// As Unity: the first get gives this renderer its own copy of the shared material (a clone
		// made by Instantiate gets its own as well).
		public Material material
		{
			get
			{
				if (ownerId != GetInstanceID()) { shared = shared == null ? new Material((Shader)null) : new Material(shared); ownerId = GetInstanceID(); }
				return shared;
			}
			set { shared = value; ownerId = 0; }
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public Shader shader;

		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }

		public Material(Material source) { shader = source.shader; name = source.name; values = new Dictionary<string, object>(source.values); }

		public Texture mainTexture { get => values.TryGetValue("_MainTex", out var t) ? (Texture)t : null; set => SetTexture("_MainTex", value); }

		public void SetFloat(string name, float value) => values[name] = value;
		public void SetColor(string name, Color value) => values[name] = value;
		public void SetVector(string name, Vector4 value) => values[name] = value;
		public void SetTexture(string name, Texture value) => values[name] = value;
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		// Takes the size from the PNG (IHDR) or JPEG (SOF) header; the pixels are left blank.
		public bool LoadImage(byte[] data)
		{
			int w = 0, h = 0;
			if (data == null) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				w = BigEndian(data, 16, 4);
				h = BigEndian(data, 20, 4);
			}
			else if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
				for (int i = 2; i + 9 < data.Length && data[i] == 0xFF;)
				{
					int m = data[i + 1];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						h = BigEndian(data, i + 5, 2);
						w = BigEndian(data, i + 7, 2);
						break;
					}
					i += 2 + BigEndian(data, i + 2, 2);
				}
			if (w <= 0 || h <= 0) return false;
			width = w;
			height = h;
			pixels = null;
			return true;
		}

		static int BigEndian(byte[] d, int at, int n)
		{
			int v = 0;
			for (int i = 0; i < n; i++) v = v << 8 | d[at + i];
			return v;
		}

		public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();

		public Color GetPixel(int x, int y)
		{
			if (pixels == null || pixels.Length < width * height || width == 0 || height == 0) return Color.white;
			x = x < 0 ? 0 : x >= width ? width - 1 : x;
			y = y < 0 ? 0 : y >= height ? height - 1 : y;
			return pixels[y * width + x];
		}

		public void Apply() { }
	}

	public class Mesh : Object { }

	public class MeshFilter : Component
	{
		Mesh instance;

		public Mesh mesh => instance ??= new Mesh();
	}
}
