// Stand-in for the Unity engine (UnityEngine): renderers, materials, textures, meshes, cameras, text meshes
// and particles. Nothing is drawn; each keeps the values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { ARGB32 = 5 }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum RenderTextureFormat { ARGB32, Depth }

	/// <summary>Draws its GameObject; its material is a blank placeholder until one is set.</summary>
	public class Renderer : Component
	{
		private Material mat;
		private bool instanced;

		public bool enabled { get; set; } = true;

		/// <summary>This renderer's own copy of the shared material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (!instanced) { mat = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; instanced = true; }
				return mat;
			}
			set { mat = value; instanced = true; }
		}

		public Material sharedMaterial
		{
			get { return mat ?? (mat = new Material()); }
			set { mat = value; instanced = false; }
		}

		internal void Cloned() { instanced = false; }
	}

	public class MeshRenderer : Renderer { }

	public class Material : Object
	{
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
	}

	public class Texture : Object
	{
		internal int w = 1, h = 1;
		public virtual int width { get { return w; } }
		public virtual int height { get { return h; } }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		private Color[] pixels;

		internal Texture2D() { }
		/// <summary>
		/// The format and mipmap arguments are ignored in this stub, whereas Unity creates the
		/// texture in that format, with a mip chain when mipmap is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = width; h = height; }

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (pixels == null) pixels = new Color[w * h];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					pixels[(y + j) * w + x + i] = colors[j * blockWidth + i];
		}
		/// <summary>
		/// Apply does nothing in this stub, whereas Unity uploads the pixels set so far to the
		/// graphics card.
		/// </summary>
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		private bool created;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			w = width; h = height; this.depth = depth; this.format = format;
		}
		public int depth { get; private set; }
		public RenderTextureFormat format { get; private set; }
		public bool useMipMap { get; set; }
		public bool Create() { created = true; return true; }
		public void Release() { created = false; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public Vector2[] uv { get; set; }
		public int[] triangles { get; set; }
	}

	/// <summary>An orthographic camera.</summary>
	public class Camera : Behaviour
	{
		private float aspectRatio = -1f;

		/// <summary>The first enabled camera on an active object named "Camera", else the first enabled camera.</summary>
		public static Camera mainCamera { get { return Engine.MainCamera(); } }

		public float aspect
		{
			get { return aspectRatio > 0f ? aspectRatio : (float)Screen.width / Screen.height; }
			set { aspectRatio = value; }
		}
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public RenderTexture targetTexture { get; set; }

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			var local = new Vector3((position.x * 2f - 1f) * orthographicSize * aspect, (position.y * 2f - 1f) * orthographicSize, position.z);
			return transform.position + transform.rotation * local;
		}
	}

	public static class Graphics
	{
		/// <summary>
		/// Blit does nothing here, so dest keeps its contents, whereas Unity draws source into dest
		/// through the material's shader.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 1280 by 720 here, whereas Unity reports the real screen or
		/// window size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public class Font : Object
	{
		private Material mat;
		public Material material { get { return mat ?? (mat = new Material()); } }
	}

	/// <summary>Text drawn in the world; keeps the text set on it.</summary>
	public class TextMesh : Component
	{
		private Font f;
		public string text { get; set; } = "";
		public Font font { get { return f ?? (f = new Font()); } }
	}

	/// <summary>The legacy particle emitter; keeps whether it emits.</summary>
	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		public float maxEnergy { get; set; } = 1f;
		public void ClearParticles() { }
	}

	/// <summary>The particle system (Shuriken); keeps whether it plays and emits.</summary>
	public class ParticleSystem : Component
	{
		internal bool playing;
		public bool enableEmission { get; set; } = true;
		public float time { get; set; }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}
}
