// Stand-in for UnityEngine: renderers, materials, shaders, textures, sprites and meshes as plain data (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		// Every shader name is known: a shader is only its name here.
		public static Shader Find(string name)
		{
			if (name == null) {
				return null;
			}
			Shader shader;
			if (!shaders.TryGetValue(name, out shader)) {
				shader = new Shader();
				shader.name = name;
				shaders[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Shader shader;
		public int renderQueue = -1;

		// The blank material that the engine makes for a missing asset.
		Material()
			: this(Shader.Find("Standard"))
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			this.name = "";
			colors["_Color"] = Color.white;
		}

		public Material(Material source)
		{
			this.shader = source.shader;
			this.name = source.name;
			this.renderQueue = source.renderQueue;
			foreach (var pair in source.floats) {
				floats[pair.Key] = pair.Value;
			}
			foreach (var pair in source.colors) {
				colors[pair.Key] = pair.Value;
			}
			foreach (var pair in source.textures) {
				textures[pair.Key] = pair.Value;
			}
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float v; floats.TryGetValue(name, out v); return v; }
		public void SetColor(string name, Color value) { colors[name] = value; }
		public Color GetColor(string name) { Color v; colors.TryGetValue(name, out v); return v; }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public Texture GetTexture(string name) { Texture v; textures.TryGetValue(name, out v); return v; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		int texWidth;
		int texHeight;

		// The blank texture that the engine makes for a missing asset (4x4, as Unity's built-in blank textures).
		Texture2D()
			: this(4, 4)
		{
		}

		public Texture2D(int width, int height)
			: this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			texWidth = width;
			texHeight = height;
			format = textureFormat;
			pixels = new Color[Math.Max(0, width) * Math.Max(0, height)];
		}

		public TextureFormat format { get; private set; }
		public override int width { get { return texWidth; } set { throw new InvalidOperationException("Texture2D width is fixed"); } }
		public override int height { get { return texHeight; } set { throw new InvalidOperationException("Texture2D height is fixed"); } }

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != pixels.Length) {
				throw new ArgumentException("Texture2D.SetPixels: size of data does not match the texture");
			}
			Array.Copy(colors, pixels, pixels.Length);
		}

		public void Apply(bool updateMipmaps)
		{
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public Sprite()
		{
			pixelsPerUnit = 100f;
		}

		// pivot is given in 0..1 of the rect; Sprite.pivot is in pixels.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Sprite sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite.pixelsPerUnit = pixelsPerUnit;
			sprite.name = "";
			return sprite;
		}

		public Bounds bounds {
			get {
				Vector2 size = rect.size / pixelsPerUnit;
				Vector2 center = (rect.size / 2f - pivot) / pixelsPerUnit;
				return new Bounds(center, new Vector3(size.x, size.y, 0f));
			}
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Vector3[] normals = new Vector3[0];
		public Bounds bounds;

		public void RecalculateNormals()
		{
			Vector3[] result = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3) {
				int a = triangles[i];
				int b = triangles[i + 1];
				int c = triangles[i + 2];
				Vector3 n = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
				result[a] += n;
				result[b] += n;
				result[c] += n;
			}
			for (int i = 0; i < result.Length; i++) {
				result[i] = result[i].normalized;
			}
			normals = result;
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) {
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 lo = vertices[0];
			Vector3 hi = vertices[0];
			foreach (Vector3 v in vertices) {
				lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
				hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
			}
			bounds = new Bounds((lo + hi) / 2f, hi - lo);
		}

		public void Optimize()
		{
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh {
			get {
				if (sharedMesh == null) {
					sharedMesh = new Mesh();
				}
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public abstract class Renderer : Component
	{
		[SerializeField]
		bool enabledValue = true;
		bool ownsMaterial;

		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public Material sharedMaterial;

		// The first read makes the renderer's own copy, as in Unity.
		public Material material {
			get {
				if (!ownsMaterial) {
					Material copy = sharedMaterial != null ? new Material(sharedMaterial) : new Material(Shader.Find("Standard"));
					copy.name = (sharedMaterial != null ? sharedMaterial.name : "Default-Material") + " (Instance)";
					sharedMaterial = copy;
					ownsMaterial = true;
				}
				return sharedMaterial;
			}
			set {
				sharedMaterial = value;
				ownsMaterial = true;
			}
		}

		// The local box that the renderer covers.
		protected virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		// World-space box around LocalBounds under the transform.
		public Bounds bounds {
			get {
				Bounds local = LocalBounds;
				Vector3 lo = local.min;
				Vector3 hi = local.max;
				bool first = true;
				Vector3 wlo = Vector3.zero;
				Vector3 whi = Vector3.zero;
				for (int i = 0; i < 8; i++) {
					Vector3 corner = new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z);
					Vector3 w = transform.TransformPoint(corner);
					if (first) {
						wlo = w;
						whi = w;
						first = false;
					}
					else {
						wlo = new Vector3(Math.Min(wlo.x, w.x), Math.Min(wlo.y, w.y), Math.Min(wlo.z, w.z));
						whi = new Vector3(Math.Max(whi.x, w.x), Math.Max(whi.y, w.y), Math.Max(whi.z, w.z));
					}
				}
				return new Bounds((wlo + whi) / 2f, whi - wlo);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		protected override Bounds LocalBounds {
			get {
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		public SpriteRenderer()
		{
			sharedMaterial = new Material(Shader.Find("Sprites/Default"));
			sharedMaterial.name = "Sprites-Default";
		}

		protected override Bounds LocalBounds {
			get { return sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero); }
		}
	}
}
