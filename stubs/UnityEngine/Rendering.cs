// Stand-in for UnityEngine (engine absent): rendering components and assets. They keep what is set on them; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum FilterMode { Point, Bilinear }
	public enum RenderTextureFormat { ARGBHalf = 2, Default = 7 }
	public enum RenderTextureReadWrite { sRGB = 2 }
	public enum FogMode { Linear = 1, ExponentialSquared = 3 }
	public enum LightmapsMode { CombinedDirectional = 1 }

	public class Shader : Object {
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		public static int PropertyToID(string name) {
			lock (ids) {
				if (!ids.TryGetValue(name, out int id)) { id = ids.Count + 1; ids[name] = id; }
				return id;
			}
		}
		internal static string NameOf(int id) { lock (ids) { foreach (var kv in ids) if (kv.Value == id) return kv.Key; } return null; }
	}

	// Property values by name, for Material and MaterialPropertyBlock (a list, so Instantiate copies it).
	public class MaterialPropertyBlock {
		internal class Prop { public string name; public object value; }
		internal List<Prop> props = new List<Prop>();
		static string N(int id) => Shader.NameOf(id) ?? ("#" + id);
		internal void Set(string n, object v) { foreach (var p in props) if (p.name == n) { p.value = v; return; } props.Add(new Prop { name = n, value = v }); }
		internal bool TryGet(string n, out object v) { foreach (var p in props) if (p.name == n) { v = p.value; return true; } v = null; return false; }
		internal void CopyFrom(MaterialPropertyBlock b) { props.Clear(); foreach (var p in b.props) props.Add(new Prop { name = p.name, value = p.value }); }
		public void SetColor(string n, Color c) { Set(n, c); }
		public void SetColor(int id, Color c) { Set(N(id), c); }
		public void SetFloat(string n, float f) { Set(n, f); }
		public void SetTexture(string n, Texture t) { Set(n, t); }
		public void SetTexture(int id, Texture t) { Set(N(id), t); }
		public Color GetColor(string n) => TryGet(n, out var v) && v is Color c ? c : default(Color);
	}

	public class Material : Object {
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { name = source.name; shader = source.shader; block.CopyFrom(source.block); }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public void SetColor(string n, Color c) => block.SetColor(n, c);
		// A colour never set reads white, the shaders' usual default for _Color.
		public Color GetColor(string n) => block.TryGet(n, out _) ? block.GetColor(n) : Color.white;
		public void SetTexture(string n, Texture t) => block.SetTexture(n, t);
	}

	public class Texture : Object {
		protected int w, h;
		public virtual int width { get => w; set => w = value; }
		public virtual int height { get => h; set => h = value; }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class Texture2D : Texture {
		Color32[] pixels;
		public TextureFormat format;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// The mipmap argument is ignored in this stub and no mip chain is made, whereas Unity
		/// builds one when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			w = width; h = height; this.format = format; pixels = new Color32[width * height];
		}
		public override int width { get => w; set => throw new NotSupportedException("Texture2D.width is read-only"); }
		public override int height { get => h; set => throw new NotSupportedException("Texture2D.height is read-only"); }
		public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = c; }
		public Color32[] GetPixels32() => (Color32[])pixels.Clone();
		public void SetPixels32(Color32[] c) { if (c.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height"); Array.Copy(c, pixels, pixels.Length); }
		/// <summary>
		/// Apply does nothing in this stub, since the pixels live only in this array; in Unity it
		/// uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
		public bool Resize(int width, int height) { w = width; h = height; pixels = new Color32[w * h]; return true; }
		// Reads from RenderTexture.active; with nothing rendered, an active render texture reads as its clear colour (black).
		public void ReadPixels(Rect source, int destX, int destY) {
			var rt = RenderTexture.active;
			int sw = rt != null ? rt.width : Screen.width, sh = rt != null ? rt.height : Screen.height;
			for (int j = 0; j < (int)source.height; j++) for (int i = 0; i < (int)source.width; i++) {
				int sx = (int)source.x + i, sy = (int)source.y + j, dx = destX + i, dy = destY + j;
				if (sx < sw && sy < sh && dx < w && dy < h) pixels[dy * w + dx] = new Color32(0, 0, 0, 255);
			}
		}
		// Shelf packing, as PackTextures places rects in UV space of the atlas.
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize) {
			// When the textures do not fit at maximumAtlasSize, this stub keeps that size and
			// copies only the pixels that land inside the atlas, whereas Unity scales the textures
			// down so they fit.
			int size = 1;
			Rect[] rects = null; int[] px = null, py = null;
			while (true) {
				px = new int[textures.Length]; py = new int[textures.Length];
				int x = 0, y = 0, row = 0; bool fits = true;
				for (int i = 0; i < textures.Length; i++) {
					int tw = textures[i].w, th = textures[i].h;
					if (x + tw > size) { x = 0; y += row + padding; row = 0; }
					if (x + tw > size || y + th > size) { fits = false; break; }
					px[i] = x; py[i] = y; x += tw + padding; row = Math.Max(row, th);
				}
				if (fits || size >= maximumAtlasSize) break;
				size *= 2;
			}
			Resize(size, size);
			rects = new Rect[textures.Length];
			for (int i = 0; i < textures.Length; i++) {
				var t = textures[i];
				for (int j = 0; j < t.h; j++) for (int k = 0; k < t.w; k++) {
					int dx = px[i] + k, dy = py[i] + j;
					if (dx < w && dy < h) pixels[dy * w + dx] = t.pixels[j * t.w + k];
				}
				rects[i] = new Rect((float)px[i] / size, (float)py[i] / size, (float)t.w / size, (float)t.h / size);
			}
			return rects;
		}
		public byte[] EncodeToPNG() {
			var raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--) {
				raw.WriteByte(0);
				for (int x = 0; x < w; x++) { var c = pixels[y * w + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new byte[13];
			BE(ihdr, 0, (uint)w); BE(ihdr, 4, (uint)h); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void BE(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data) {
			var b = new byte[8 + data.Length + 4];
			BE(b, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			Array.Copy(data, 0, b, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++) { crc ^= b[i]; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
			BE(b, 8 + data.Length, ~crc);
			s.Write(b, 0, b.Length);
		}
	}

	public class RenderTexture : Texture {
		public static RenderTexture active;
		public int depth;
		public RenderTextureFormat format;
		public int antiAliasing = 1;
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { w = width; h = height; this.depth = depth; this.format = format; }
		/// <summary>
		/// readWrite is ignored in this stub; in Unity it chooses between sRGB and linear
		/// conversion for the texture.
		/// </summary>
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
	}

	public class Cubemap : Texture { }

	public class Sprite : Object {
		public Rect rect;
		public Vector2 pivot;
		public float pixelsPerUnit = 100f;
		public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
	}

	public class Mesh : Object {
		Vector3[] verts = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		Color[] cols = new Color[0];
		int[] tris = new int[0];
		public Bounds bounds;
		static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
		public Vector3[] vertices { get => Copy(verts); set { verts = Copy(value); RecalculateBounds(); } }
		public Vector2[] uv { get => Copy(uvs); set => uvs = Copy(value); }
		public Color[] colors { get => Copy(cols); set => cols = Copy(value); }
		public Color32[] colors32 {
			get { var r = new Color32[cols.Length]; for (int i = 0; i < r.Length; i++) r[i] = cols[i]; return r; }
			set { cols = new Color[value == null ? 0 : value.Length]; for (int i = 0; i < cols.Length; i++) cols[i] = value[i]; }
		}
		public int[] triangles {
			get => Copy(tris);
			set { foreach (int t in value) if (t < 0 || t >= verts.Length) throw new ArgumentException("Mesh.triangles: some indices reference out of bounds vertices"); tris = Copy(value); }
		}
		public int vertexCount => verts.Length;
		public void Clear() => Clear(true);
		/// <summary>
		/// keepVertexLayout is ignored in this stub; in Unity it only decides whether the vertex
		/// attribute layout is kept, and the data is cleared either way.
		/// </summary>
		public void Clear(bool keepVertexLayout) { verts = new Vector3[0]; uvs = new Vector2[0]; cols = new Color[0]; tris = new int[0]; bounds = default(Bounds); }
		public void RecalculateBounds() {
			if (verts.Length == 0) { bounds = default(Bounds); return; }
			Vector3 mn = verts[0], mx = verts[0];
			foreach (var v in verts) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
			bounds = new Bounds((mn + mx) * 0.5f, mx - mn);
		}
		// Nothing is lit, and no code reads normals.
		public void RecalculateNormals() { }
		internal Mesh CloneMesh() => (Mesh)MemberwiseClone();
	}

	public class MeshFilter : Component {
		Mesh shared;
		bool owned;
		public Mesh sharedMesh { get => shared; set { shared = value; owned = false; } }
		// Reading mesh gives this filter its own copy, as Unity does.
		public Mesh mesh {
			get {
				if (!owned) {
					if (shared == null) shared = new Mesh();
					else { shared = shared.CloneMesh(); shared.name += " Instance"; }
					owned = true;
				}
				return shared;
			}
			set { shared = value; owned = true; }
		}
	}

	public class Renderer : Component {
		Material shared;
		bool owned;
		MaterialPropertyBlock block;
		public bool enabled { get; set; } = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Transform probeAnchor;
		public Rendering.LightProbeUsage lightProbeUsage = Rendering.LightProbeUsage.BlendProbes;
		public Material sharedMaterial { get => shared; set { shared = value; owned = false; } }
		// Reading material gives this renderer its own copy, as Unity does.
		public Material material {
			get {
				if (!owned && shared != null) shared = new Material(shared) { name = shared.name + " (Instance)" };
				owned = true;
				return shared;
			}
		}
		public void SetPropertyBlock(MaterialPropertyBlock b) {
			block = b == null ? null : new MaterialPropertyBlock();
			block?.CopyFrom(b);
		}
		// World-space box of what this renderer draws: the mesh or sprite bounds through the transform.
		public virtual Bounds bounds {
			get {
				Bounds local;
				var mf = GetComponent<MeshFilter>();
				if (mf != null && mf.sharedMesh != null) local = mf.sharedMesh.bounds;
				else if (this is SpriteRenderer sr && sr.sprite != null) local = sr.sprite.bounds;
				else return new Bounds(transform.position, Vector3.zero);
				return TransformBounds(transform, local);
			}
		}
		internal static Bounds TransformBounds(Transform t, Bounds local) {
			Vector3 c = local.center, e = local.extents;
			Bounds b = new Bounds(t.TransformPoint(c - e), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
			return b;
		}
	}

	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}
	public class LineRenderer : Renderer {
		Vector3[] points = new Vector3[0];
		public float startWidth = 1f, endWidth = 1f;
		public Color startColor = Color.white, endColor = Color.white;
		public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetPosition(int index, Vector3 p) { if (index < 0 || index >= points.Length) throw new IndexOutOfRangeException("LineRenderer.SetPosition index out of bounds"); points[index] = p; }
	}
	public class TextMesh : Component {
		public string text = "";
	}

	public class Light : Behaviour { }

	public class LightProbeGroup : Behaviour { }

	public class LightProbes : Object { }

	public class LightmapData { }

	public static class LightmapSettings {
		public static LightmapData[] lightmaps = new LightmapData[0];
		public static LightmapsMode lightmapsMode = LightmapsMode.CombinedDirectional;
		public static LightProbes lightProbes;
	}

	public static class RenderSettings {
		public static bool fog;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static float fogDensity = 0.01f, fogStartDistance, fogEndDistance = 300f;
		public static Rendering.AmbientMode ambientMode = Rendering.AmbientMode.Skybox;
		public static Color ambientSkyColor, ambientEquatorColor, ambientGroundColor, ambientLight;
		public static float ambientIntensity = 1f;
		public static Rendering.SphericalHarmonicsL2 ambientProbe;
		public static Material skybox;
		public static Rendering.DefaultReflectionMode defaultReflectionMode;
		public static int defaultReflectionResolution = 128;
		public static Cubemap customReflection;
		public static float reflectionIntensity = 1f;
		public static int reflectionBounces = 1;
		public static float flareFadeSpeed = 3f, flareStrength = 1f, haloStrength = 0.5f;
	}

	public struct LOD {
		public float screenRelativeTransitionHeight;
		public float fadeTransitionWidth;
		public Renderer[] renderers;
		public LOD(float screenRelativeTransitionHeight, Renderer[] renderers) {
			this.screenRelativeTransitionHeight = screenRelativeTransitionHeight; this.renderers = renderers; fadeTransitionWidth = 0f;
		}
	}

	public class LODGroup : Component {
		LOD[] lods = new LOD[0];
		public LOD[] GetLODs() => (LOD[])lods.Clone();
		public void SetLODs(LOD[] value) { lods = value == null ? new LOD[0] : (LOD[])value.Clone(); }
	}

	public static class Graphics {
		// Copies nothing: no pixels are rendered.
		public static void Blit(Texture source, RenderTexture dest) { }
	}

	public static class Gizmos {
		public static Color color = Color.white;
		/// <summary>
		/// Draws nothing in this stub; in Unity it draws a wire box in the scene view.
		/// </summary>
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class ScreenCapture {
		public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);
		// Nothing is rendered, so the file is a black frame of the screen size (times superSize).
		public static void CaptureScreenshot(string filename, int superSize) {
			int k = Math.Max(1, superSize);
			var t = new Texture2D(Screen.width * k, Screen.height * k, TextureFormat.RGB24, false);
			var px = t.GetPixels32();
			for (int i = 0; i < px.Length; i++) px[i].a = 255;
			t.SetPixels32(px);
			File.WriteAllBytes(Path.IsPathRooted(filename) ? filename : Path.Combine(Directory.GetCurrentDirectory(), filename), t.EncodeToPNG());
		}
	}
}

namespace UnityEngine.Rendering {
	public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3 }
	public enum DefaultReflectionMode { Skybox, Custom }
	public enum LightProbeUsage { Off = 0, BlendProbes = 1 }

	public struct SphericalHarmonicsL2 { }
}
