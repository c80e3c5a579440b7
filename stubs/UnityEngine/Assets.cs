// Stand-in for Unity's engine (UnityEngine): assets (ScriptableObject, TextAsset, textures, materials,
// sounds, clips), Resources.Load from the resources folder and the registered prefabs, and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's asset classes in memory. Resources.Load gives, in order, a prefab built
	/// from a registered layout, a file under the resources folder as a TextAsset, or a blank
	/// placeholder, and caches each result per path and type. WWW reads only local files, all at
	/// once.
	/// </summary>
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("Instance of " + type + " couldn't be created.");
				return null;
			}
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Filler.FillData(so);
			Engine.s_scriptables.Add(so);
			Lifecycle.CallMessage(so, "Awake");
			Lifecycle.CallMessage(so, "OnEnable");
			return so;
		}

		public static ScriptableObject CreateInstance(string className)
		{
			return CreateInstance(Engine.FindType(className));
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}

	public class TextAsset : Object
	{
		internal byte[] m_bytes = new byte[0];

		public TextAsset()
		{
		}

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_bytes = bytes;
		}

		public string text
		{
			get
			{
				// A UTF-8 byte order mark is not part of the text.
				if (m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF)
					return Encoding.UTF8.GetString(m_bytes, 3, m_bytes.Length - 3);
				return Encoding.UTF8.GetString(m_bytes);
			}
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;

		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; } = TextureFormat.ARGB32;

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
			this.format = format;
		}

		internal Texture2D() : this(0, 0)
		{
		}

		// Reads from the screen: the stand-in draws nothing.
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		Default = 7
	}

	public class RenderTexture : Texture
	{
		public RenderTextureFormat format { get; set; }
		public int depth { get; set; }

		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			m_width = width;
			m_height = height;
			this.depth = depth;
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
		{
			this.format = format;
		}

		internal RenderTexture() : this(0, 0, 0)
		{
		}

		public bool Create()
		{
			return true;
		}

		public void Release()
		{
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			// Always gives a new shader with that name, even for a name no shader has, whereas
			// Unity returns null.
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		private readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
		private readonly Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();

		public Shader shader { get; set; }
		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			CopyPropertiesFromMaterial(source);
			name = source.name;
		}

		internal Material()
		{
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; return m_colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float f; return m_floats.TryGetValue(propertyName, out f) ? f : 0f; }
		public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return m_textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return m_scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null)
				return;
			shader = mat.shader;
			foreach (KeyValuePair<string, Color> kv in mat.m_colors) m_colors[kv.Key] = kv.Value;
			foreach (KeyValuePair<string, float> kv in mat.m_floats) m_floats[kv.Key] = kv.Value;
			foreach (KeyValuePair<string, Texture> kv in mat.m_textures) m_textures[kv.Key] = kv.Value;
			foreach (KeyValuePair<string, Vector2> kv in mat.m_offsets) m_offsets[kv.Key] = kv.Value;
			foreach (KeyValuePair<string, Vector2> kv in mat.m_scales) m_scales[kv.Key] = kv.Value;
		}

		internal override Object CloneAsset()
		{
			Material m = new Material(this);
			return m;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public sealed class Resources
	{
		private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

		internal static void ClearCache()
		{
			s_cache.Clear();
			s_prefabs.Clear();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		// A registered prefab, else a text asset from the resources folder, else a blank placeholder
		// (the art and prefabs that the stand-in does not hold).
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string key = Engine.NormalizePath(path);
			string cacheKey = key + "|" + type.FullName;
			Object cached;
			if (s_cache.TryGetValue(cacheKey, out cached) && !Object.IsNull(cached))
				return cached;
			Object result = LoadUncached(key, type);
			if (result != null)
				s_cache[cacheKey] = result;
			return result;
		}

		private static Object LoadUncached(string key, Type type)
		{
			Action<GameObject> build = Engine.FindPrefab(key);
			bool wantsObject = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (build != null && wantsObject)
			{
				GameObject prefab = LoadPrefab(key, build);
				if (prefab == null)
					return null;
				if (typeof(Component).IsAssignableFrom(type))
					return prefab.GetComponent(type);
				return prefab;
			}
			string file = FindFile(key);
			// Any file, an image or a sound included, comes back as a TextAsset of its raw bytes,
			// whereas Unity imports such files as textures or clips.
			if (file != null && (type == typeof(Object) || type == typeof(TextAsset)))
				return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			if (type == typeof(TextAsset))
				return null;
			return Placeholder(key, type);
		}

		private static GameObject LoadPrefab(string key, Action<GameObject> build)
		{
			GameObject cached;
			if (s_prefabs.TryGetValue(key, out cached) && !Object.IsNull(cached))
				return cached;
			Engine.BuildContext ctx = Engine.BeginBuild(true, true);
			GameObject prefab;
			try
			{
				string name = key;
				int slash = name.LastIndexOf('/');
				if (slash >= 0)
					name = name.Substring(slash + 1);
				prefab = new GameObject(name);
				build(prefab);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				prefab = null;
			}
			finally
			{
				Engine.EndBuild(ctx);
			}
			if (prefab != null)
				s_prefabs[key] = prefab;
			return prefab;
		}

		private static Object Placeholder(string key, Type type)
		{
			string name = key;
			int slash = name.LastIndexOf('/');
			if (slash >= 0)
				name = name.Substring(slash + 1);
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract && type != typeof(Object))
					return null;
				Engine.BuildContext ctx = Engine.BeginBuild(true, true);
				GameObject go;
				try
				{
					go = new GameObject(name);
					go.m_isPlaceholder = true;
					if (typeof(Component).IsAssignableFrom(type) && type != typeof(Transform))
						go.AddComponent(type);
				}
				finally
				{
					Engine.EndBuild(ctx);
				}
				if (typeof(Component).IsAssignableFrom(type))
					return go.GetComponent(type);
				return go;
			}
			if (type == typeof(Texture))
				type = typeof(Texture2D);
			if (type.IsAbstract)
				return null;
			Object asset;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
				asset = ScriptableObject.CreateInstance(type);
			else
				asset = Filler.Create(type) as Object;
			if (asset != null)
				asset.name = name;
			return asset;
		}

		private static string FindFile(string key)
		{
			string root = Engine.s_resourcesPath;
			if (string.IsNullOrEmpty(root) || key.Length == 0)
				return null;
			string full = Path.Combine(root, key);
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(dir))
				return null;
			foreach (string f in Directory.GetFiles(dir))
			{
				if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase) && !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
					return f;
			}
			return null;
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string key = Engine.NormalizePath(path);
			List<Object> result = new List<Object>();
			string root = Engine.s_resourcesPath;
			if (!string.IsNullOrEmpty(root))
			{
				string dir = Path.Combine(root, key);
				if (Directory.Exists(dir))
				{
					foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
					{
						if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
							continue;
						string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
						rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
						if (Engine.FindPrefab(rel) != null)
							continue;
						Object o = Load(rel, type);
						if (o != null && type.IsInstanceOfType(o))
							result.Add(o);
					}
				}
				else if (FindFile(key) != null)
				{
					Object o = Load(key, type);
					if (o != null && type.IsInstanceOfType(o))
						result.Add(o);
				}
			}
			foreach (string prefabPath in Engine.PrefabsUnder(key))
			{
				Object o = Load(prefabPath, type);
				if (o != null && type.IsInstanceOfType(o))
					result.Add(o);
			}
			if (Engine.FindPrefab(key) != null)
			{
				Object o = Load(key, type);
				if (o != null && type.IsInstanceOfType(o) && !result.Contains(o))
					result.Add(o);
			}
			return result.ToArray();
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = LoadAll(path, typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++)
				result[i] = (T)all[i];
			return result;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Unloads nothing and returns an operation that is already done, whereas Unity frees
			// unreferenced assets over later frames.
			AsyncOperation op = new AsyncOperation();
			op.m_isDone = true;
			return op;
		}
	}

	// Reads file:// addresses and paths from disk; the stand-in has no network for other addresses.
	public sealed class WWW : IDisposable
	{
		private readonly string m_url;
		private byte[] m_bytes = new byte[0];
		private string m_error;
		private readonly int m_frame;

		public WWW(string url)
		{
			m_url = url;
			m_frame = Time.frameCount;
			Fetch();
		}

		private void Fetch()
		{
			string path = m_url ?? "";
			if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				path = path.Substring(7);
				if (path.StartsWith("/") && path.Length > 2 && path[2] == ':')
					path = path.Substring(1);
			}
			else if (path.Contains("://"))
			{
				m_error = "Could not resolve host: " + path + " (the stand-in has no network)";
				return;
			}
			try
			{
				m_bytes = File.ReadAllBytes(Uri.UnescapeDataString(path));
			}
			catch (Exception e)
			{
				m_error = "Couldn't open file " + path + ": " + e.Message;
			}
		}

		/// <summary>
		/// Always true, because the constructor reads the file at once, whereas a Unity download
		/// finishes over later frames.
		/// </summary>
		public bool isDone { get { return true; } }
		public string error { get { return m_error; } }
		public byte[] bytes { get { return m_bytes; } }
		public string text
		{
			get
			{
				if (m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF)
					return Encoding.UTF8.GetString(m_bytes, 3, m_bytes.Length - 3);
				return Encoding.UTF8.GetString(m_bytes);
			}
		}

		public Texture2D texture
		{
			// Gives a new empty texture of size zero on each call and does not decode the bytes as
			// an image as Unity does.
			get { return new Texture2D(); }
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			// The version is ignored and nothing is cached, so each call reads the address again.
			return new WWW(url);
		}

		public void Dispose()
		{
		}
	}
}
