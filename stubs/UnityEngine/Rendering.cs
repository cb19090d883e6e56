// Engine stand-in (UnityEngine): Camera, Material, Shader, textures, Graphics, Mesh, renderers, RenderSettings, Gizmos and their enums. Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
}

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
	public enum FilterMode { Point = 0, Bilinear = 1 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		public int cullingMask = -1;
		public Shader replacementShader;
		float fixed_aspect = -1f;

		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public float aspect
		{
			// The aspect follows the screen even when targetTexture is set, while the engine takes
			// it from the target texture in that case.
			get { return fixed_aspect > 0 ? fixed_aspect : (Screen.height > 0 ? Screen.width / (float)Screen.height : 1f); }
			set { fixed_aspect = value; }
		}
		public void ResetAspect() { fixed_aspect = -1f; }
		public void SetReplacementShader(Shader shader, string replacementTag) { replacementShader = shader; }
		/// <summary>
		/// Render draws nothing, so targetTexture is left as it was, unlike the engine, which draws
		/// the scene into it.
		/// </summary>
		public void Render() { }

		// Camera space: x right, y up, z forward (the camera looks down +z here; worldToCameraMatrix flips z as the engine does).
		Vector3 ToCamera(Vector3 p) { return Quaternion.Inverse(transform.rotation) * (p - transform.position); }
		float HalfHeightAt(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = ToCamera(position);
			float hh = HalfHeightAt(c.z);
			if (hh == 0f) hh = 1e-6f;
			float nx = c.x / (hh * aspect), ny = c.y / hh;
			return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, c.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float nx = Screen.width > 0 ? position.x / Screen.width * 2f - 1f : 0f;
			float ny = Screen.height > 0 ? position.y / Screen.height * 2f - 1f : 0f;
			Quaternion r = transform.rotation;
			if (orthographic)
			{
				Vector3 o = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane);
				return new Ray(transform.position + r * o, r * Vector3.forward);
			}
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 d = new Vector3(nx * t * aspect, ny * t, 1f);
			return new Ray(transform.position + r * (d * nearClipPlane), (r * d).normalized);
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				float s = orthographicSize, a = aspect;
				return orthographic ? Matrix4x4.Ortho(-s * a, s * a, -s, s, nearClipPlane, farClipPlane)
					: Matrix4x4.Perspective(fieldOfView, a, nearClipPlane, farClipPlane);
			}
		}

		// The engine's camera space looks down -z; the camera's scale plays no part.
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly List<string> id_names = new List<string>();
		static readonly Dictionary<string, float> g_floats = new Dictionary<string, float>();
		static readonly Dictionary<string, Vector4> g_vectors = new Dictionary<string, Vector4>();
		static readonly Dictionary<string, Matrix4x4> g_matrices = new Dictionary<string, Matrix4x4>();
		static readonly Dictionary<string, Texture> g_textures = new Dictionary<string, Texture>();

		public Shader(string name) { this.name = name; }

		public static Shader Find(string name)
		{
			// An unknown name still yields a new shader, cached per name, whereas the engine's
			// Shader.Find returns null for a shader it cannot find.
			Shader s;
			if (!found.TryGetValue(name, out s)) found[name] = s = new Shader(name);
			return s;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id)) { id = id_names.Count; ids[name] = id; id_names.Add(name); }
			return id;
		}
		internal static string NameOf(int id) { return id >= 0 && id < id_names.Count ? id_names[id] : "#" + id; }

		public static void SetGlobalFloat(string name, float value) { g_floats[name] = value; }
		public static void SetGlobalColor(string name, Color value) { g_vectors[name] = new Vector4(value.r, value.g, value.b, value.a); }
		public static void SetGlobalMatrix(string name, Matrix4x4 value) { g_matrices[name] = value; }
		/// <summary>
		/// Reading a name that was never set throws KeyNotFoundException from the dictionary,
		/// whereas the engine returns a default value.
		/// </summary>
		public static float GetGlobalFloat(string name) { return g_floats[name]; }
		public static Matrix4x4 GetGlobalMatrix(string name) { return g_matrices[name]; }
		public static void SetGlobalTexture(string name, Texture value) { g_textures[name] = value; }
	}

	public class Material : Object
	{
		public Shader shader;
		public int renderQueue = 2000;
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly HashSet<string> keywords = new HashSet<string>();

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader; renderQueue = source.renderQueue; name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			vectors = new Dictionary<string, Vector4>(source.vectors);
			textures = new Dictionary<string, Texture>(source.textures);
			keywords = new HashSet<string>(source.keywords);
		}

		public Vector2 mainTextureScale
		{
			get { Vector4 v; return vectors.TryGetValue("_MainTex_ST", out v) ? new Vector2(v.x, v.y) : new Vector2(1, 1); }
			set { Vector2 o = mainTextureOffset; vectors["_MainTex_ST"] = new Vector4(value.x, value.y, o.x, o.y); }
		}
		public Vector2 mainTextureOffset
		{
			get { Vector4 v; return vectors.TryGetValue("_MainTex_ST", out v) ? new Vector2(v.z, v.w) : new Vector2(0, 0); }
			set { Vector2 s = mainTextureScale; vectors["_MainTex_ST"] = new Vector4(s.x, s.y, value.x, value.y); }
		}

		/// <summary>
		/// Only names that were given a value on this material count, not the properties the shader
		/// declares, which is what the engine checks; GetFloat and GetVector likewise give zero for
		/// unset names rather than the shader's defaults.
		/// </summary>
		public bool HasProperty(string name) { return floats.ContainsKey(name) || vectors.ContainsKey(name) || textures.ContainsKey(name); }

		public void SetFloat(string name, float value) { floats[name] = value; }
		public void SetFloat(int id, float value) { SetFloat(Shader.NameOf(id), value); }
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
		public float GetFloat(int id) { return GetFloat(Shader.NameOf(id)); }
		public void SetInt(string name, int value) { floats[name] = value; }

		public void SetVector(string name, Vector4 value) { vectors[name] = value; }
		public void SetVector(int id, Vector4 value) { SetVector(Shader.NameOf(id), value); }
		public Vector4 GetVector(string name) { Vector4 v; return vectors.TryGetValue(name, out v) ? v : new Vector4(0, 0, 0, 0); }
		public Vector4 GetVector(int id) { return GetVector(Shader.NameOf(id)); }
		public void SetColor(string name, Color value) { vectors[name] = new Vector4(value.r, value.g, value.b, value.a); }
		public void SetColor(int id, Color value) { SetColor(Shader.NameOf(id), value); }
		public Color GetColor(string name) { Vector4 v = GetVector(name); return new Color(v.x, v.y, v.z, v.w); }
		public Color GetColor(int id) { return GetColor(Shader.NameOf(id)); }

		public void SetTexture(string name, Texture value) { textures[name] = value; }

		public void EnableKeyword(string keyword) { keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
	}

	public class Texture : Object
	{
		protected int tex_width, tex_height;
		public virtual int width { get { return tex_width; } set { tex_width = value; } }
		public virtual int height { get { return tex_height; } set { tex_height = value; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			tex_width = width; tex_height = height; this.format = format;
			pixels = new Color[width * height];
		}

		public override int width { get { return tex_width; } set { } }
		public override int height { get { return tex_height; } set { } }

		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < tex_width && y < tex_height) pixels[y * tex_width + x] = c; }

		// The stand-in render targets hold nothing: the region read from RenderTexture.active is opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture src = RenderTexture.active;
			int sw = src != null ? src.width : Screen.width, sh = src != null ? src.height : Screen.height;
			int w = Mathf.Min((int)source.width, sw - (int)source.x), h = Mathf.Min((int)source.height, sh - (int)source.y);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
					SetPixel(destX + x, destY + y, Color.black);
		}
		public void Apply() { }

		// Rows are kept bottom-up as in the engine; image files are top-down.
		public byte[] EncodeToJPG() { return EncodeToJPG(75); }
		public byte[] EncodeToJPG(int quality)
		{
			byte[] data = new byte[tex_width * tex_height * 4];
			for (int y = 0; y < tex_height; y++)
				for (int x = 0; x < tex_width; x++)
				{
					Color c = pixels[(tex_height - 1 - y) * tex_width + x];
					int i = (y * tex_width + x) * 4;
					data[i] = ToByte(c.r); data[i + 1] = ToByte(c.g); data[i + 2] = ToByte(c.b); data[i + 3] = ToByte(c.a);
				}
			using (var ms = new System.IO.MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WriteJpg(data, tex_width, tex_height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
				return ms.ToArray();
			}
		}
		static byte ToByte(float v) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f); }

		public bool LoadImage(byte[] data)
		{
			StbImageSharp.ImageResult img;
			try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			if (img == null) return false;
			tex_width = img.Width; tex_height = img.Height;
			pixels = new Color[tex_width * tex_height];
			for (int y = 0; y < tex_height; y++)
				for (int x = 0; x < tex_width; x++)
				{
					int i = (y * tex_width + x) * 4;
					pixels[(tex_height - 1 - y) * tex_width + x] = new Color(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f);
				}
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int depth;
		public RenderTextureFormat format;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			tex_width = width; tex_height = height; this.depth = depth; this.format = format;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}
		/// <summary>
		/// ReleaseTemporary does nothing and GetTemporary always makes a new texture, so there is
		/// no pool of reused textures as in the engine.
		/// </summary>
		public static void ReleaseTemporary(RenderTexture temp) { }
		public void Release() { }  // no target memory here to free
	}

	public static class Graphics
	{
		/// <summary>
		/// Blit leaves dest untouched and ignores mat and pass; the engine draws source into dest
		/// through the material.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector3[] norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		int[] tris = new int[0];
		public Bounds bounds;

		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
		/// <summary>
		/// Setting triangles leaves bounds unchanged here, while the engine recalculates the bounds
		/// when triangles are assigned.
		/// </summary>
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = value != null ? (int[])value.Clone() : new int[0]; } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }

		public void Clear(bool keepVertexLayout)
		{
			verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0]; tris = new int[0];
			bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 lo = verts[0], hi = verts[0];
			foreach (Vector3 v in verts) PhysMath.Grow(ref lo, ref hi, v);
			bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				int a = tris[i], b = tris[i + 1], c = tris[i + 2];
				if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
				Vector3 f = Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		Material own_instance;

		public Material sharedMaterial
		{
			get { return sharedMaterials != null && sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { Material[] a = sharedMaterials != null && sharedMaterials.Length > 0 ? (Material[])sharedMaterials.Clone() : new Material[1]; a[0] = value; sharedMaterials = a; }
		}

		// Reading `material` gives this renderer its own copy of the shared material the first time, as the engine does.
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if (m == null || m == own_instance) return m;
				own_instance = new Material(m) { name = m.name + " (Instance)" };
				sharedMaterial = own_instance;
				return own_instance;
			}
			set { sharedMaterial = value; own_instance = null; }
		}
	}

	public class MeshRenderer : Renderer { }

	public static class RenderSettings
	{
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity = 0.01f;
		public static float fogStartDistance = 0f;
		public static float fogEndDistance = 300f;
	}

	public static class Gizmos
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
