// Stand-in for Unity's rendering objects (UnityEngine): Camera, Renderer, MeshRenderer, MeshFilter, Mesh,
// Material, Shader, Texture, Texture2D, Font, CharacterInfo, the legacy GUITexture and ParticleEmitter,
// and their enums. Nothing is drawn: each object keeps the state the code sets. Camera maps points between
// world and viewport for real; Texture2D.LoadImage reads the size of PNG and JPEG images.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Depth = 3 }
	public enum TextureFormat { ARGB32 = 5 }
	public enum FilterMode { Point = 0, Bilinear = 1 }

	public sealed class Camera : Behaviour
	{
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		/// <summary>Unity's old names for nearClipPlane / farClipPlane.</summary>
		public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
		public float far { get { return farClipPlane; } set { farClipPlane = value; } }
		public float depth { get; set; }
		public bool useOcclusionCulling { get; set; } = true;
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public int pixelWidth { get { return (int)(Mathf.Clamp01(rect.width) * Screen.width); } }
		public int pixelHeight { get { return (int)(Mathf.Clamp01(rect.height) * Screen.height); } }
		public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

		Matrix4x4? view;
		/// <summary>The world-to-camera matrix (camera space looks down -z); set, it overrides the transform.</summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (view.HasValue) return view.Value;
				Matrix4x4 flip = Matrix4x4.identity; flip.m22 = -1f;
				return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
			set { view = value; }
		}
		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject g in GameObject.live)
				{
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled && g.activeInHierarchy && g.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		// half extents of the view at a distance (perspective) or in world units (orthographic)
		void Half(float dist, out float hw, out float hh)
		{
			hh = orthographic ? orthographicSize : dist * Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
			hw = hh * aspect;
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint3x4(p);
			float hw, hh;
			Half(-c.z, out hw, out hh);
			return new Vector3(c.x / hw * 0.5f + 0.5f, c.y / hh * 0.5f + 0.5f, -c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float hw, hh;
			Half(v.z, out hw, out hh);
			Vector3 c = new Vector3((v.x - 0.5f) * 2f * hw, (v.y - 0.5f) * 2f * hh, -v.z);
			return worldToCameraMatrix.inverse.MultiplyPoint3x4(c);
		}
	}

	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public Material[] materials { get { return mats; } set { mats = value ?? new Material[0]; } }
		public Material material
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
		}
		internal override Component CloneComponent() { Renderer r = (Renderer)base.CloneComponent(); r.mats = (Material[])mats.Clone(); return r; }
	}
	public class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		readonly List<int[]> subMeshes = new List<int[]> { new int[0] };
		public int[] triangles { get { return subMeshes[0]; } set { subMeshes.Clear(); subMeshes.Add(value); } }
		public int subMeshCount
		{
			get { return subMeshes.Count; }
			set { while (subMeshes.Count < value) subMeshes.Add(new int[0]); if (value >= 1) subMeshes.RemoveRange(value, subMeshes.Count - value); }
		}
		public void SetTriangles(int[] tris, int submesh) { subMeshes[submesh] = tris; }
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
	}

	public sealed class Shader : Object
	{
		Shader(string name) { this.name = name; }
		/// <summary>Every shader name resolves (nothing is compiled).</summary>
		public static Shader Find(string name) { return new Shader(name); }
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name; color = source.color;
			mainTexture = source.mainTexture; renderQueue = source.renderQueue;
		}
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; } = 2000;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height;
		}
		/// <summary>Takes the size of a PNG or JPEG image; other data is refused (false), as in Unity.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize(data, out w, out h)) { width = 8; height = 8; return false; }
			width = w; height = h;
			return true;
		}
		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24) return false;
			if (d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
			{
				w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
				h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
				return true;
			}
			if (d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length && d[i] == 0xFF)
				{
					int m = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						h = d[i + 5] << 8 | d[i + 6];
						w = d[i + 7] << 8 | d[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
		/// <summary>Reads from the screen: nothing is rendered, so the texture keeps its pixels.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		/// <summary>Uploads to the GPU: there is none.</summary>
		public void Apply() { }
	}

	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public bool flipped;
	}

	/// <summary>A font asset. It holds the glyphs put into it with RequestCharactersInTexture (nothing is rasterised).</summary>
	public sealed class Font : Object
	{
		readonly Dictionary<char, CharacterInfo> glyphs = new Dictionary<char, CharacterInfo>();
		public Material material { get; set; }
		public bool GetCharacterInfo(char ch, out CharacterInfo info) { return glyphs.TryGetValue(ch, out info); }
		public void RequestCharactersInTexture(string characters)
		{
			foreach (char c in characters)
				if (!glyphs.ContainsKey(c))
					glyphs[c] = new CharacterInfo { index = c, width = 0f, uv = new Rect(0f, 0f, 0f, 0f), vert = new Rect(0f, 0f, 0f, 0f) };
		}
	}

	/// <summary>Legacy 2D overlay image component.</summary>
	public sealed class GUITexture : Behaviour
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	/// <summary>Legacy particle emitter component.</summary>
	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
	}
}
